/*
 * At singleton initialization, caps the frame rate at 30 and instantiates every listed system
 * prefab, in array order, as a child of this object.
 */
using System;
using UnityEngine;

/// <summary>
/// システムリスト
/// </summary>
public class Systems : EL_Singleton<Systems>
{
    [Serializable]
    public class System
    {
        public int Priority;
        public Transform Object;
    }

    /// <summary>
    /// システムリスト
    /// </summary>
    public System[] SystemList;

    /// <summary>
    /// 初期化処理
    /// </summary>
    override protected void Initialize()
    {
        Application.targetFrameRate = Game.FPS;

        foreach (System lSystem in SystemList)
        {
            Transform loInstance = Instantiate(lSystem.Object) as Transform;
            loInstance.parent = transform;
        }
    }
}
