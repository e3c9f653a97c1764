/*
 * Controller for a UIPanel that slides in and out, with a boot/terminate lifecycle and at most one
 * child menu. Boot marks the menu booted and brings the panel in once Start has run. Terminate
 * dismisses the panel and any child. When either transition ends, OnBootFinish or
 * OnTerminateFinish runs, and each step is reported to the resume object through SendMessage with
 * this menu as argument. BootChild passes this menu as the child's resume object, so the parent's
 * OnBringIn disables its controls and its OnDismissFinish enables them again.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("GARRILIX/Controllers/Menu")]
[RequireComponent(typeof(UIPanel))]
public class GARRILIX_Menu : GARRILIX_Controller {
	public bool DismissOnStart;
	private const string MESSAGE_ON_BRING_IN		= "OnBringIn";
	private const string MESSAGE_ON_BRING_IN_FINISH = "OnBringInFinish";
	private const string MESSAGE_ON_DISMISS			= "OnDismiss";
	private const string MESSAGE_ON_DISMISS_FINISH	= "OnDismissFinish";
	private UIPanel mPanel;
	private EZTransition mBringIn;
	private EZTransition mDismiss;
	private bool mIsStart;
	private bool mIsBoot;
	private bool mIsTerminate;
	private GameObject mResumeObject;
	private GARRILIX_Menu mChild;
	//===========================================================
	public virtual void Boot(GameObject iResumeObject){
		// While booted, including while dismissing, Boot does nothing, because mIsBoot is cleared
		// only when the dismissal finishes. Before Start it only records the resume object.
		if(IsBoot()){ return; }
		mIsBoot	= true;
		mResumeObject	= iResumeObject;
		if(mIsStart){
			BringIn(mResumeObject);
		}
	}
	protected virtual void BringIn(GameObject iResumeObject) {
		mResumeObject	= iResumeObject;
		mPanel.BringIn();
		mPanel.AddTempTransitionDelegate(new UIPanelBase.TransitionCompleteDelegate(OnTransitionComplete));
		CallbackMessage(MESSAGE_ON_BRING_IN);
		// When the transition is not running after the call, completion is raised directly so the
		// finish callbacks still happen.
		if(!mBringIn.IsRunning()){
			OnTransitionComplete(null, mBringIn);
		}
	}
	public void Terminate(GameObject iResumeObject){
		if(IsTerminate()){ return; }
		mResumeObject	= iResumeObject;
		Terminate();
	}
	public virtual void Terminate(){
		// mIsTerminate stays true from Awake, or from a dismissal, until the bring-in finishes.
		// Terminate is therefore ignored during a bring-in.
		if(IsTerminate()){ return; }
		mIsTerminate	= true;
		if(mChild != null){
			mChild.Terminate();
			mChild = null;
			// This menu's controls were disabled when the child came in, so they are enabled again
			// here.
			SetEnable(true);
		}
		mPanel.Dismiss();
		mPanel.AddTempTransitionDelegate(new UIPanelBase.TransitionCompleteDelegate(OnTransitionComplete));
		CallbackMessage(MESSAGE_ON_DISMISS);
		if(!mDismiss.IsRunning()){
			OnTransitionComplete(null, mDismiss);
		}
	}
	public bool IsBoot(){return mIsBoot;}
	public bool IsTerminate(){return mIsTerminate;}
	public bool IsEnable(){return mPanel.controlIsEnabled;}
	public virtual void SetEnable(bool iEnable){
		mPanel.controlIsEnabled	= iEnable;
		GARRILIX_Button[] buttons	= GetComponentsInChildren<GARRILIX_Button>(true);
		for(int i = 0; i < buttons.Length;i++){
			buttons[i].SetControl(iEnable);
		}
	}

	
	override public void OnButtonPressed(GARRILIX_ButtonAction iButton){
		// Only BACK is handled. Every other type is ignored at this level.
		switch(iButton.Type){

			case GARRILIX_ButtonAction.SystemType.BACK:
				OnBack();
				break;
		}
	}
	public void BootChild(GARRILIX_Menu iMenu){
		if(mChild != null && mChild != iMenu){
			// The old child is terminated with a null resume object, so none of its callbacks
			// reach this menu.
			mChild.Terminate((GameObject)null);
		}
		iMenu.Boot(gameObject);
		mChild	= iMenu;
	}
	protected virtual void OnBack(){
		Terminate();
	}
	protected virtual bool OnEscape(){
		return false;
	}
	
	protected virtual void OnBootFinish(){
		mIsTerminate	= false;
		CallbackMessage(MESSAGE_ON_BRING_IN_FINISH);
	}
	protected virtual void OnTerminateFinish(){
		mIsBoot		= false;
		CallbackMessage(MESSAGE_ON_DISMISS_FINISH);
	}
	protected virtual void OnBringIn(GARRILIX_Menu iMenu){
		SetEnable(false);
	}
	protected virtual void OnBringInFinish(GARRILIX_Menu iMenu){}
	protected virtual void OnDismiss(GARRILIX_Menu iMenu){}
	protected virtual void OnDismissFinish(GARRILIX_Menu iMenu){
		if(mChild == iMenu){
			mChild = null;
		}
		SetEnable(true);}
	
	
	protected void CallbackMessage(string iFunction){
		CallbackMessage(iFunction, this);
	}
	protected void CallbackMessage(string iFunction, object iParameter){
		if(mResumeObject == null){ return; }
		mResumeObject.SendMessage(iFunction, iParameter, SendMessageOptions.DontRequireReceiver);
	}
	
	protected string GetValueFromPrefix(string iString, string iPrefix){
		// Returns the rest only when the string is strictly longer than the prefix. "btn_ok" with
		// "btn_" gives "ok", and "btn_" itself gives null.
		if(iString.Length > iPrefix.Length && iString.Substring(0, iPrefix.Length) == iPrefix){
			return iString.Substring(iPrefix.Length);
		}
		return null;
	}
	protected GameObject GetResumeObject(){ return mResumeObject;}



	override protected void Awake () {
		mPanel					= GetComponent<UIPanel>();
		mBringIn				= mPanel.GetTransition(UIPanelManager.SHOW_MODE.BringInForward);
		mDismiss				= mPanel.GetTransition(UIPanelManager.SHOW_MODE.DismissForward);
		mIsStart				= false;
		// The menu starts booted unless DismissOnStart is set.
		mIsBoot					= !DismissOnStart;
		mIsTerminate			= !mIsBoot;
		mResumeObject			= null;
		mChild					= null;
		base.Awake();
	}
	virtual protected void Start(){
		// When Boot ran before Start, the panel is dismissed at once with deactivateAllOnDismiss
		// turned off. The coroutine then restores that setting and brings the panel in one frame
		// later, using the resume object saved here.
		GameObject tResumeObject = mResumeObject;
		bool tDeactivateAllOnDismiss = mPanel.deactivateAllOnDismiss;
		if(DismissOnStart){
			if(mIsBoot){
				mResumeObject			= null;
				mPanel.deactivateAllOnDismiss = false;
			}
			mPanel.Dismiss();
			mDismiss.End();
		}
		mIsStart				= true;
		if(DismissOnStart && mIsBoot){ StartCoroutine(StartOnBoot(tResumeObject, tDeactivateAllOnDismiss)); }
	}
	private IEnumerator StartOnBoot(GameObject iResumeObject, bool iDeactivateAllOnDismiss){
		yield return null;
		mPanel.deactivateAllOnDismiss = iDeactivateAllOnDismiss;
		BringIn(iResumeObject);
	}

	private void OnTransitionComplete(UIPanelBase iPanel, EZTransition iTransition){
		// Transitions other than the two cached ones are ignored.
		if(iTransition == mBringIn){
			OnBootFinish();
		}else if(iTransition == mDismiss){
			OnTerminateFinish();
		}
	}
}
