/*
 * Measures how wide the screen's aspect ratio is compared with a 480 by 800 portrait base.
 */
using UnityEngine;

public class EL_ResolutionManager
{
	public const float BASE_SCREEN_WIDTH = 480;
	public const float BASE_SCREEN_HEIGHT = 800;
	public const float BASE_ASPECT_RATIO = ( BASE_SCREEN_WIDTH/BASE_SCREEN_HEIGHT );
	
	/// <summary>
	/// Example: 720x1280 gives 0.5625 / 0.6 = 0.9375; screens wider than the base give more than 1.
	/// </summary>
	public static float GetWidthRate()
	{
		return (float)Screen.width/Screen.height/BASE_ASPECT_RATIO;
	}
}
