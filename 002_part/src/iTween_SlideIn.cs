/*
 * Tweens this object by a fixed local offset from the position it had at Awake. Each target builds
 * on mCurrentPosition, not on the live transform. A call made mid-tween therefore still aims at an
 * exact multiple of MoveDistance.
 */
using UnityEngine;
using System.Collections;

public class iTween_SlideIn : MonoBehaviour
{
	public Vector3				MoveDistance;
	public float				MoveTime;
	public float				Delay;

	private Vector3				mDefaultPosition;
	private Vector3				mCurrentPosition;
	private	Hashtable			mTable = new Hashtable();

	//=========================================================================
	void Awake()
	{
		this.mDefaultPosition = this.transform.localPosition;
		this.mCurrentPosition = this.mDefaultPosition;
	}

	//=========================================================================
	public void Action()
	{
		this.Action(false);
	}

	//=========================================================================
	public void Action(bool iReverse)
	{
		this.mTable.Clear();
		
		// Example: with MoveDistance (0,-100,0) starting from (0,0,0), Action() targets
		// (0,-100,0), a second Action() targets (0,-200,0), and Action(true) then targets
		// (0,-100,0).
		this.mCurrentPosition += this.MoveDistance * (iReverse ? -1.0f : 1.0f);
		this.mTable.Add("position", this.mCurrentPosition);
		this.mTable.Add("delay",this.Delay);
		this.mTable.Add("time",this.MoveTime);
		this.mTable.Add("islocal",true);

		iTween.MoveTo(this.gameObject, this.mTable);
	}

	//=========================================================================
	public void Reset()
	{
		this.transform.localPosition = this.mDefaultPosition;
		this.mCurrentPosition = this.mDefaultPosition;
	}
}
