/*
 * Flick scrolling over the whole screen in two directions. While a single finger moves, the
 * largest recent movement becomes the velocity; after the finger leaves, the velocity decays.
 * Every frame the velocity is not zero, OnScroll(Vector2) is sent to this object (the 2D map,
 * the help pages, the message and draft lists, the realtor's list, the city camera).
 * Enable turns the reading of the finger on and off (the inertia still runs out);
 * ScrollActive(false) is for a finger that belongs to something else (the area cursor) and
 * stops the scroll at once, as does Stop.
 */
using UnityEngine;

// 画面スクロール
public class ScreenScroll : MonoBehaviour
{
	// 入力を受け付けるか
	public bool Enable = true;

	// 減衰率
	public float DecayRate = 0.95f;

	// サンプリング
	public int SamplingFrame = 8;

	// これより遅い速度は止める
	private const float STOP_VELOCITY = 0.01f;

	private Vector2 mVelocity;
	private Vector2[] mSamples;
	private int mSampleIndex;
	private bool mIsActive;

	// 指がこのスクロールのものか
	public void ScrollActive(bool iIsActive)
	{
		mIsActive = iIsActive;
		if (!iIsActive)
		{
			Stop();
		}
	}

	// 速度のクリア
	public void Stop()
	{
		mVelocity = Vector2.zero;
		InitializeSamples();
	}

	void Awake()
	{
		mVelocity = Vector2.zero;
		mIsActive = true;
		CheckChangeSamplingFrame();
	}

	void Update()
	{
		CheckChangeSamplingFrame();

		if (Enable && mIsActive)
		{
			if (Sampling())
			{
				// The sample with the largest movement wins.
				mVelocity = Vector2.zero;
				for (int i = 0; i < mSamples.Length; i++)
				{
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

		// 慣性
		if (mVelocity != Vector2.zero)
		{
			gameObject.SendMessage("OnScroll", mVelocity, SendMessageOptions.DontRequireReceiver);

			mVelocity *= DecayRate;
			if (mVelocity.sqrMagnitude < STOP_VELOCITY * STOP_VELOCITY)
			{
				mVelocity = Vector2.zero;
			}
		}
	}

	private void CheckChangeSamplingFrame()
	{
		SamplingFrame = Mathf.Max(SamplingFrame, 1);
		if (mSamples == null || mSamples.Length != SamplingFrame)
		{
			mSamples = new Vector2[SamplingFrame];
			InitializeSamples();
		}
	}

	private void InitializeSamples()
	{
		if (mSamples == null)
		{
			return;
		}
		for (int i = 0; i < mSamples.Length; i++)
		{
			mSamples[i] = Vector2.zero;
		}
		mSampleIndex = 0;
	}

	private bool Sampling()
	{
		EL_InputManager.Touch aTouch;
		if (!EL_InputManager.GetTouch(out aTouch)) return false;

		// フリック開始
		if (aTouch.phase == TouchPhase.Began)
		{
			InitializeSamples();
			return true;
		}

		Vector2 aDelta = aTouch.deltaPosition;
		// A turn against the current direction drops the older samples.
		if (aDelta.x * mVelocity.x + aDelta.y * mVelocity.y < 0.0f)
		{
			InitializeSamples();
		}

		mSamples[mSampleIndex] = aDelta;
		if (++mSampleIndex >= SamplingFrame)
		{
			mSampleIndex = 0;
		}
		return true;
	}
}
