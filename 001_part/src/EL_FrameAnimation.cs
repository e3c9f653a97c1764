/*
 * Drives legacy Animation playback by hand. Setup and every Update force each AnimationState's
 * speed to 0 so Unity does not advance time itself. UpdateAnimations then adds the shared static
 * time step times this component's speed to every enabled state. Update calls UpdateAnimations
 * each frame unless manual update is on, in which case the owner must call it, and pausing skips
 * the advance. The remaining members forward to the wrapped Animation.
 */
using UnityEngine;

public class EL_FrameAnimation : MonoBehaviour
{
    //アニメーション
    private Animation mAnimation;

    private float mSpeed;

    private bool mIsPause;

    //手動更新
    private bool mIsManual;

    // タイムステップ
	private static float sTimeStep=0;
	/// <summary>
	/// The step is static, so every instance shares it. It stays 0 until set, so nothing advances
	/// before SetTimeStep is called.
	/// </summary>
	public static void SetTimeStep( float iTimeStep )
	{
		sTimeStep = iTimeStep;
	}

	/**
	 * 設定
	 */
	public void	Setup( Animation iAnimation )
	{
		//アニメーション
		mAnimation = iAnimation;

		// A null Animation is stored as is, and Update then does nothing. Start searches for one
		// only while mAnimation is still null.
		if( mAnimation == null )	return;

		//FOR ALL ANIMATIONS
		foreach( AnimationState aState in mAnimation )
		{
			//REMOVE stupid automatic time update by Unity
			aState.speed = 0.0F;
		}
	}

    /**
	 * スピードの設定
	 */
    public void SetSpeed(float iSpeed)
    {
        // Scales the time step: a step of 1/60 with speed 2 advances each enabled state by 1/30
        // second per update, and a negative speed moves time backward.
        mSpeed = iSpeed;
    }


    /**
	 * スピードの取得
	 */
    public float GetSpeed()
    {
        return mSpeed;
    }


    /**
	 * ポーズ中か
	 */
    public bool IsPause()
    {
        return mIsPause;
    }


    /**
	 * ポーズ設定
	 */
    public void SetPause( bool iIsPause )
    {
        mIsPause = iIsPause;
    }
    
    /**
     * 手動更新の設定
     */
    public void SetManualUpdate(bool iIsManual)
    {
        // With manual update on, Update still zeroes speeds, but time advances only when the owner
        // calls UpdateAnimations.
        mIsManual = iIsManual;
    }

	/**
	 * アニメーションの更新
	 */
	public void	UpdateAnimations()
	{
		//ポーズ中
        if (mIsPause) return;


		//ANIMATING
		foreach( AnimationState aState in mAnimation )
		{
			// Disabled states are skipped, so they hold their time until enabled again.
			if( !aState.enabled )	continue;	//ACTIVE

			// 手動でステップアップ
			aState.time += sTimeStep * mSpeed;
		}
	}

    /**
     * ラップ関連API
     */
    public AnimationClip clip { get { return mAnimation.clip; } set { mAnimation.clip = value; } }
    /// <summary>
    /// These members forward directly to the wrapped Animation, so Setup or Start must have found
    /// one first.
    /// </summary>
    public bool playAutomatically { get { return mAnimation.playAutomatically; } set { mAnimation.playAutomatically = value; } }
    public WrapMode wrapMode { get { return mAnimation.wrapMode; } set { mAnimation.wrapMode = value; } }
    public bool isPlaying { get { return mAnimation.isPlaying; } }
    public AnimationState this[string iName] { get { return mAnimation[iName]; } }
    public bool animatePhysics { get { return mAnimation.animatePhysics; } set { mAnimation.animatePhysics = value; } }
    public AnimationCullingType cullingType { get { return mAnimation.cullingType; } set { mAnimation.cullingType = value; } }
    public Bounds localBounds { get { return mAnimation.localBounds; } set { mAnimation.localBounds = value; } }
    /// <summary>
    /// Play and the other playback calls start states through Unity, but Update resets their speed
    /// to 0, so time moves only through UpdateAnimations.
    /// </summary>
    public bool Play(PlayMode iMode = PlayMode.StopSameLayer) { return mAnimation.Play(iMode); }
    public bool Play(string iAnimation, PlayMode iMode = PlayMode.StopSameLayer) { return mAnimation.Play(iAnimation, iMode); }
    public AnimationState PlayQueued(string iAnimation, QueueMode iQueue = QueueMode.CompleteOthers, PlayMode iMode = PlayMode.StopSameLayer) { return mAnimation.PlayQueued(iAnimation, iQueue, iMode); }
    public void Stop() { mAnimation.Stop(); }
    public void Stop(string iAnimation) { mAnimation.Stop(iAnimation); }
    public void Rewind() { mAnimation.Rewind(); }
    public void Rewind(string iName) { mAnimation.Rewind(iName); }
    public void Blend(string iAnimation, float iTargetWeight = 1.0f, float iFadeLength = 0.3f) { mAnimation.Blend(iAnimation, iTargetWeight, iFadeLength); }
    public void CrossFade(string iAnimation, float iFadeLength = 0.3f, PlayMode iMode = PlayMode.StopSameLayer) { mAnimation.CrossFade(iAnimation, iFadeLength, iMode); }
    public AnimationState CrossFadeQueued(string iAnimation, float iFadeLength = 0.3f, QueueMode iQueue = QueueMode.CompleteOthers, PlayMode iMode = PlayMode.StopSameLayer) { return mAnimation.CrossFadeQueued(iAnimation, iFadeLength, iQueue, iMode); }
    public void Sample() { mAnimation.Sample(); }
    public void SyncLayer(int iLayer) { mAnimation.SyncLayer(iLayer); }
    public bool IsPlaying(string iName) { return mAnimation.IsPlaying(iName); }
    public void AddClip(AnimationClip iClip, string iNewName) { mAnimation.AddClip(iClip, iNewName); }
    public void AddClip(AnimationClip iClip, string iNewName, int iFirstFrame, int iLastFrame, bool iAddLoopFrame = false) { mAnimation.AddClip(iClip, iNewName, iFirstFrame, iLastFrame, iAddLoopFrame); }
    public void RemoveClip(AnimationClip iClip) { mAnimation.RemoveClip(iClip); }
    public void RemoveClip(string iClipName) { mAnimation.RemoveClip(iClipName); }
    public int  GetClipCount() { return mAnimation.GetClipCount(); }

	/*--------------------------------------------------*/

	// 1回目の初期化
	void Awake()
	{
		mAnimation = null;
		// Speed defaults to 1, so the time step is applied unscaled.
		mSpeed = 1.0F;
		mIsPause = false;
		mIsManual = false;
	}
	
	// 初期化
	void Start()
	{
		//ANIMATION
		if( mAnimation == null )
		{
			// Searches this object and its children, so the Animation may sit on a child.
			Setup( GetComponentInChildren<Animation>() );
		}
	}
	
	//--------------------------------------------------
	
	// 更新
	void Update()
	{
		if( mAnimation == null )	return;


		// Speeds are zeroed every frame so that states added after Setup, for example through
		// AddClip or PlayQueued, do not advance on their own.
		foreach( AnimationState aState in mAnimation )
		{
			if( !aState.enabled )	continue;	//ACTIVE

			//TO BE SURE TO DISABLE Automatic UDPATE
			aState.speed = 0.0F;
		}

        // 手動更新時以外
        if(!mIsManual)
        {
		    //アニメーションの更新
		    UpdateAnimations();
        }

	}
}
