/*
 * A button that is also a controller. A press from a child button is raised again as this group's
 * own press to its own ancestor controller, and GetCaller returns that child for the length of the
 * call.
 */
using UnityEngine;


[AddComponentMenu("GARRILIX/Controls/Button Group")]
public class GARRILIX_ButtonGroup : GARRILIX_ButtonAction, GARRILIX_IController
{
	private GARRILIX_ButtonAction mCaller;
	//===========================================================

	public GARRILIX_ButtonAction GetCaller(){return mCaller;}

	public void OnButtonPressed(GARRILIX_ButtonAction iButton){ 
		GARRILIX_ButtonAction lastCaller = mCaller;
		mCaller = iButton;
		OnPressed();
		// The previous caller is put back so that nested groups unwind correctly.
		mCaller = lastCaller;
	}
	override protected void Awake(){
		base.Awake ();
		mCaller = null;
	}
}
