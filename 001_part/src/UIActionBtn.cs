/*
 * Adjusts UIManager's ray mode before normal input handling, and provides Create helpers that add
 * the control to a new GameObject.
 */
using UnityEngine;

/// <summary>
/// This button changes raycasting behaviour so that any input over any other
/// EZ GUI control or 3D object in the scene will not activate a mouse down on this control,
/// but any control or 3D object already interacted with will still maintain input.
///
/// This allows you to use momentary joystick, trackpad, knobs, and action button controls
/// that respond to mouse down, and not have a mouse down conflict with other buttons or 3D
/// objects also being pressed in the scene.
/// </summary>
[AddComponentMenu("EZ GUI/Controls/Action Button")]
public class UIActionBtn : UIButton
{
	public override void OnInput(ref POINTER_INFO ptr)
	{
		// ignore if control is up or disabled or input event is not being handled by this control 
		if ( deleted )
		    return;
		else if ( !m_controlIsEnabled || IsHidden() )
		{
			// A disabled or hidden control still passes input to the base but leaves the ray mode
			// unchanged.
			base.OnInput( ref ptr );
			return;
		}
		
		// With repeat set, the ray stays Constant while the control is ACTIVE and becomes Inactive
		// otherwise. Without repeat, only the whenToInvoke event sets it to Momentary.
		if ( repeat )
			UIManager.instance.RayActive = ( controlState == CONTROL_STATE.ACTIVE ) ?
				UIManager.RAY_ACTIVE_STATE.Constant: UIManager.RAY_ACTIVE_STATE.Inactive;
		else if ( ptr.evt == whenToInvoke )
			UIManager.instance.RayActive = UIManager.RAY_ACTIVE_STATE.Momentary;
		
		base.OnInput( ref ptr );
	}
	
    public static UIActionBtn Create(string name, Vector3 pos)
    {
        GameObject obj = new GameObject(name);
        obj.transform.position = pos;
		// The new GameObject is placed at pos in world space. Only the component is returned.
		return (UIActionBtn)obj.AddComponent(typeof(UIActionBtn));
    }
	
	public static UIActionBtn Create(string name, Vector3 pos, Quaternion rotation)
	{
		GameObject obj = new GameObject(name);
		obj.transform.position = pos;
		obj.transform.rotation = rotation;
		return (UIActionBtn)obj.AddComponent(typeof(UIActionBtn));
	}
}
