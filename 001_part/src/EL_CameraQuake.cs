/*
 * Shakes its object around the local position captured in Start. Quake sets a magnitude, and each
 * frame adds a random x and y offset of up to that magnitude, then multiplies the magnitude by
 * AttenuationRate.
 */
using UnityEngine;

/**
 * Camera Quake
 */
public class EL_CameraQuake : MonoBehaviour
{
    public float AttenuationRate;

    // ローカルTransform
    private Transform mTransform;
    private Vector3 mPosition;

    // エフェクトの大きさ
    private float mMagnitude;

    /*--------------------------------------------------*/

    // 振動のトリガー
    public void Quake(float iMagnitude)
    {
        mMagnitude = iMagnitude;
    }

    /*--------------------------------------------------*/

    // 初期化
    void Awake()
    {
        mTransform = null;
        mPosition = Vector3.zero;
    }

    // 初期化 (2)
    void Start()
    {
        mTransform = transform;
        mPosition = mTransform.localPosition;
    }

    // 更新
    void Update()
    {
        // Offsets start from the stored rest position every frame, so they do not accumulate.
        Vector3 aPosition = mPosition;

        aPosition.x += Random.Range(-1F, 1F) * mMagnitude;
        aPosition.y += Random.Range(-1F, 1F) * mMagnitude;

        mTransform.localPosition = aPosition;

        // A rate below 1 makes the shake fade: 0.9 leaves about 0.35 of the magnitude after 10
        // frames.
        mMagnitude *= AttenuationRate;
    }
}
