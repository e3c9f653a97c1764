/*
 * Builds JNI type descriptor strings for method lookups. The constants give the primitive and
 * String descriptors, and Class wraps a slash-separated class name. Array prefixes a descriptor,
 * and Function joins the argument descriptors in order inside parentheses before the return
 * descriptor.
 */
using UnityEngine;

/**
 * JNI signatures.
 *
 * @code
 * EL_JNISignature.Class("java/lang/String")
 * EL_JNISignature.Array(EL_JNISignature.STRING)
 * EL_JNISignature.Array(EL_JNISignature.Class("java/lang/String"));
 * EL_JNISignature.Function(EL_JNISignature.BOOL)
 * EL_JNISignature.Function(EL_JNISignature.FLOAT, EL_JNISignature.Array(EL_JNISignature.DOUBLE))
 * EL_JNISignature.Function(EL_JNISignature.VOID, EL_JNISignature.Array(EL_JNISignature.INT), EL_JNISignature.Class("android/graphics/Bitmap"), EL_JNISignature.FLOAT, EL_JNISignature.STRING)
 * @endcode
 */
public class EL_JNISignature
{
	public const string	VOID    = "V";
	public const string	BOOL    = "Z";
	public const string	BYTE    = "B";
	public const string	CHAR    = "C";
	public const string	SHORT   = "S";
	public const string	INT     = "I";
	public const string	LONG    = "J";
	public const string	FLOAT   = "F";
	public const string	DOUBLE  = "D";
	public const string	STRING  = "Ljava/lang/String;";

	/// <summary>
	/// Class("android/graphics/Bitmap") yields "Landroid/graphics/Bitmap;".
	/// </summary>
	private const string	CLASS    = "L{0};";
	private const string	ARRAY    = "[{0}";
	private const string	FUNCTION = "({0}){1}";


    //--------------------------------------------------
    // 公開メソッド
    //--------------------------------------------------

	/**
	 * インスタンス
	 */
	public static string Class(string iClassName)
	{
		return string.Format(CLASS, iClassName);
	}
	
	/**
	 * 配列
	 */
	public static string Array(string iSignature)
	{
		// Nesting gives multi-dimensional arrays: Array(Array(INT)) is "[[I".
		return string.Format(ARRAY, iSignature);
	}
	
	/**
	 * 関数の引数
	 */
	public static string Function(string iReturn, params string[] iArguments)
	{
		string aArguments = string.Empty;
		for (int i = 0; i < iArguments.Length; i++)
		{
			aArguments += iArguments[i];
		}
		
		// Function(VOID, INT, STRING) joins "I" and "Ljava/lang/String;" and returns
		// "(ILjava/lang/String;)V". With no arguments it returns "()V".
		return string.Format(FUNCTION, aArguments, iReturn);
	}
}
