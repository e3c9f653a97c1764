/*
 * A UIButton whose control state never changes, because SetControlState does nothing.
 */
using UnityEngine;

[AddComponentMenu("GARRILIX/Controls/No State Button")]
public class GARRILIX_UIButton_NoState : UIButton {
	public GARRILIX_UIButton_NoState(){}
	public override void SetControlState( CONTROL_STATE s, bool suppressTransitions ){}
}
