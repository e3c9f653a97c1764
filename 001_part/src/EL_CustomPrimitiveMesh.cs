/*
 * Builds a dynamic mesh from vertices added at runtime. Awake adds a MeshRenderer and a MeshFilter
 * that share one Mesh, and Initialize sizes the vertex buffers and precomputes an index table for
 * a triangle list or strip. AddVertex and Clear fill or empty the buffers and mark them dirty, and
 * LateUpdate uploads the used part to the mesh at most once per frame. Initialize must run before
 * vertices are added, because the buffers stay null until then.
 */
using UnityEngine;

/**
 * カスタムプリミティブ
 */
public class EL_CustomPrimitiveMesh : MonoBehaviour
{
    //Mesh
    private Mesh mMesh;

    //MeshRenderer
    private MeshRenderer mRenderer;

    //MeshFilter
    private MeshFilter mFilter;

    //Dirtyフラグ
    private bool mIsDirty;

    //頂点出力数の最大
    private int mVertexCountMax;

    //頂点出力数
    private int mVertexCount;

    //頂点座標
    private Vector3[] mPositions;

    //頂点色
    private Color[] mColors;

    //テクスチャ座標
    private Vector2[] mTextureCoords;

    //頂点のインデックス
    private int[] mIndices;

    //インデックスの取得方法
    public enum IndexMode
    {
        LIST = 0,
        STRIP = 1
    }

    private IndexMode mIndexMode;


    //--------------------------------------------------
    // 公開メソッド
    //--------------------------------------------------

    /**
     * 初期化
     */
    public void Initialize(int iVertexCountMax, IndexMode iMode)
    {
        // With fewer than 3 vertices no triangle can form, so the call returns and leaves the
        // earlier buffers and mode unchanged.
        if (iVertexCountMax < 3) return;

        mVertexCountMax = iVertexCountMax;
        mVertexCount = 0;

        mPositions = new Vector3[mVertexCountMax];
        mColors = new Color[mVertexCountMax];
        mTextureCoords = new Vector2[mVertexCountMax];

        mIndexMode = iMode;

        if (mIndexMode == IndexMode.LIST)
        {
            // In list mode every three consecutive vertices form one triangle, so the index table
            // is simply 0, 1, 2, and so on.
            mIndices = new int[mVertexCountMax];
            for (int i = 0; i < mVertexCountMax; i++)
            {
                mIndices[i] = i;
            }
        }
        else if (mIndexMode == IndexMode.STRIP)
        {
            // A strip of n vertices yields n - 2 triangles, and the loop alternates winding so the
            // triangles face the same way. For i = 2 it writes 0, 1, 2, and for i = 3 it writes 2,
            // 1, 3.
            mIndices = new int[(mVertexCountMax - 2) * 3];
            int aIndex = 0;
            for (int i = 2; i < iVertexCountMax; i++)
            {
                int aReverse = i % 2;
                mIndices[aIndex] = i - (2 - aReverse);
                aIndex++;
                mIndices[aIndex] = i - (1 + aReverse);
                aIndex++;
                mIndices[aIndex] = i;
                aIndex++;
            }
        }
    }

    /**
     * マテリアルの設定
     */
    public void SetMaterial(Material iMaterial)
    {
        mRenderer.material = iMaterial;
    }

    /**
     * 描画のクリア
     */
    public void Clear()
    {
        //何も描画されていない
        if (mVertexCount == 0) return;

        //頂点出力数をクリア。
        mVertexCount = 0;

        //再構築のフラグ
        mIsDirty = true;
    }

    /*--------------------------------------------------*/

    /*
     * 頂点の追加 (白)
     */
    public void AddVertex(Vector3 iPosition)
    {
        AddVertex(iPosition, Color.white);
    }

    /*
     * 頂点の追加 (色)
     */
    public void AddVertex(Vector3 iPosition, Color iColor)
    {
        //空きが無い
        if (mVertexCount >= mVertexCountMax) return;

        // Past capacity the check above returns without storing anything. This overload leaves the
        // texture coordinate slot as it was.
        mPositions[mVertexCount] = iPosition;
        mColors[mVertexCount] = iColor;
        mVertexCount++;

        //再構築のフラグ
        mIsDirty = true;
    }

    /*
     * 頂点の追加 (色 + テクスチャ座標)
     */
    public void AddVertex(Vector3 iPosition, Vector2 iTextureCoord)
    {
        AddVertex(iPosition, Color.white, iTextureCoord);
    }

    /*
     * 頂点の追加 (色 + テクスチャ座標)
     */
    public void AddVertex(Vector3 iPosition, Color iColor, Vector2 iTextureCoord)
    {
        // Once mVertexCount reaches mVertexCountMax, further vertices are ignored until Clear.
        if (mVertexCount >= mVertexCountMax) return;

        mPositions[mVertexCount] = iPosition;
        mColors[mVertexCount] = iColor;
        mTextureCoords[mVertexCount] = iTextureCoord;
        mVertexCount++;

        //再構築のフラグ
        mIsDirty = true;
    }


    //--------------------------------------------------
    // Unity Frameworkのメソッド
    //--------------------------------------------------

    // 1回目の初期化
    void Awake()
    {
        mMesh = new Mesh();
        mRenderer = this.gameObject.AddComponent<MeshRenderer>();
        mFilter = this.gameObject.AddComponent<MeshFilter>();

        mIsDirty = false;

        mVertexCountMax = 0;
        mVertexCount = 0;

        mPositions = null;
        mTextureCoords = null;
        mIndices = null;

        mIndexMode = IndexMode.LIST;

        // The filter keeps this one Mesh for the component's lifetime, and LateUpdate rebuilds its
        // contents in place.
        mFilter.mesh = mMesh;
    }

    /**
     * 廃棄
     */
    void OnDestroy()
    {
        // The Mesh was created by this component, so it is destroyed together with it.
        Object.Destroy(mMesh);
    }

    // 再構築
    void LateUpdate()
    {
        if (!mIsDirty) return;

        //mesh.vertices が null の場合、Patch-Screen に highligh されてしまうので clear。
        mMesh.Clear();
        // With fewer than 3 vertices the mesh stays cleared, so nothing is drawn.
        if (mVertexCount >= 3)
        {
            mMesh.vertices = CutArray<Vector3>(mPositions, mVertexCount);
            mMesh.colors = CutArray<Color>(mColors, mVertexCount);
            mMesh.uv = CutArray<Vector2>(mTextureCoords, mVertexCount);
            if (mIndexMode == IndexMode.LIST)
            {
                // In list mode only whole triangles are uploaded: vertices past the last multiple
                // of 3 are left out.
                mMesh.triangles = CutArray<int>(mIndices, mVertexCount - mVertexCount % 3);
            }
            else if (mIndexMode == IndexMode.STRIP)
            {
                // The strip table holds 3 indices per triangle, so 5 vertices use (5 - 2) * 3 = 9
                // indices.
                mMesh.triangles = CutArray<int>(mIndices, (mVertexCount - 2) * 3);
            }
        }

        mIsDirty = false;
    }

    // 配列を切り取る
    private T_TYPE[] CutArray<T_TYPE>(T_TYPE[] iSource, int iCount)
    {
        // Copies the first iCount elements into a new array sized exactly for what the mesh should
        // receive.
        T_TYPE[] aArray = new T_TYPE[iCount];
        System.Array.Copy(iSource, aArray, iCount);

        return aArray;
    }
}
