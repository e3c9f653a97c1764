/*
 * A UIButton that opens URL after delay seconds when the whenToInvoke event arrives, provided it
 * is enabled and visible. Copy carries URL over when the Settings flag is included.
 */
using UnityEngine;

[AddComponentMenu("EZ GUI/Controls/Weblink Button")]
public class UIBtnWWW : UIButton
{
	public string		URL;

	public override void OnInput(ref POINTER_INFO ptr)
	{
		if ( deleted )
			return;
		
		// Base input runs first, so a disabled or hidden control still gets standard handling.
		base.OnInput( ref ptr );
		
		// ignore if control is up or disabled or input event is not being handled by this control 
		if ( !m_controlIsEnabled || IsHidden() ) return;
		
		if ( ptr.evt == whenToInvoke )
			Invoke( "DoURL", delay );
	}

	protected void DoURL()
	{
	    // don't attempt to fire off the URL if there's no internet connection (will freeze the program)
        if (Application.internetReachability != NetworkReachability.NotReachable)
		    Application.OpenURL(URL);
	}
	
	public override void Copy(SpriteRoot s)
	{
		Copy( s, ControlCopyFlags.All );
	}
	
	public override void Copy(SpriteRoot s, ControlCopyFlags flags)
	{
		base.Copy( s, flags );
		
		// For a source of another type only the base fields are copied.
		if ( !(s is UIBtnWWW) )
			return;

		UIBtnWWW r = (UIBtnWWW)s;
		
		if ( (flags & ControlCopyFlags.Settings) == ControlCopyFlags.Settings )
			URL = r.URL;
	}
	
    public static UIBtnWWW Create(string name, Vector3 pos)
    {
        GameObject obj = new GameObject(name);
        obj.transform.position = pos;
		return (UIBtnWWW)obj.AddComponent(typeof(UIBtnWWW));
    }
	
	public static UIBtnWWW Create(string name, Vector3 pos, Quaternion rotation)
	{
		GameObject obj = new GameObject(name);
		obj.transform.position = pos;
		obj.transform.rotation = rotation;
		return (UIBtnWWW)obj.AddComponent(typeof(UIBtnWWW));
	}
}
