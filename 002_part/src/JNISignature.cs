/*
 * Builds JNI type signature strings from the primitive codes and the class, array and method
 * templates.
 */
using System;

public class JNISignature {
	public const string VOID		= "V";
	public const string BOOL		= "Z";
	public const string BYTE		= "B";
	public const string CHAR		= "C";
	public const string SHORT		= "S";
	public const string INT			= "I";
	public const string LONG		= "J";
	public const string FLOAT		= "F";
	public const string DOUBLE		= "D";
	public const string STRING		= "Ljava/lang/String;";
	
	private const string CLASS		= "L{0};"; 
	private const string ARRAY		= "[{0}"; 
	private const string FUNCTION	= "({0}){1}";
	
	public static string Class(string iClassName) {
		// For example, "java/lang/Object" becomes "Ljava/lang/Object;".
		return string.Format(CLASS, iClassName);
	}
	
	public static string Array(string iSignature) {
		return string.Format(ARRAY, iSignature);
	}
	
	/// <summary>
	/// Arguments are joined without separators. Function(VOID, INT, STRING) gives
	/// "(ILjava/lang/String;)V", and with no arguments the result is "()V".
	/// </summary>
	public static string Function(string iReturn, params string[] iArguments) {
		string lArguments = string.Empty;
		for(int i=0; i<iArguments.Length ; i++){
			lArguments += iArguments[i];
		}
		return string.Format(FUNCTION, lArguments, iReturn);
	}
}
