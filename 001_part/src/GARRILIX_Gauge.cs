/*
 * Drives a fill bar drawn by a stateless UIButton sprite. SetValue takes a fill fraction, resizes
 * the sprite along one axis and moves it so one edge stays where it was. If IsControlUV is set, it
 * also crops the texture UVs to match. Direction names the side the bar grows toward, and the
 * opposite edge stays fixed. The full size, rest position and UVs are read at startup: size in
 * Start, position in Awake. A value set before Start therefore works from a size of zero.
 */
using UnityEngine;

[AddComponentMenu("GARRILIX/Controls/Gauge")]
[RequireComponent(typeof(GARRILIX_UIButton_NoState))]
public class GARRILIX_Gauge : MonoBehaviour {
	public enum GaugeDirection{
		LEFT	= 0,
		RIGHT	= 1,
		UP		= 2,
		DOWN	= 3,
	}
	public GaugeDirection Direction;
	public Color GaugeColor = Color.white;
	public bool IsControlUV;
	private Transform mTransform;
	private UIButton mButton;
	private Vector3 mPosition;
	private Vector2 mSize;
	private Rect mUV;
	private float mValue;
	//==========================================================
	public void SetValue(float iValue){
		// mValue starts at 1, so SetValue(1) before any other value does nothing.
		if(iValue == mValue){ return; }
		Vector2 size	= GetSize(iValue);
		mButton.SetSize(size.x, size.y);
		mTransform.localPosition	= GetOrigin(iValue);
		mValue				= iValue;
		UpdateUVs();
	}
	/// <summary>
	/// The start is the fixed edge. For LEFT that is the rest centre plus half the full length.
	/// </summary>
	public Vector3 GetStart(){return GetOrigin(0f);}
	public Vector3 GetEnd(){return GetEnd(mValue);}
	/// <summary>
	/// The end is the moving edge, found as the shifted centre plus or minus half the current
	/// length.
	/// </summary>
	public Vector3 GetEnd(float iValue){
		Vector3 pos	= GetOrigin(iValue);
		float len	= GetLength(iValue);
		switch(Direction){
			case GaugeDirection.LEFT:
				pos.x -= len * 0.5f;
				break;
			case GaugeDirection.RIGHT:
				pos.x += len * 0.5f;
				break;
			case GaugeDirection.UP:
				pos.y += len * 0.5f;
				break;
			case GaugeDirection.DOWN:
				pos.y -= len * 0.5f;
				break;
		}
		return pos;
	}
	public Vector3 GetOrigin(){return GetOrigin(mValue);}
	public Vector3 GetOrigin(float iValue){
		// For a width of 200 and a value of 0.25, the length is 50 and the offset is (200-50)/2 =
		// 75. With LEFT the centre moves right by 75, so the right edge stays at the rest centre +
		// 100.
		float offset = (GetLength(1) - GetLength(iValue)) * 0.5f;
		Vector3 pos	= mPosition;
		switch(Direction){
			case GaugeDirection.LEFT:
				pos.x += offset;
				break;
			case GaugeDirection.RIGHT:
				pos.x -= offset;
				break;
			case GaugeDirection.UP:
				pos.y -= offset;
				break;
			case GaugeDirection.DOWN:
				pos.y += offset;
				break;
		}
		return pos;
	}
	public Vector2 GetSize(float iValue){
		Vector2 size	= mSize;
		switch(Direction){
			case GaugeDirection.LEFT:
				size.x = GetLength(iValue);
				break;
			case GaugeDirection.RIGHT:
				size.x = GetLength(iValue);
				break;
			case GaugeDirection.UP:
				size.y = GetLength(iValue);
				break;
			case GaugeDirection.DOWN:
				size.y = GetLength(iValue);
				break;
		}
		return size;
	}
	public float GetLength(){return GetLength(mValue);}
	public float GetLength(float iValue){
		float len	= 0f;
		switch(Direction){
			case GaugeDirection.LEFT:
				len	= mSize.x;
				break;
			case GaugeDirection.RIGHT:
				len	= mSize.x;
				break;
			case GaugeDirection.UP:
				len	= mSize.y;
				break;
			case GaugeDirection.DOWN:
				len	= mSize.y;
				break;
		}
		// The int cast drops the fraction, so 200 * 0.333 gives 66, not 66.6.
		return (int)(len * iValue);
	}

	private void Awake(){
		mTransform	= transform;
		mButton		= GetComponent<UIButton>();
		mPosition	= mTransform.localPosition;
		mSize		= Vector2.zero;
		mValue		= 1f;
		renderer.material.color = GaugeColor;
	}
	private void Start(){
		// The full size is taken in Start, after Awake has cached mButton.
		mSize.x		= mButton.width;
		mSize.y		= mButton.height;
		mUV		= mButton.GetUVs();
	}
	private void UpdateUVs(){
		Rect uv	= mUV;
		if(IsControlUV){
			Vector2 rate	= Vector2.zero;
			// rate is the current length divided by the full length. Both axes are computed, but
			// only the one matching Direction is used.
			rate.x			= GetLength() / mSize.x;
			rate.y			= GetLength() / mSize.y;
			switch(Direction){
				case GaugeDirection.LEFT:
					uv.width	*= rate.x;
					// For LEFT, x moves right by the cropped amount so the right part of the
					// texture stays visible. DOWN does the same with y.
					uv.x	+= mUV.width - uv.width;
					break;
				case GaugeDirection.RIGHT:
					uv.width	*= rate.x;
					break;
				case GaugeDirection.UP:
					uv.height	*= rate.y;
					break;
				case GaugeDirection.DOWN:
					uv.height	*= rate.y;
					uv.y	+= mUV.height - uv.height;
					break;
			}
		}
		mButton.SetUVs(uv);
	}
}
