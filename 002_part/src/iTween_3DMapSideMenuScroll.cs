/*
 * Slides this object's local x between X_Display and X_Hide with iTween. Action(bool) records the
 * wanted state and starts the tween. iTween calls MoveStartHandler and MoveFinishHandler by name
 * on this object, and they keep mIsMoving true while the tween runs.
 */
using UnityEngine;
using System.Collections;

public class iTween_3DMapSideMenuScroll : MonoBehaviour
{
	public float				X_Display;
	public float				X_Hide = 80;
	public float				ButtonInOutSpeed;
	public float				MoveLimit = 400;

	private bool				mIsMoving;
	private bool				mIsDisplay;

	private Hashtable			table = new Hashtable();

	//=========================================================================
	public void Action(bool iDisplay)
	{
		if( iDisplay == this.mIsDisplay ){
			return;
		}
		// Because this returns while a tween runs, the iTween.Stop branch in Action() is reached
		// only when Action() is called directly. That Stop halts only this object's tween.
		if( this.mIsMoving ){
			return;
		}
		this.mIsDisplay = iDisplay;
		this.Action();
	}

	//=========================================================================
	public void Action()
	{
		if( this.mIsMoving ){
			iTween.Stop(this.gameObject);
		}

		// Hashtable.Add throws on a duplicate key, so the reused table must be cleared before it
		// is refilled.
		this.table.Clear();
		this.table.Add("x", this.mIsDisplay ? this.X_Display : this.X_Hide );
		this.table.Add("speed", this.ButtonInOutSpeed);
		this.table.Add("islocal", true);
		this.table.Add("onstart", "MoveStartHandler");
		this.table.Add("oncomplete", "MoveFinishHandler");

		iTween.MoveTo(this.gameObject, this.table);
	}

	//---------------------------------------------------------------------
	void Awake()
	{
		this.mIsMoving		= false;
		this.mIsDisplay		= false;
	}
	
	//---------------------------------------------------------------------
	/**
	* モーション中フラグを立てます.
	*/
	void MoveStartHandler()
	{
		this.mIsMoving = true;
	}
	
	//---------------------------------------------------------------------
	/**
	* モーション中フラグを降ろします.
	*/
	void MoveFinishHandler()
	{
		this.mIsMoving = false;
	}
}
