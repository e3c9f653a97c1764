/*
 * Builds a screen rectangle from the object's position and scale, a Size in base-resolution units
 * and an origin choice, then tests whether a screen point lies inside it. GetScreenArea rebuilds
 * the rectangle in pixels, with y growing upward, on every IsArea call. The rectangle therefore
 * follows the object as it moves and the screen as it changes size.
 */
using UnityEngine;

public class UI_Area : MonoBehaviour
{
	//--------------------------------------------------------------------------------
	//	^
	//--------------------------------------------------------------------------------
	public enum OriginTypeX  
	{
		LEFT,
		CENTER,
		RIGHT,
	}

	public enum OriginTypeY  
	{
		TOP,
		CENTER,
		BOTTOM,
	}

	private struct ScreenArea  
	{
		public float Left;
		public float Top;
		public float Right;
		public float Bottom;
	}

	//--------------------------------------------------------------------------------
	//	ﾊﾟﾌﾞﾘｯｸ MonoBehaviour ﾒﾝﾊﾞ変数
	//--------------------------------------------------------------------------------
	public OriginTypeX 	OriginX;
	public OriginTypeY	OriginY;
	//	ｻｲｽﾞ
	public Vector2		Size;

	//--------------------------------------------------------------------------------
	/*!
	 * @brief	"
	 * @param	[in]	iPoint	"
	 * @retval	true	"
	 * @retval	false	"
	 */
	//--------------------------------------------------------------------------------
	public bool IsArea(Vector2 iPoint)
	{
		// Points on an edge count as inside. Top holds the larger y, so the comparisons are
		// reversed for the vertical axis.
		ScreenArea Area = GetScreenArea();
		if(iPoint.x < Area.Left)	return false;
		if(iPoint.x > Area.Right)	return false;
		if(iPoint.y > Area.Top)		return false;
		if(iPoint.y < Area.Bottom)	return false;
		return true;
	}

	//--------------------------------------------------------------------------------
	/*!
	 * @brief	""
	 * @param	""
	 * @return	""
	 */
	//--------------------------------------------------------------------------------
	private ScreenArea GetScreenArea()
	{	
		Transform transform = base.transform;
		
		Vector2 BasedResolution = GUIManager.BASED_RESOLUTION;

		Vector3 Position = transform.position;

		Vector2 Scale = (Vector2)transform.localScale;
		Scale.x *= Size.x * (Screen.width  / BasedResolution.x);
		Scale.y *= Size.y * (Screen.height / BasedResolution.y);

		ScreenArea Area = new ScreenArea();
		// The position is read as base-resolution units measured from the screen centre. Adding
		// half the base size moves it to a bottom-left origin before it is scaled to pixels.
		// Example: base 640x960, screen 320x480, position (0,0), Size (100,50), scale 1, CENTER
		// and CENTER give a 50x25 box with Left 135, Top 252.5, Right 185 and Bottom 227.5.
		Area.Left   = (Position.x + BasedResolution.x * 0.5f) * (Screen.width  / BasedResolution.x);
		Area.Top    = (Position.y + BasedResolution.y * 0.5f) * (Screen.height / BasedResolution.y);
		switch(OriginX)
		{
		case OriginTypeX.LEFT:		Area.Left -= Scale.x * 0.0f;	break;
		case OriginTypeX.CENTER:	Area.Left -= Scale.x * 0.5f;	break;
		case OriginTypeX.RIGHT:		Area.Left -= Scale.x * 1.0f;	break;
		}
		switch(OriginY)
		{
		case OriginTypeY.TOP:		Area.Top  += Scale.y * 0.0f;	break;
		case OriginTypeY.CENTER:	Area.Top  += Scale.y * 0.5f;	break;
		case OriginTypeY.BOTTOM:	Area.Top  += Scale.y * 1.0f;	break;
		}
		Area.Right  = Area.Left + Scale.x;
		Area.Bottom = Area.Top  - Scale.y;
		
		return Area;
	}
}
