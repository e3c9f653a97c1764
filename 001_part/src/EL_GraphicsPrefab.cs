/*
 * Removes this component as soon as its object wakes, leaving the object itself in place.
 */
using UnityEngine;

/**
 * Script destroy
 */
[AddComponentMenu("EL/Graphics/Graphics Prefab")]

public class EL_GraphicsPrefab : MonoBehaviour
{
	private void	Awake()
	{
        //スクリプトを削除
        Destroy(this);
	}
}
