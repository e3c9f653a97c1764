/*
 * Parents spawned GameObjects under one singleton Transform per type argument T_TYPE, so they can
 * be counted and destroyed together. The static fields are separate for each closed generic type.
 * The static methods need that singleton's Initialize to have run first.
 */
using UnityEngine;

public class EL_ObjectPool<T_TYPE> : EL_Singleton<EL_ObjectPool<T_TYPE>>
{
	private static Transform sTransform = null;
	
	public static int GetCount()
	{
		return sTransform.childCount;
	}
	
	public static GameObject Generate(GameObject iResource, Vector3 iPosition, Quaternion iRotation)
	{
		GameObject instance = (GameObject)GameObject.Instantiate (iResource, iPosition, iRotation);
		instance.transform.parent = sTransform;
		return instance;
	}
	
	public static void Clear()
	{
		foreach (Transform child in sTransform) {
			if (child.parent == sTransform) {
				Destroy (child.gameObject);
			}
		}
	}
	
	protected override void Initialize()
	{
		sTransform = transform;
	}
}
