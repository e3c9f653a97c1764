/*
 * Sets up a singleton orthographic camera for UI. Initialize puts it on the UI layer, makes it
 * clear only depth and render only that layer, and removes the layer from the main camera's mask.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class EL_UIManager : EL_Singleton<EL_UIManager>
{	
	public const string LAYER_NAME = "ELLayer UI";

		
	protected override void Initialize()
	{
		gameObject.layer = LayerMask.NameToLayer (LAYER_NAME);
		
		transform.position = new Vector3(0.0f, 0.0f, -257.0f);
		
		camera.clearFlags = CameraClearFlags.Depth;
		camera.orthographic = true;
		
		// With the camera at z -257, near 1 and far 513 cover z from -256 to 256.
		camera.near = 1.0f;
		camera.far = 513.0f;
		
		camera.cullingMask = (1<<gameObject.layer);
		// NameToLayer returns -1 for an unknown layer name; the &31 turns that into 31 here.
		Camera.mainCamera.cullingMask &= ~(1<<(gameObject.layer&31));
	}
}
