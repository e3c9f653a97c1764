/*
 * Moves this button's local y to 160 or -145 and flips mIsDisplay after each move. Action()
 * toggles between the two positions. Action(bool) presets the flag so that the toggle lands on the
 * wanted side.
 */
using UnityEngine;
using System.Collections;

public class iTween_3DMapSlideButton : MonoBehaviour
{
	const float					UpperLimitPosY		= 160f;
	const float					DownerLimitPosY		= -145f;

	public float				ButtonInOutSpeed;

	private bool				mIsMoving;
	private bool				mIsDisplay;

	private Hashtable			table = new Hashtable();

	//=========================================================================
	public void Action(bool iToDisplay)
	{
		// Example: Action(false) sets the flag true, so Action() picks -145 and then flips the
		// flag back to false.
		this.mIsDisplay = !iToDisplay;
		this.Action();
	}

	//=========================================================================
	public void Action()
	{
		if( this.mIsMoving ){
			iTween.Stop(this.gameObject);
		}

		this.table.Clear();
		this.table.Add( "y", this.mIsDisplay ? DownerLimitPosY : UpperLimitPosY );
		this.table.Add("speed",this.ButtonInOutSpeed);
		this.table.Add("islocal",true);
		this.table.Add("onstart", "MoveStartHandler");
		this.table.Add("oncomplete", "MoveFinishHandler");

		iTween.MoveTo(this.gameObject, this.table);

		// The flag is flipped after MoveTo, so it names where the tween is heading, not where the
		// button currently is.
		this.mIsDisplay = !this.mIsDisplay;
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
