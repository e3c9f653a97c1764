/*
 * Tracks traffic through a three-way junction whose entries are the front, right and left points.
 * Four flags mark which parts of the crossing are in use. IsPassable checks, for a given entry
 * point and turn, exactly the flags that SetThroughState writes, so a caller checks first, sets
 * the flags with true on entry and clears them with false on exit. GetNextLocator picks the next
 * point from the entry's array, indexed by the turn. Entry lookup uses the point references copied
 * in Awake.
 */
using System;
using UnityEngine;

public class JunctionController : MonoBehaviour {
	public Transform	FrontPoint;
	public Transform	RightPoint;
	public Transform	LeftPoint;

	public Transform	FromFirstPoint;
	public Transform[]	FrontPointNexts;
	public Transform[]	RightPointNexts;
	public Transform[]	LeftPointNexts;
	
	public	bool mIsSimpleCurve	= false;
	
	/// <summary>
	/// Occupancy flags for the parts of the crossing; each stays true while a path through that
	/// part is marked as in use.
	/// </summary>
	bool	mFrontRight;
	bool	mFrontLeft;
	bool	mBackRight;
	bool	mBackLeft;
	
	Transform mFrontPoint;
	Transform mRightPoint;
	Transform mLeftPoint;
	
	// Method
	public  bool IsSimpleCurve() {
		return mIsSimpleCurve;
	}
	
	public Transform GetFromFirstPoint() {
		return FromFirstPoint;
	}
	
	void Awake() {
		mFrontPoint = FrontPoint;
		mRightPoint = RightPoint;
		mLeftPoint  = LeftPoint;

		// The component starts disabled; its public methods still work when they are called
		// directly.
		enabled = false;
	}
	
	private JunctionPosition GetJunctionPosition(Transform iStartPoint) {
		// Equals on Unity objects compares object identity, so only the exact Transforms copied in
		// Awake match.
		if(mFrontPoint.Equals(iStartPoint)) {
			return JunctionPosition.FRONT;
		}
		if(mRightPoint.Equals(iStartPoint)) {
			return JunctionPosition.RIGHT;
		}
		if(mLeftPoint.Equals(iStartPoint)) {
			return JunctionPosition.LEFT;
		}
		
		return JunctionPosition.NONE;
	}
	private bool IsCanCurveDirection(JunctionPosition iPosition, JunctionCurve iCurve) {
		// Rejects going straight from the front, turning right from the right point and turning
		// left from the left point; every other pairing is allowed.
		if(iPosition == JunctionPosition.FRONT && iCurve == JunctionCurve.STRAIGHT) {
			return false;
		}
		if(iPosition == JunctionPosition.RIGHT && iCurve == JunctionCurve.RIGHT) {
			return false;
		}
		if(iPosition == JunctionPosition.LEFT && iCurve == JunctionCurve.LEFT) {
			return false;
		}
		return true;
	}
	
	public Transform GetNextLocator(Transform iStartPoint, JunctionCurve iCurve) {
		JunctionPosition lPosition = GetJunctionPosition(iStartPoint);
		if(lPosition == JunctionPosition.NONE) {
			return null;
		}
		
		Transform lNext = null;
		switch(lPosition){
			case JunctionPosition.FRONT:
				// The turn's enum value is used as the array index. Unlike IsPassable, this method
				// does not call IsCanCurveDirection.
				lNext = FrontPointNexts[(int)iCurve];
				break;
			case JunctionPosition.RIGHT:
				lNext = RightPointNexts[(int)iCurve];
				break;
			case JunctionPosition.LEFT:
				lNext = LeftPointNexts[(int)iCurve];
				break;
		}
		
		return lNext;
	}
	
	public bool IsPassable(Transform iStartPoint, JunctionCurve iCurve) {
		JunctionPosition lPosition = GetJunctionPosition(iStartPoint);
		if(lPosition == JunctionPosition.NONE) {
			Debug.LogError("StartPoint is invalid");
			return false;
		}
		
		if(IsCanCurveDirection(lPosition, iCurve) == false) {
			Debug.LogError("JunctionCurve is invalid");
			return false;
		}
		
		// Each branch reads the same flags that the matching SetThroughState branch writes.
		// Example: a right entry going straight needs front-left and front-right clear, and once
		// it has set them, a front entry turning left is blocked by front-left.
		if(lPosition == JunctionPosition.FRONT) {
			if(iCurve == JunctionCurve.RIGHT) {
				return (!mFrontLeft && !mBackLeft && !mBackRight);
			}
			else if(iCurve == JunctionCurve.LEFT) {
				return (!mFrontLeft);
			}
		}
		else if(lPosition == JunctionPosition.RIGHT) {
			if(iCurve == JunctionCurve.STRAIGHT) {
				return (!mFrontLeft && !mFrontRight);
			}
			else if(iCurve == JunctionCurve.LEFT) {
				return (!mFrontRight);
			}
		}
		else if(lPosition == JunctionPosition.LEFT) {
			if(iCurve == JunctionCurve.STRAIGHT) {
				return (!mBackLeft && !mBackRight);
			}
			else if(iCurve == JunctionCurve.RIGHT) {
				return (!mBackLeft && !mBackRight && !mFrontRight);
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Passing true marks the path's flags as in use and false clears them. Flags are shared
	/// between paths, so clearing one path also frees any flag that an overlapping path had set.
	/// </summary>
	public void SetThroughState(Transform iStartPoint, JunctionCurve iCurve, bool iStart) {
		JunctionPosition lPosition = GetJunctionPosition(iStartPoint);
		if(lPosition == JunctionPosition.NONE) {
			Debug.LogError("StartPoint is invalid");
			return;
		}
		
		if(IsCanCurveDirection(lPosition, iCurve) == false) {
			Debug.LogError("JunctionCurve is invalid");
			return;
		}
		
		//	スルー状態にセット
		//　どことどこを通過中かをセットする
		if(lPosition == JunctionPosition.FRONT) {
			if(iCurve == JunctionCurve.RIGHT) {
				mFrontLeft = mBackLeft = mBackRight = iStart;
			}
			else if(iCurve == JunctionCurve.LEFT) {
				mFrontLeft = iStart;
			}
		}
		else if(lPosition == JunctionPosition.RIGHT) {
			if(iCurve == JunctionCurve.STRAIGHT) {
				mFrontLeft = mFrontRight = iStart;
			}
			else if(iCurve == JunctionCurve.LEFT) {
				mFrontRight = iStart;
			}
		}
		else if(lPosition == JunctionPosition.LEFT) {
			if(iCurve == JunctionCurve.STRAIGHT) {
				mBackLeft = mBackRight = iStart;
			}
			else if(iCurve == JunctionCurve.RIGHT) {
				mBackLeft = mBackRight = mFrontRight = iStart;
			}
		}
	}
}
