/*
 * Loads a material by path through EL_MaterialManager when its object wakes, assigns it to the
 * object's Renderer, and unloads it on destroy. mIsLoaded pairs each successful Load with one
 * Unload, and IsShared chooses between the renderer's shared material and its per-instance
 * material.
 */
using UnityEngine;

/***********************************************
* マテリアルアタッチ。
***********************************************/
[AddComponentMenu("EL/Scripts/Material Binder")]
public class EL_MaterialBinder : MonoBehaviour
{
    //マテリアルのパス
    public string MaterialPath;

    //ロード済みか
    private bool mIsLoaded;
    //--------------------------------------------------
    // 公開プロパティ
    //--------------------------------------------------

    //共有マテリアル参照
    public bool IsShared = true;

    //--------------------------------------------------
    // 公開メソッド
    //--------------------------------------------------

    /**
     * マテリアルのロード
     */
    public void LoadMaterial()
    {
        if (mIsLoaded) return;

        Material aMaterial = EL_MaterialManager.Load(MaterialPath);
        // A failed load leaves mIsLoaded false, so a later LoadMaterial call tries again.
        if (aMaterial == null) return;

        SetMaterial(aMaterial);

        mIsLoaded = true;
    }

    /**
     * マテリアルのアンロード
     */
    public void UnloadMaterial()
    {
        // Repeated or unmatched calls return here, so the manager receives at most one Unload per
        // successful Load.
        if (!mIsLoaded) return;

        EL_MaterialManager.Unload(MaterialPath);
        SetMaterial(null);

        mIsLoaded = false;
    }

    /**
     * マテリアルの取得
     */
    public Material GetMaterial()
    {
        Renderer aRenderer = GetComponent<Renderer>();
        if (aRenderer == null) return null;

        // Reading Renderer.material gives this renderer its own material instance, while
        // sharedMaterial is the material asset used by every renderer that references it.
        return IsShared ? aRenderer.sharedMaterial : aRenderer.material;
    }

    /**
     * マテリアルの設定
     */
    public void SetMaterial(Material iMaterial)
    {
        Renderer aRenderer = GetComponent<Renderer>();
        if (aRenderer == null) return;

        if (IsShared)
        {
            aRenderer.sharedMaterial = iMaterial;
        }
        else
        {
            aRenderer.material = iMaterial;
        }
    }
    

    //--------------------------------------------------
    // Unity Framework のメソッド
    //--------------------------------------------------

    /**
     * 初期化
     */
    void Awake()
    {
        mIsLoaded = false;

	    LoadMaterial();
    }

    /**
     * 廃棄
     */
    void OnDestroy()
    {
        UnloadMaterial();
    }
}
