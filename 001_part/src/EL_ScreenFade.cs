/*
 * Draws a full-screen overlay from a one-pixel texture and moves its alpha between 0 and 1 over
 * sFadeSeconds, then sends an optional message to a callback object. Fade(false) raises alpha
 * toward 1, covering the screen, and Fade(true) lowers it. Once fully clear, the component
 * disables itself so OnGUI stops drawing, and Fade enables it again. All state is static and set
 * up by the singleton's Initialize.
 */
using UnityEngine;

public class EL_ScreenFade : EL_Singleton<EL_ScreenFade>
{
	public bool FadeOutAwake;
	public float FadeSeconds;
	
	private static Texture2D sTexture2D;
	private static Rect sRect;
	private static Color sColor;
	
	private static float sFadeSeconds;
	private static bool sIsFading;
	private static float sDirection;
	
	private static GameObject sCallbackObject;
	private static string sCallbackMessage;
		
	
	public static bool IsFading()
	{
		return sIsFading;
	}
	
	public static void SetColor(Color iColor)
	{
		// The color lives in the texture; sColor is a white tint that carries only the alpha.
		sTexture2D.SetPixel (0, 0, iColor);
		sTexture2D.Apply ();
	}
	
	public static void SetSeconds(float iSeconds)
	{
		sFadeSeconds = iSeconds;
	}
	
	public static float GetSeconds()
	{
		return sFadeSeconds;
	}
	
	public static void Fade(bool iIn)
	{
		Fade (iIn, null, null);
	}
	
	public static void Fade(bool iIn, GameObject iCallbackObject, string iCallbackMessage)
	{		
		GetInstance ().enabled = true;
		
		sIsFading = true;
		sDirection = iIn ? -1.0f : 1.0f;
		
		sCallbackObject = iCallbackObject;
		sCallbackMessage = iCallbackMessage;
	}
	
	
	protected override void Initialize()
	{
		sTexture2D = new Texture2D (1, 1, TextureFormat.ARGB32, false);
		sTexture2D.SetPixel (0, 0, Color.black);
		sTexture2D.Apply ();
		
		sRect.x = 0.0f;
		sRect.y = 0.0f;
		sRect.width = Screen.width;
		sRect.height = Screen.height;
		
		sColor = Color.white;
		// With FadeOutAwake the screen starts covered; no fade runs until Fade is called.
		sColor.a = FadeOutAwake ? 1.0f : 0.0f;
		
		sFadeSeconds = FadeSeconds;
		sIsFading = false;
		sDirection = FadeOutAwake ? 1.0f : -1.0f;
	}
	
	private void Update()
	{
		if (sIsFading) {
			// Example: FadeSeconds of 0.5 and a 0.1 second frame move alpha by 0.2 toward the end
			// value.
			sColor.a = Mathf.Clamp (sColor.a+Time.deltaTime/sFadeSeconds*sDirection, 0.0f, 1.0f);
			if ((sColor.a == 0.0f) || (sColor.a == 1.0f)) {
				sIsFading = false;
				
				GetInstance().enabled = !(sColor.a == 0.0f);
				
				if (sCallbackObject != null) {
					// The callback fields are cleared before SendMessage, so a handler that starts
					// another Fade keeps its own callback.
					GameObject callbackObject = sCallbackObject;
					string callbackMessage = sCallbackMessage;
					
					sCallbackObject = null;
					sCallbackMessage = null;
					
					callbackObject.SendMessage (callbackMessage);
				}
			}
		}
	}
	
	private void OnGUI()
	{
		// The rectangle is resized on every draw so it follows resolution changes.
		sRect.width = Screen.width;
		sRect.height = Screen.height;
		
		Color color = GUI.color;
		GUI.color = sColor;
		GUI.DrawTexture (sRect, sTexture2D);
		GUI.color = color;
	}
}
