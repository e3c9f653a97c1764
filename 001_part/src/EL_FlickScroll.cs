/*
 * Turns vertical touch drags into a scroll velocity with inertia. It keeps the last SamplingFrame
 * vertical movements and takes the one with the largest magnitude as the velocity. Each frame it
 * sends that velocity to the object's OnScroll handlers through SendMessage and decays it by
 * DecayRate. GetVelocity exposes the current value, and Stop cancels it.
 */
using UnityEngine;

/**
 * フリックスクロール
 */
public class EL_FlickScroll : MonoBehaviour
{
    //加速度
    private float mVelocity;

    //減衰率
    public bool Enable = true;
    public float DecayRate = 0.95f;

    //サンプリング
    public int SamplingFrame = 8;
    private float[] mSamples;
    private int mSampleIndex;

    //--------------------------------------------------
    // 公開メソッド
    //--------------------------------------------------

    /**
     * 加速度の取得
     */
    public float GetVelocity() { return mVelocity; }

    /**
     * 加速度のクリア
     */
    public void Stop()
    {
        //速度
        mVelocity = 0.0f;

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
        // Keeps at least one sample slot. A changed SamplingFrame reallocates and clears the
        // buffer.
        SamplingFrame = Mathf.Max(SamplingFrame, 1);

        if (mSamples == null || mSamples.Length != SamplingFrame)
        {
            mSamples = new float[SamplingFrame];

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
            mSamples[i] = 0.0f;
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

        //フリック開始
        if (aTouch.phase == TouchPhase.Began)
        {
            InitializeSamples();
        }
        else
        {
            //移動量
            float aDeltaPosition = aTouch.deltaPosition.y;

            //方向が反転した場合、サンプリングバッファの移動値クリア
            if ((aDeltaPosition > 0.0f && mVelocity < 0.0f) || (aDeltaPosition < 0.0f && mVelocity > 0.0f))
            {
                // A drag against the current velocity clears older samples, so the new direction
                // takes over at once.
                InitializeSamples();
            }

            //サンプリング
            mSamples[mSampleIndex] = aDeltaPosition;
            if (++mSampleIndex >= SamplingFrame)
            {
                mSampleIndex = 0;
            }
        }
        return true;
    }

    //1回目の初期化
    void Awake()
    {
        mVelocity = 0.0f;
        mSamples = null;
        mSampleIndex = 0;

        CheckChangeSamplingFrame();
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
                mVelocity = 0.0f;

                //最大のサンプリング値を速度に代入
                for (int i = 0; i < mSamples.Length; i++)
                {
                    // Compares by absolute value but keeps the sign, so samples 4, -9 and 2 give
                    // -9.
                    if (Mathf.Abs(mSamples[i]) > Mathf.Abs(mVelocity))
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
        if (mVelocity != 0.0f)
        {
            // SendMessage calls OnScroll on every script of this object. With no receiver, Unity
            // logs an error under the default options. With DecayRate 0.95 the value halves in
            // about 14 frames.
            gameObject.SendMessage("OnScroll", mVelocity);

            //減衰
            mVelocity *= DecayRate;
        }
    }
}
