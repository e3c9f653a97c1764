/*
 * Rotates its object with touch flicks and inertia. Each frame with single-finger input it records
 * the touch movement in a ring buffer of SamplingFrame entries and takes the largest sample as the
 * velocity. It then turns the object by that velocity times Speed in degrees and decays the
 * velocity by DecayRate, so the spin slows after release. Touch data comes from EL_InputManager.
 */
using UnityEngine;

/**
 * フリック回転
 */
public class EL_FlickRotation : MonoBehaviour
{
    //ローカルトランスフォーム
    private Transform mTransform;

    //回転量
    public bool Enable = true;
    public float Speed = 0.5f;         //バネ係数
    public float DecayRate = 0.95f;

    //速度
    private Vector2 mVelocity;

    //サンプリング
    public int SamplingFrame = 8;
    private Vector2[] mSamples;
    private int mSampleIndex;

    /**
     * 停止
     */
    public void Stop()
    {
        //速度
        mVelocity = Vector2.zero;

        InitializeSamples();
    }

    //--------------------------------------------------
    // Unity Frameworkのメソッド
    //--------------------------------------------------

    /**
     * サンプリング数調整
     */
    private void CheckChangeSamplingFrame()
    {
        // Keeps at least one sample slot, and rebuilds and clears the buffer whenever
        // SamplingFrame has changed.
        SamplingFrame = Mathf.Max(SamplingFrame, 1);

        if (mSamples == null || mSamples.Length != SamplingFrame)
        {
            mSamples = new Vector2[SamplingFrame];

            InitializeSamples();
        }
    }

    /**
     * サンプリング初期化
     */
    private void InitializeSamples()
    {
        for (int i = 0; i < SamplingFrame; i++)
        {
            mSamples[i] = Vector2.zero;
        }
        mSampleIndex = 0;
    }

    /**
     * サンプリング
     */
    private bool Sampling()
    {
        EL_InputManager.Touch aTouch;
        if (!EL_InputManager.GetTouch(out aTouch)) return false;
        // Multi-touch is not a flick, so the velocity is not recomputed and simply keeps decaying.
        if (Input.touchCount > 1) return false;

        //フリック開始
        if (aTouch.phase == TouchPhase.Began)
        {
            InitializeSamples();
        }
        else
        {
            //移動量
            Vector2 aDeltaPosition = aTouch.deltaPosition;

            //方向が反転した場合、サンプリングバッファの移動値クリア
            if ((aDeltaPosition.x > 0 && mVelocity.x < 0) || (aDeltaPosition.x < 0 && mVelocity.x > 0) ||
                (aDeltaPosition.y > 0 && mVelocity.y < 0) || (aDeltaPosition.y < 0 && mVelocity.y > 0))
            {
                // A movement against the current velocity on either axis discards older samples,
                // so a reversed drag is not outweighed by the old direction.
                InitializeSamples();
            }

            //サンプリング
            mSamples[mSampleIndex] = aDeltaPosition;
            // The index wraps, so the buffer holds only the latest SamplingFrame movements.
            if (++mSampleIndex >= SamplingFrame)
            {
                mSampleIndex = 0;
            }
        }
        return true;
    }

    // 1回目の初期化
    void Awake()
    {
        mTransform = null;
        mVelocity = Vector2.zero;
        mSamples = null;
        mSampleIndex = 0;

        CheckChangeSamplingFrame();
    }

    // 初期化 (2)
    void Start()
    {
        mTransform = transform;
    }

    // 更新
    void Update()
    {
        //サンプリング数調整
        CheckChangeSamplingFrame();

        if (Enable)
        {
            //サンプリング
            if (Sampling())
            {
                //速度リセット
                mVelocity = Vector2.zero;

                //最大のサンプリング値を速度に代入
                for (int i = 0; i < mSamples.Length; i++)
                {
                    // Taking the longest sample keeps a short slowdown just before release from
                    // weakening the flick. For example, samples (3,0), (8,1) and (2,0) give a
                    // velocity of (8,1).
                    if (mSamples[i].sqrMagnitude > mVelocity.sqrMagnitude)
                    {
                        mVelocity = mSamples[i];
                    }
                }
            }
        }
        else
        {
            InitializeSamples();
        }

        //慣性
        if (mVelocity.sqrMagnitude != 0)
        {
            // Vertical movement turns about x and horizontal movement turns about y, negated,
            // applied on the left so the turn is about the parent's axes. With Speed 0.5 and
            // velocity (8,1), that is 0.5 degrees about x and -4 about y.
            mTransform.localRotation = Quaternion.Euler(mVelocity.y * Speed, -mVelocity.x * Speed, 0.0F) * mTransform.localRotation;

            //減衰
            mVelocity *= DecayRate;
        }
    }
}
