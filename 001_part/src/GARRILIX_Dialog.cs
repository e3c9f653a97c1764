/*
 * A menu that shows a message with one to three chosen buttons and records which one was pressed.
 * A caller runs SetUp before Boot. Boot clears the result, BringIn activates only the chosen
 * buttons, and a press on one stores its index and terminates the dialog. When the dismissal
 * finishes, the resume object receives OnDialogFinish with this dialog as argument.
 */
using UnityEngine;


[AddComponentMenu("GARRILIX/Controllers/Dialog")]
public class GARRILIX_Dialog : GARRILIX_Menu {

	public const int RESULT_NONE				= -1;
	private const string MESSAGE_ON_DIALOG_FINISH	= "OnDialogFinish";
	public SpriteText		Message;
	public Transform[]		Buttons;
	public Transform[]		Locator_1;
	public Transform[]		Locator_2;
	public Transform[]		Locator_3;
	private int[]			mButtons;
	private int				mResult;

	public int  GetResult(){return mResult;}

	/// <summary>
	/// Each value in iButtons is an index into Buttons. SetUp("Quit?", 0, 2) uses Locator_2 and
	/// places Buttons[0] under Locator_2[0] and Buttons[2] under Locator_2[1]. A count of zero or
	/// more than three returns false, and so does calling while booted.
	/// </summary>
	public bool SetUp(string iMessage, params int[] iButtons){
		if(IsBoot()){ return false; }
		Message.Text = iMessage;
		mButtons = iButtons;
		Transform[] locator = null;
		switch(iButtons.Length){
			case 1:
				locator = Locator_1;
				break;
			case 2:
				locator = Locator_2;
				break;
			case 3:
				locator = Locator_3;
				break;
		}
		if(locator == null){ return false; }

		for(int i = 0; i < locator.Length; i++){
			Transform child	= Buttons[mButtons[i]];
			// Reparenting keeps the world transform and rewrites localScale, so the old local
			// scale is saved here and restored afterwards.
			Vector3 scale	= child.localScale;
			child.parent		= locator[i];
			child.localPosition	= Vector3.zero;
			child.localRotation	= Quaternion.identity;
			child.localScale	= scale;
		}
		return true;
	}

	override public void Boot(GameObject iResumeObject){
		mResult	= RESULT_NONE;
		base.Boot(iResumeObject);
	}

	override protected void BringIn(GameObject iResumeObject) {
		base.BringIn(iResumeObject);
		for(int i = 0; i < Buttons.Length; i++){
			bool tIsActive = false;
			if(mButtons != null){
			foreach(int tIndex in mButtons){
					if(tIndex == i){
						tIsActive = true;
						break;
					}
				}
			}
			if(Buttons[i] != null){
				Buttons[i].gameObject.SetActiveRecursively(tIsActive);
			}
		}
	}

	override public void OnButtonPressed(GARRILIX_ButtonAction iButton){
		for(int i = 0; i < Buttons.Length; i++){
			if(Buttons[i] == null){ continue; }
			// Buttons are matched by name, so they need distinct names. The result is the index in
			// Buttons, not the position in the SetUp list. Presses that match nothing go to the
			// Menu handling for BACK.
			if(iButton.name == Buttons[i].name){
				mResult	= i;
				Terminate();
				return;
			}
		}
		base.OnButtonPressed(iButton);
	}

	override protected void OnTerminateFinish(){
		base.OnTerminateFinish();
		CallbackMessage(MESSAGE_ON_DIALOG_FINISH);
	}

	override protected void Awake(){
		base.Awake();
		mButtons	= null;
		mResult	= RESULT_NONE;
	}
}
