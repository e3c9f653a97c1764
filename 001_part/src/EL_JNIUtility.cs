/*
 * Helpers for calling Java through AndroidJNI. They look up classes by full slash-separated name
 * and convert managed values into the jvalue array that the JNI call methods take.
 */
using UnityEngine;

/**
 * JNI ユーティリティ
 */
public class EL_JNIUtility
{
	/**
	 * parameters
	 */
	public static readonly jvalue[]	NO_PARAMS = new jvalue[]{new jvalue()};

	/**
	 * パッケージ名の連結
	 */
	public static string CombinePackage(string iFirst, string iSecond)
	{
		return iFirst + "/" + iSecond;
	}

	/**
	 * クラスファイルの取得
	 */
	public static System.IntPtr GetClass(string iClass_FullName)
	{
		System.IntPtr aClass = AndroidJNI.FindClass(iClass_FullName);
		
		//インスタンスに失敗
		if (aClass.Equals(System.IntPtr.Zero))
		{
			Debug.LogError(string.Format("Class \"{0}\" is not found.", iClass_FullName));
			
			// A failed FindClass leaves a pending Java exception, and clearing it lets later JNI
			// calls proceed. IntPtr.Zero is still returned to the caller.
			AndroidJNI.ExceptionClear();
		}
		
		return aClass;
	}
	
	/**
	 * 引数リストの生成
	 */
	public static jvalue[] MakeParams(params object[] iParams)
	{
		jvalue[] aParams = new jvalue[iParams.Length];
		for (int i = 0; i < iParams.Length; i++)
		{
			jvalue aParam = new jvalue();

			object aObject = iParams[i];
			// Each parameter must be non-null, because its runtime type selects the jvalue field
			// to set.
			System.Type aType = aObject.GetType();

			if (aType == typeof(bool))
			{
				aParam.z = (bool)aObject;
			}
			else if (aType == typeof(byte))
			{
				aParam.b = (byte)aObject;
			}
			else if (aType == typeof(char))
			{
				aParam.c = (char)aObject;
			}
			else if (aType == typeof(short))
			{
				aParam.s = (short)aObject;
			}
			else if (aType == typeof(int))
			{
				aParam.i = (int)aObject;
			}
			else if (aType == typeof(long))
			{
				aParam.j = (long)aObject;
			}
			else if (aType == typeof(float))
			{
				aParam.f = (float)aObject;
			}
			else if (aType == typeof(double))
			{
				aParam.d = (double)aObject;
			}
			else if (aType == typeof(string))
			{
				// Strings become new Java string references created through JNI.
				aParam.l = AndroidJNI.NewStringUTF((string)aObject);
			}
			else
			{
				// Any other type must be a boxed IntPtr, such as a Java object reference, or the
				// cast throws InvalidCastException.
				aParam.l = (System.IntPtr)aObject;
			}

			aParams[i] = aParam;
		}
		
		return aParams;
	}
}
