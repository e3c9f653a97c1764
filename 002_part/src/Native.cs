/*
 * Wraps JNI calls into the Android activity for UUID, mail, app and market URLs, clipboard, ad
 * visibility, analytics, Facebook, Twitter and LINE. Initialize, which OnCreateActivity also runs,
 * finds the activity class, keeps a global reference to its static sInstance and caches each
 * method ID in a static field. Every wrapper invokes one cached ID on that reference. Requests
 * that expect a reply store the caller in sResponseObject. The reply arrives at Facebook_Callback
 * or Twitter_Callback, which pass the parameter on to that caller once and then clear it.
 */
using UnityEngine;
using System;

public class Native : EL_Singleton<Native>
{
	/// <summary>
	/// A single zeroed jvalue passed to Java methods that take no arguments.
	/// </summary>
	private static readonly jvalue[] NO_PARAMS = new jvalue[]{new jvalue()};
	
	/// <summary>
	/// A package path in the slash-separated form that FindClass expects; CombinePackage appends
	/// the class name with one more slash.
	/// </summary>
	const string ACTIVITY_PACKAGE = "jp" + "/" + 
		"torsato" + "/" + 
			"zenrafen" + "/" + 
				"PuzzleCityEN";
	const string ACTIVITY_CLASS_NAME = "PuzzleCityActivity";
	
	// @State
	static bool sIsInitialize = false;
	/// <summary>
	/// Holds one pending reply target at a time. A new request replaces the previous caller.
	/// </summary>
	static GameObject sResponseObject = null;
	
    /// <summary>
    /// The activity reference and the method IDs stay zero until Initialize fills them in.
    /// </summary>
    static System.IntPtr sReference_Activity = System.IntPtr.Zero;
    static System.IntPtr sFunction_CreateUUID = System.IntPtr.Zero;
    static System.IntPtr sFunction_SendMail = System.IntPtr.Zero;
    static System.IntPtr sFunction_GetApplicationURL = System.IntPtr.Zero;
    static System.IntPtr sFunction_LoadMarketURL = System.IntPtr.Zero;
    static System.IntPtr sFunction_SetUsercodeClipboard = System.IntPtr.Zero;
    static System.IntPtr sFunction_SetAdmobVisibility = System.IntPtr.Zero;
    static System.IntPtr sFunction_GoogleAnalyticsEvent = System.IntPtr.Zero;
    static System.IntPtr sFunction_Facebook_IsLoggedIn = System.IntPtr.Zero;
    static System.IntPtr sFunction_Facebook_GetUser = System.IntPtr.Zero;
    static System.IntPtr sFunction_Facebook_GetFriends = System.IntPtr.Zero;
    static System.IntPtr sFunction_Facebook_WallPost = System.IntPtr.Zero;
    static System.IntPtr sFunction_Twitter_Tweets = System.IntPtr.Zero;
    static System.IntPtr sFunction_Line_SendButton = System.IntPtr.Zero;

	public static bool IsInitialize()
	{
		return sIsInitialize;
	}
	
	public static string CreateUUID()
	{
		string aUUID = null;
		
		// Returns null before initialization.
		if( !IsInitialize() )
		{
			return null;
		}
		if(aUUID == null)
		{
			aUUID = AndroidJNI.CallStringMethod(sReference_Activity, sFunction_CreateUUID, NO_PARAMS);
		}
		return aUUID;
	}
	
	public static void SendMail(string iAddress, string iSubject, string iText)
	{
		CallVoidMethod(sFunction_SendMail, iAddress, iSubject, iText);
	}

	public static string GetApplicationURL()
	{
		return AndroidJNI.CallStringMethod(sReference_Activity, sFunction_GetApplicationURL, NO_PARAMS);
	}
	
	public static void LoadMarketURL()
	{
		AndroidJNI.CallVoidMethod(sReference_Activity, sFunction_LoadMarketURL, NO_PARAMS);
	}
	
	public static void SetUsercodeClipboard(string iUsercode)
	{
		CallVoidMethod(sFunction_SetUsercodeClipboard, iUsercode);
	}
	
	public static void SetAdmobVisibility(bool iVisibility)
	{
		if( !IsInitialize() )
		{
			return;
		}
		// The bool becomes a jvalue z slot. No Java string is created here, so there is nothing to
		// delete afterwards.
		AndroidJNI.CallVoidMethod(sReference_Activity, sFunction_SetAdmobVisibility,
			MakeParams(iVisibility));
	}

	public static void GoogleAnalyticsEvent(string iCategory, string iAction, string iLabel, int iValue)
	{
		if( !IsInitialize() )
		{
			return;
		}
		CallVoidMethod(sFunction_GoogleAnalyticsEvent, iCategory, iAction, iLabel, iValue);
	}

	public static bool Facebook_IsLoggedIn()
	{
		return AndroidJNI.CallBooleanMethod(sReference_Activity, sFunction_Facebook_IsLoggedIn, NO_PARAMS);
	}

	public static void Facebook_GetUser(GameObject iResponseObject)
	{
		if( !IsInitialize() )
		{
			return;
		}
		// The caller is stored before the Java call, so a reply always has somewhere to go.
		sResponseObject = iResponseObject;
		AndroidJNI.CallVoidMethod(sReference_Activity, sFunction_Facebook_GetUser, NO_PARAMS);
	}

	public static void Facebook_GetFriends(GameObject iResponseObject)
	{
		if( !IsInitialize() )
		{
			return;
		}
		sResponseObject = iResponseObject;
		AndroidJNI.CallVoidMethod(sReference_Activity, sFunction_Facebook_GetFriends, NO_PARAMS);
	}

	public static void Facebook_WallPost(GameObject iResponseObject, string iMessage, string iImagePath)
	{
		if( !IsInitialize() )
		{
			return;
		}
		sResponseObject = iResponseObject;
		CallVoidMethod(sFunction_Facebook_WallPost, iMessage, iImagePath);
	}

	/// <summary>
	/// Delivers the reply to the caller saved by the last Facebook request, clearing the field
	/// first so a second reply without a new request is dropped.
	/// </summary>
	void Facebook_Callback(string iParameter)
	{
		if( sResponseObject == null )
		{
			return;
		}
		GameObject aResponseTarget = sResponseObject;
		sResponseObject = null;
		aResponseTarget.SendMessage("Facebook_Callback", iParameter);
	}

	public static void Twitter_Tweets(GameObject iResponseObject, string iMessage, string iImagePath)
	{
		if( !IsInitialize() )
		{
			return;
		}
		sResponseObject = iResponseObject;
		CallVoidMethod(sFunction_Twitter_Tweets, iMessage, iImagePath);
	}

	/// <summary>
	/// Same delivery as Facebook_Callback, to the caller's Twitter_Callback.
	/// </summary>
	void Twitter_Callback(string iParameter)
	{
		if( sResponseObject == null )
		{
			return;
		}
		GameObject aResponseTarget = sResponseObject;
		sResponseObject = null;
		aResponseTarget.SendMessage("Twitter_Callback", iParameter);
	}
	
	public static void SendLine(string iMessage)
	{
		// The cached ID belongs to the activity's LoadLineURL method.
		CallVoidMethod(sFunction_Line_SendButton, iMessage);
	}
	
	/// <summary>
	/// Finds the activity class, keeps a global reference to its static sInstance so the reference
	/// stays valid across JNI calls (releasing the one an earlier run kept), and caches every
	/// method ID. The initialized flag is set only after all the IDs are cached.
	/// </summary>
	protected override void Initialize ()
	{
		/// 名前を作る
		string aClassName = Native.CombinePackage(ACTIVITY_PACKAGE, ACTIVITY_CLASS_NAME);
		
		/// Classを探す
		IntPtr aClass = AndroidJNI.FindClass(aClassName);
		// If the class is missing, the pending Java exception is cleared and the method returns
		// with the flag still false, so every call that checks IsInitialize does nothing.
		if (IntPtr.Zero.Equals(aClass))
		{
			Debug.LogError( string.Format("Class \"{0}\" is not found.",
				aClassName) );
			AndroidJNI.ExceptionClear();
			return;
		}
		
		/// Activityのインスタンスを記録しておく
		IntPtr aActivityId      = AndroidJNI.GetStaticFieldID(aClass, "sInstance",
			JNISignature.Class(aClassName));
		IntPtr aActivity = AndroidJNI.GetStaticObjectField(aClass, aActivityId);
		if (!IntPtr.Zero.Equals(sReference_Activity))
		{
			AndroidJNI.DeleteGlobalRef(sReference_Activity);
		}
		sReference_Activity        = AndroidJNI.NewGlobalRef(aActivity);
		
		/// メソッドの取得
		sFunction_CreateUUID = AndroidJNI.GetMethodID(aClass, "CreateUUID",
			JNISignature.Function("Ljava/lang/String;"));
		sFunction_SendMail = AndroidJNI.GetMethodID(aClass, "SendMail",
			JNISignature.Function("V",
				"Ljava/lang/String;","Ljava/lang/String;","Ljava/lang/String;"));
		sFunction_GetApplicationURL = AndroidJNI.GetMethodID(aClass, "GetApplicationURL",
			JNISignature.Function("Ljava/lang/String;"));
		sFunction_LoadMarketURL = AndroidJNI.GetMethodID(aClass, "LoadMarketURL",
			JNISignature.Function("V"));
		sFunction_SetUsercodeClipboard = AndroidJNI.GetMethodID(aClass, "SetUsercodeClipboard",
			JNISignature.Function("V",
				"Ljava/lang/String;"));
		sFunction_SetAdmobVisibility = AndroidJNI.GetMethodID(aClass, "SetAdmobVisibility",
			JNISignature.Function("V",
				"Z"));
		sFunction_GoogleAnalyticsEvent = AndroidJNI.GetMethodID(aClass, "GoogleAnalyticsEvent",
			JNISignature.Function("V",
				"Ljava/lang/String;","Ljava/lang/String;","Ljava/lang/String;","I"));
		sFunction_Facebook_IsLoggedIn = AndroidJNI.GetMethodID(aClass, "Facebook_IsLoggedIn",
			JNISignature.Function("Z"));
		sFunction_Facebook_GetUser = AndroidJNI.GetMethodID(aClass, "Facebook_GetUser",
			JNISignature.Function("V"));
		sFunction_Facebook_GetFriends = AndroidJNI.GetMethodID(aClass, "Facebook_GetFriends",
			JNISignature.Function("V"));
		sFunction_Facebook_WallPost = AndroidJNI.GetMethodID(aClass, "Facebook_WallPost",
			JNISignature.Function("V",
				"Ljava/lang/String;","Ljava/lang/String;"));
		sFunction_Twitter_Tweets = AndroidJNI.GetMethodID(aClass, "Twitter_Tweets",
			JNISignature.Function("V",
				"Ljava/lang/String;","Ljava/lang/String;"));
		sFunction_Line_SendButton = AndroidJNI.GetMethodID(aClass, "LoadLineURL",
			JNISignature.Function("V",
				"Ljava/lang/String;"));
		
		sIsInitialize = true;
		// Any reply target left over from before re-initialization is dropped.
		sResponseObject = null;
		
		return;
	}
	
	/// <summary>
	/// Runs Initialize again when the activity is recreated, replacing the global reference and
	/// method IDs.
	/// </summary>
	void OnCreateActivity()
	{
		Initialize();
	}
	
	void OnDestroyActivity()
	{
		// Makes the calls that check IsInitialize do nothing until the next Initialize.
		sIsInitialize = false;
	}
	
	static string CombinePackage(string iFirst, string iSecond)
	{
		return iFirst + "/" + iSecond;
	}

    /// <summary>
    /// Calls a void method of the activity with MakeParams' arguments, then deletes the Java strings
    /// made for it: local references made outside a Java call are never freed on their own, and
    /// their table is small.
    /// </summary>
    static void CallVoidMethod(IntPtr iMethod, params object[] iParams)
    {
        jvalue[] aParams = MakeParams(iParams);
        AndroidJNI.CallVoidMethod(sReference_Activity, iMethod, aParams);
        for (int i = 0; i < iParams.Length; ++i)
        {
            // aParams lines up with iParams by index, so only the slots built from strings are
            // deleted.
            if (iParams[i] is string) { AndroidJNI.DeleteLocalRef(aParams[i].l); }
        }
    }

    /// <summary>
    /// Boxes C# values into JNI arguments by their runtime type. Strings become new Java UTF
    /// strings (local references, which CallVoidMethod deletes after the call), and any other type
    /// must already be an IntPtr. A null element throws on GetType.
    /// </summary>
    static jvalue[] MakeParams(params object[] iParams)
    {
        jvalue[] aParams = new jvalue[iParams.Length];
        for (int i = 0; i < iParams.Length; ++i)
        {
            jvalue aParam = new jvalue();
            object aObject = iParams[i];
            System.Type aType = aObject.GetType();

            // Matching uses the exact runtime type, so an int goes to slot i and true to slot z.
            // Types not listed reach the final IntPtr cast.
            if (aType == typeof(bool)) { aParam.z = (bool)aObject; }
            else if (aType == typeof(byte)) { aParam.b = (byte)aObject; }
            else if (aType == typeof(char)) { aParam.c = (char)aObject; }
            else if (aType == typeof(short)) { aParam.s = (short)aObject; }
            else if (aType == typeof(int)) { aParam.i = (int)aObject; }
            else if (aType == typeof(long)) { aParam.j = (long)aObject; }
            else if (aType == typeof(float)) { aParam.f = (float)aObject; }
            else if (aType == typeof(double)) { aParam.d = (double)aObject; }
            else if (aType == typeof(string)) { aParam.l = AndroidJNI.NewStringUTF((string)aObject); }
            else { aParam.l = (System.IntPtr)aObject; }

            aParams[i] = aParam;
        }

        return aParams;
    }
}
