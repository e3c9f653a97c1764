/*
 * Instantiates a linked Transform as a child of this object, either in Awake or on demand through
 * Create, and copies the source's local pose unless the overrides are set. It can give the clone
 * the source's name and copy this object's tag and layer onto the clone root or its whole
 * hierarchy.
 */
using UnityEngine;

public class EL_ObjectLinker : MonoBehaviour
{
	/// <summary>
	/// COPY applies only to the clone root; COPY_RECURSIVE applies to the root and every
	/// descendant.
	/// </summary>
	public enum Option :int
	{
		NONE = 0,
		COPY,
		COPY_RECURSIVE,
	}
	
	
	public Transform Object;
	
	public bool CreateOnAwake = true;
	
	public bool RemoveClone;
	
	public Option TagOption;
	public Option LayerOption;
	
	public bool OverridePosition;
	public Vector3 Position;
	
	public bool OverrideRotation;
	/// <summary>
	/// Euler angles in degrees, turned into a rotation with Quaternion.Euler when OverrideRotation
	/// is set.
	/// </summary>
	public Vector3 Rotation;
	
	
	public Transform Create()
	{
		if (Object == null) {
			return null;
		}

		// After reparenting, local position, rotation and scale are set explicitly so the clone
		// sits relative to this object, not where Instantiate put it.
		Transform instance = (Transform)Instantiate (Object);
		instance.parent = transform;
		instance.localPosition = OverridePosition ? Position : Object.localPosition;
		instance.localRotation = OverrideRotation ? Quaternion.Euler (Rotation) : Object.localRotation;
		instance.localScale = Object.localScale;
		
		if (RemoveClone) {
			instance.name = Object.name;
		}

		string tag = gameObject.tag;
		int layer = gameObject.layer;
		
		// GetComponentsInChildren includes the clone root itself, so the recursive loop also
		// covers the root.
		Transform[] transformArray = instance.GetComponentsInChildren<Transform> ();
		
		if ((TagOption == Option.COPY) || (TagOption == Option.COPY_RECURSIVE)) {
			instance.gameObject.tag = tag;
		}
		
		if ((LayerOption == Option.COPY) || (LayerOption == Option.COPY_RECURSIVE)) {
			instance.gameObject.layer = layer;
		}

		if (transformArray != null) {
			for (int i = 0; i < transformArray.Length; ++i) {
				if (TagOption == Option.COPY_RECURSIVE) {
					transformArray [i].gameObject.tag = tag;
				}
				
				if (LayerOption == Option.COPY_RECURSIVE) {
					transformArray [i].gameObject.layer = layer;
				}
			}	
		}
		
		return instance;
	}
	
	
	private void Awake()
	{
		if (CreateOnAwake) {
			Create ();
		}
	}
}
