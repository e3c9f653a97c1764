/*
 * Scales this object's transform on one axis when a new width factor arrives, so the element keeps
 * its proportions on another aspect ratio. OnResolutionAdjustment picks the axis and rate, and
 * Adjustment applies them to the base Scale. In per-frame mode LateUpdate reapplies them whenever
 * Scale is edited.
 */
using UnityEngine;

/// <summary>
/// 解像度に合わせて拡大縮小調整するクラス
/// </summary>
public class ResolutionAdjustment : MonoBehaviour {
    public enum AdjustType
    {
        AUTO,   //! 横幅の倍率が1以上の場合はWIDTH、1より小さい場合はHEIGHT
        WIDTH,  //! 幅に合わせて挙動を変更する
        HEIGHT, //! 高さに合わせて挙動を変更する
    };

    public AdjustType AdjustmentType;  //! 調整のタイプ
    public Vector3 Scale = Vector3.one;//! 調整倍率
    public bool IsUpdateAdjustment;    //! 毎フレーム調整確認する場合はtrue

    private Transform mTransform;       //! Transformキャッシュ
    private Vector3 mCurrentScale;      //! 現在の倍率
    private float mCurrentScaleWidth;   //! 現在の幅の倍率
    private AdjustType mType;           //! 設定されている横幅縦幅のタイプ
    private float mRate;                //! 倍率の値

    /// <summary>
    /// 解像度変更の通知があった場合に呼ばれる
    /// </summary>
    /// <param name="iScaleWidth">変更後の横幅の倍率</param>
    void OnResolutionAdjustment(float iScaleWidth)
    {
        // The stored factor starts at 1.0 in Awake, so a first notice of 1.0 leaves the transform
        // untouched.
        if (iScaleWidth == mCurrentScaleWidth)
        {
            return;
        }
        // AUTO turns 0.8 into HEIGHT and 1.25 into WIDTH.
        mType = AdjustmentType == AdjustType.AUTO ? (iScaleWidth < 1.0f ? AdjustType.HEIGHT : AdjustType.WIDTH) : AdjustmentType;
        switch (mType)
        {
            case AdjustType.WIDTH:
                // A factor of 1.25 gives a rate of 0.8, which narrows x.
                mRate = 1.0f / iScaleWidth;
                break;
            case AdjustType.HEIGHT:
                mRate = iScaleWidth;
                break;
        }
        Adjustment();
        mCurrentScaleWidth = iScaleWidth;
    }

    /// <summary>
    /// 画面のスケーリングを調整する
    /// </summary>
    void Adjustment()
    {
        Vector3 aScale = Scale;
        switch (mType)
        {
            case AdjustType.WIDTH:
                aScale.x *= mRate;
                break;
            case AdjustType.HEIGHT:
                aScale.y *= mRate;
                break;
        }
        mTransform.localScale = aScale;
        // Recording Scale stops UpdateScale from reapplying it until Scale changes again.
        mCurrentScale = Scale;
    }

    /// <summary>
    /// スケールを認識して設定する
    /// </summary>
    void UpdateScale()
    {
        if (Scale != mCurrentScale)
        {
            Adjustment();
        }
    }

    void Awake()
    {
        mTransform = transform;
        mCurrentScale = Scale;
        mCurrentScaleWidth = 1.0f;
        mType = AdjustmentType;
        mRate = 1.0f;
        if (!IsUpdateAdjustment)
        {
            // Outside per-frame mode the inspector Scale gives way to the object's current scale.
            Scale = mTransform.localScale;
        }
    }

    void Start()
    {
        // This stops LateUpdate unless IsUpdateAdjustment is set.
        enabled = IsUpdateAdjustment;
    }

    void LateUpdate()
    {
        UpdateScale();
    }
}
