/*
 * Base controller that passes each button press on, through SendMessage, to every script on its
 * own GameObject.
 */
using UnityEngine;


public class GARRILIX_Controller : MonoBehaviour , GARRILIX_IController{
	private bool mIsDispachMessage;
	//===========================================================

	public virtual void OnButtonPressed(GARRILIX_ButtonAction iButton){
		// SendMessage also reaches this same method, so the flag is what stops endless recursion.
		if(!mIsDispachMessage){
			mIsDispachMessage = true;
			gameObject.SendMessage("OnButtonPressed",iButton);
			mIsDispachMessage = false;
		}
	}
  	virtual protected void Awake () {
		mIsDispachMessage = false;
	}
}
