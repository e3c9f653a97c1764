/*
 * Scales this object with a two-finger pinch. Each frame, the change in distance between the two
 * touches, times ScaleSpeed, moves a clamped target scale. The current scale then eases toward
 * that target through EL_Utility.RateMoveValue. Only the axes enabled by IsX, IsY and IsZ are
 * overwritten; the others keep the values read in Awake.
 */
using UnityEngine;

public class EL_PinchScale : MonoBehaviour
{	
	public bool	Enable = true;
	
	public bool IsX = true;
	public bool IsY = true;
	public bool IsZ = true;
	
	public float ScaleDefault = 1.0f;
	public float ScaleMin = 1.0f;
	public float ScaleMax = 10.0f;
	
	public float ScaleSpeed = 0.1f;
	public float ScaleRate = 0.8f;
	
	
	private Transform mTransform;
	private Vector3 mScale;
	
	private bool mIsTouch;
	private float mPreviousLength;
	
	private float mTarget;
	private float mCurrent;
	
	
	/// <summary>
	/// Freezes the target at the current eased value, so easing stops where it is.
	/// </summary>
	public void Stop()
	{
		mTarget = mCurrent;
	}
	
	public void SetScale(float iScale)
	{
		mTarget = Mathf.Clamp (iScale, ScaleMin, ScaleMax);
	}
	
	
	private void Awake()
	{
		mTransform = transform;
		mScale = mTransform.localScale;
		
		mIsTouch = false;
		mPreviousLength = 0.0f;
		
		mTarget = ScaleDefault;
		mCurrent = ScaleDefault;
	}
	
	private void Update()
	{
		if (Enable && (Input.touchCount == 2)) {
			Vector2 position0 = Input.GetTouch (0).position;
			Vector2 position1 = Input.GetTouch (1).position;
			float length = (position0-position1).magnitude;
			
			// The first frame of a pinch only records the distance, so a new pinch does not jump
			// by the gap since the last one. Example: distances of 100 then 120 with ScaleSpeed
			// 0.1 raise the target by 2.
			if (mIsTouch) {
				SetScale (mTarget + (length-mPreviousLength)*ScaleSpeed);
			}
			
			mPreviousLength = length;
			mIsTouch = true;
		} else {
			mIsTouch = false;
		}
		
		mCurrent = EL_Utility.RateMoveValue (mCurrent, mTarget, ScaleRate, 0.0f);
		
		if (IsX) {
			mScale.x = mCurrent;
		}
		
		if (IsY) {
			mScale.y = mCurrent;
		}
		
		if (IsZ) {
			mScale.z = mCurrent;
		}
		
		mTransform.localScale = mScale;		
	}
}
