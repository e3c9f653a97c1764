/*
 * Scales a button to 1.2 on press and back to 1 on release by repointing the button's callback.
 * The press handler makes the UIButton call TweenOnButtonRelease on release. The release handler
 * sets the trigger back to tap and calls GARRILIX_Button.Setup.
 */
using UnityEngine;

/** anr[gmde */
public class iTweenButtonPressAnimation : MonoBehaviour 
{
	//--------------------------------------------------------------------------------
	/** ^bvoߌƌĂ΂*/
	public void TweenOnButtonPress()
	{
		// Uses a speed of 10 rather than a duration, so the time depends on how far the scale has
		// to change.
		iTween.ScaleTo
		(
			this.gameObject,
			iTween.Hash
			(
				"x",1.2f,
				"y",1.2f,
				"z",1.2f,
				"speed",10
			)	
		);		
		
		Debug.Log("aaa");
		
		//w^ʒuɃJ[\낷ƃGC^TuAXeftHOŝŃ^\uĽɂ
		UIButton Btn 					= 	this.gameObject.GetComponent<UIButton>();
		Btn.whenToInvoke 				= 	POINTER_INFO.INPUT_EVENT.RELEASE;//lbZ[Wǂ̃^COŌĂ
		Btn.methodToInvoke				=	"TweenOnButtonRelease" ;//ĂΓtIreleaseƂĂ΂
		Btn.scriptWithMethodToInvoke 	= 	this;
	}

	//--------------------------------------------------------------------------------
	/** ^bvEƌĂ΂*/
	private void TweenOnButtonRelease ()
	{
		Debug.Log("bbb");
		// The grow tween is stopped first so the two tweens do not fight.
		iTween.Stop(this.gameObject);
		//\
		iTween.ScaleTo
		(
			this.gameObject,
			iTween.Hash
			(
				"x",1f,
				"y",1f,
				"z",1f,
				"speed",10
			)	
		);
			
		//^bvƂsuɌ
		UIButton Btn 		= 	this.gameObject.GetComponent<UIButton>();
		Btn.whenToInvoke 	= 	POINTER_INFO.INPUT_EVENT.TAP;//oΌĂ
        		
		//{^̏ݒunkCxgɓnB
		this.gameObject.GetComponent<GARRILIX_Button>().Setup();
	}
}
