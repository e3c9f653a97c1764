/*
 * Routes presses of the attached EZ GUI UIButton to OnPressed, which it inherits from
 * GARRILIX_ButtonAction and which forwards the press to the nearest controller above. It also lets
 * callers enable, hide or block input on the button, where blocking input means turning its
 * BoxCollider on or off.
 */
using UnityEngine;


[AddComponentMenu("GARRILIX/Controls/Button")]
[RequireComponent(typeof(UIButton))]
public class GARRILIX_Button : GARRILIX_ButtonAction
{
	private UIButton mButton;
	private BoxCollider mCollider;
	//===========================================================
	override public void Setup(){
		base.Setup();
		if(mButton == null){
			mButton = GetComponent<UIButton>();
		}
		mButton.scriptWithMethodToInvoke = this;
		mButton.methodToInvoke =  "OnPressed";
	}
	
	public void SetEnable(bool iEnable){mButton.controlIsEnabled = iEnable;}
	public bool IsEnable(){return mButton.controlIsEnabled;}

	public void SetControl(bool iEnable){
		Collider collider = GetCollider();
		// With no BoxCollider attached, GetCollider returns null and the call does nothing.
		if(collider == null){ return; }
		collider.enabled = iEnable;
	}
	public bool IsControl(){return GetCollider() != null && GetCollider().enabled;}
	
	public void SetHide(bool iIsHide){mButton.Hide(iIsHide);}
	public bool IsHidden(){return mButton.IsHidden();}

	override protected void Awake(){
		// The components are cached before base.Awake, because base.Awake may run Setup when
		// SetupOnAwake is set.
		mButton = GetComponent<UIButton>();
		mCollider = GetComponent<BoxCollider>();
		base.Awake();
	}
	BoxCollider GetCollider(){
		if(mCollider == null){
			mCollider = GetComponent<BoxCollider>();
		}
		return mCollider;
	}
}
