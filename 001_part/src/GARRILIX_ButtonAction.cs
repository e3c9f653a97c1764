/*
 * Base for buttons. Setup finds the controller that will receive presses, and OnPressed forwards
 * each press to it. A button can also carry one untyped parameter and a Type, which menus read to
 * spot BACK buttons.
 */
using UnityEngine;
public class GARRILIX_ButtonAction : MonoBehaviour {
	public enum SystemType{
		NONE		= 0,
		BACK		= 1,
	}
	public SystemType		Type;
	public bool SetupOnAwake = true;
	private GARRILIX_IController mController;
	private object mParameter;
	//===========================================================
	virtual public void Setup(){
		// search controller
		for(Transform tParent = transform.parent; tParent != null; tParent = tParent.parent){
			// The search starts at the parent, not this object. It stops at the first ancestor
			// that has any component implementing GARRILIX_IController, and on that ancestor the
			// first such component wins.
			Component[] tComponents = tParent.GetComponents<Component>();
			foreach(Component tComponent in tComponents){
				mController = tComponent as GARRILIX_IController;
				if(mController != null){ break; }
			}
			
			if(mController != null){ break; }
		}
		
		if(mController == null){
			Debug.LogWarning(name+" Button: Controller is Missing");
		}
	}

	public void SetParameter<T_TYPE>(T_TYPE iParameter){
		mParameter = iParameter;
	}
	

	public T_TYPE GetParameter<T_TYPE>(){
		// The cast throws when T_TYPE does not match what was stored, or when nothing was stored
		// and T_TYPE is a value type.
		return (T_TYPE)mParameter;
	}

	virtual protected void Awake(){
		mController = null;
		mParameter = null;
		// With SetupOnAwake false, a caller must run Setup itself, or every press logs the
		// missing-controller error.
		if (SetupOnAwake)
			Setup();
	}

	protected void OnPressed(){
		if(mController != null){
			mController.OnButtonPressed(this);
			
		} else {
			Debug.LogError(name+" Button: Controller is Missing");
		}
	}
}
