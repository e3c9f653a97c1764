/*
 * Turns single-finger drags into a scroll offset with momentum and a spring back into bounds. A
 * Began inside ScrollArea starts a drag, or a Began anywhere when ScrollArea is null. Each later
 * frame of the drag sets the velocity from the finger's per-frame movement and records it in an
 * eight-slot ring. On Ended the velocity becomes the ring's average. Every frame the velocity is
 * added to the offset and then decays. While no drag runs, an offset outside the bounds is pulled
 * partway back. Subclasses override Awake and Update and call the base versions.
 */
using UnityEngine;

public class UI_Scroll : MonoBehaviour
{
	// MonoBehaviour
	public UI_Area ScrollArea = null;
	
	/// <summary>
	/// Multiplies the finger's per-frame movement in pixels to give the scroll velocity while
	/// dragging.
	/// </summary>
	public float ScrollRate = 1.0f; 
	
	/// <summary>
	/// The velocity is multiplied by this every frame. With 0.9, a fling of 10 per frame falls to
	/// about 3.5 after ten frames.
	/// </summary>
	public float DecayRate = 0.9f;
	
	/// <summary>
	/// Fraction of the out-of-bounds distance removed each frame once no drag runs. A value of 1
	/// snaps back at once and 0 never moves it.
	/// </summary>
	public float BackRate = 0.2f;
	
	//--------------------------------------------------------------------------------
	/*!
	 * @brief	"
	 * @param	[in]	iEnabled	"
	 * @retval	none
	 */
	//--------------------------------------------------------------------------------
	public void SetEnabled(bool iEnabled)
	{
		// While disabled, Update acts as if nothing is touching, which ends any drag. Momentum and
		// spring-back keep running.
		this.mEnabled = iEnabled;
	}
	
	//--------------------------------------------------------------------------------
	/*!
	 * @brief	"
	 * @param	none
	 * @retval	true	“ü—ÍÀ
	 * @retval	false	“ü—ÍÅÅ
	 */
	//--------------------------------------------------------------------------------
	public bool IsEnabled()
	{
		return this.mEnabled;
	}
	
	//--------------------------------------------------------------------------------
	/*!
	 * @brief	"
	 * @param	none
	 * @retval	true	"
	 * @retval	false	"
	 */
	//--------------------------------------------------------------------------------
	public bool IsSampling()
	{
		return this.mIsSampling;
	}
	
	//--------------------------------------------------------------------------------
	/*!
	 * @brief	""
	 * @param	none
	 * @return	""
	 */
	//--------------------------------------------------------------------------------
	public Vector2 GetVelocity()
	{
		return this.mVelocity;
	}
	
	//--------------------------------------------------------------------------------
	/*!
	 * @brief	""
	 * @param	[in]	iScroll	""
	 * @retval	none
	 */
	//--------------------------------------------------------------------------------
	public void SetScroll(Vector2 iScroll)
	{
		// Not clamped here. An offset outside the bounds is pulled back on later frames when no
		// drag is running.
		this.mScroll = iScroll;
	}
	
	//--------------------------------------------------------------------------------
	/*!
	 * @brief	""
	 * @param	none
	 * @return	""
	 */
	//--------------------------------------------------------------------------------
	public Vector2 GetScroll()
	{
		return this.mScroll;
	}
	
	//--------------------------------------------------------------------------------
	/*!
	 * @brief	"ﾅﾟ"
	 * @param	[in]	iScroll	"Œ"
	 * @retval	none
	 */
	//--------------------------------------------------------------------------------
	public void SetScrollMin(Vector2 iScroll)
	{
		// This is the highest offset allowed on each axis. A larger offset is pulled back toward
		// it.
		this.mScrollMin = iScroll;
	}
	
	//--------------------------------------------------------------------------------
	/*!
	 * @brief	"ﾅﾟ"
	 * @param	none
	 * @return	"Œ"
	 */
	//--------------------------------------------------------------------------------
	public Vector2 GetScrollMin()
	{
		return this.mScrollMin;
	}
	
	//--------------------------------------------------------------------------------
	/*!
	 * @brief	"ﾅｳ"
	 * @param	[in]	iScroll	"Œ"
	 * @retval	none
	 */
	//--------------------------------------------------------------------------------
	public void SetScrollMax(Vector2 iScroll)
	{
		// Given as a positive distance. The lowest allowed offset is its negation, so content
		// scrolls toward negative values.
		this.mScrollMax = iScroll;
	}
	
	//--------------------------------------------------------------------------------
	/*!
	 * @brief	"ﾅｳ"
	 * @param	none
	 * @return	"Œ"
	 */
	//--------------------------------------------------------------------------------
	public Vector2 GetScrollMax()
	{
		return this.mScrollMax;
	}
	
	//--------------------------------------------------------------------------------
	/*!
	 * @brief	"ﾐｿ"
	 * @param	none
	 * @retval	none
	 */
	//--------------------------------------------------------------------------------
	public void Stop()
	{
		// The samples are zeroed as well, so a release after Stop with no further movement flings
		// with no speed. A drag that is already running is not ended.
		this.mVelocity = Vector2.zero;
		this.InitializeSamples();
	}
	
	//--------------------------------------------------------------------------------
	/*!
	 * @brief	Awake
	 * @param	none
	 * @retval	none
	 */
	//--------------------------------------------------------------------------------
	protected virtual void Awake()
	{
		// The sample array must exist before InitializeSamples fills it.
		this.mEnabled		= true;
		this.mPosition      = Vector2.zero;
		this.mVelocity		= Vector2.zero;
		this.mIsSampling	= false;
		this.mSamples		= new Vector2[UI_Scroll.SAMPLING_FRAME];
		this.mSampleIndex	= 0;
		this.mScroll		= Vector2.zero;
		this.mScrollMin		= Vector2.zero;
		this.mScrollMax		= Vector2.zero;
		this.InitializeSamples();
	}

	//--------------------------------------------------------------------------------
	/*!
	 * @brief	Update
	 * @param	none
	 * @retval	none
	 */
	//--------------------------------------------------------------------------------
	protected virtual void Update()
	{
		EL_InputManager.Touch touch = default(EL_InputManager.Touch);
		if (this.mEnabled && EL_InputManager.GetTouch(out touch))
		{
			// ﾀﾃ
			if (touch.phase == TouchPhase.Began)
			{
				// 뺃ﾍﾈﾍポ)
				if (this.ScrollArea == null || this.ScrollArea.IsArea(touch.position))
				{
					this.mIsSampling= true;
					this.mPosition  = touch.position;
					this.InitializeSamples();
				}
			}
			else if (touch.phase == TouchPhase.Ended)
			{
				// The release speed is the average over all eight slots, and slots not written
				// since the drag began are still zero. Example: three moves of 16 pixels at
				// ScrollRate 1 followed by a release give 48 / 8 = 6 per frame.
				this.mVelocity     = this.GetSamplesVelocity();
				this.InitializeSamples();
			}
			else
			{
				if (this.mIsSampling)
				{
					this.mVelocity     = (touch.position - this.mPosition) * this.ScrollRate;
					// Storing the latest position makes the next velocity a frame-to-frame change
					// rather than the distance from where the touch began.
					this.mPosition     =  touch.position;
					this.AddSample(this.mVelocity);
				}
			}
		}
		else
		{
			this.mIsSampling = false;
		}
		
		// During a drag the velocity is the last frame's change, so the offset follows the finger.
		// After release the velocity carries on and decays.
		this.mScroll   += this.mVelocity;
		this.mVelocity *= this.DecayRate;
		
		// ﾋｸ
		if (!this.mIsSampling)
		{
			// Runs only when no drag is active, so the finger can pull the offset past the bounds.
			// Example: with min.x 0, offset.x 20 and BackRate 0.2, this step moves the offset by
			// -4 to 16.
			Vector2 overflow = Vector2.zero;
			if (this.mScroll.x > this.mScrollMin.x) overflow.x = this.mScrollMin.x - this.mScroll.x;
			if (this.mScroll.x < -this.mScrollMax.x) overflow.x = -this.mScrollMax.x - this.mScroll.x;
			if (this.mScroll.y > this.mScrollMin.y) overflow.y = this.mScrollMin.y - this.mScroll.y;
			if (this.mScroll.y < -this.mScrollMax.y) overflow.y = -this.mScrollMax.y - this.mScroll.y;
			this.mScroll += overflow * this.BackRate;
		}
	}

	//--------------------------------------------------------------------------------
	/*!
	 * @brief	"
	 * @param	none
	 * @return	none
	 */
	//--------------------------------------------------------------------------------
	private void InitializeSamples()
	{
		// Writes eight zeros through AddSample, which leaves the index wrapped back to 0.
		this.mSampleIndex = 0;
		for (int i = 0; i < UI_Scroll.SAMPLING_FRAME; i++)
		{
			this.AddSample(Vector2.zero);
		}
	}
	
	//--------------------------------------------------------------------------------
	/*!
	 * @brief	"ﾉｲ
	 * @param	[in]	iSample		"
	 * @retval	none
	 */
	//--------------------------------------------------------------------------------
	private void AddSample(Vector2 iSample)
	{
		// A ring buffer: each write replaces the oldest of the eight samples.
		this.mSamples[this.mSampleIndex] = iSample;
		this.mSampleIndex = (this.mSampleIndex + 1) % UI_Scroll.SAMPLING_FRAME;
	}
	
	//--------------------------------------------------------------------------------
	/*!
	 * @brief	"ﾉｲﾞن¡ﾟ"
	 * @param	none
	 * @return	"ﾉｲ
	 */
	//--------------------------------------------------------------------------------
	private Vector2 GetSamplesVelocity()
	{
		Vector2 velocity = Vector2.zero;
		for (int i = 0; i < UI_Scroll.SAMPLING_FRAME; i++)
		{
			velocity += this.mSamples[i];
		}
		velocity /= UI_Scroll.SAMPLING_FRAME;
		return velocity;
	}
	
	//--------------------------------------------------------------------------------
	//	 C^
	//--------------------------------------------------------------------------------
	/**
	 * @brief	ﾌｧniﾓｿﾈ
	 */
	private const int SAMPLING_FRAME =	8;						//!<	ﾞﾝﾞﾝ

	//--------------------------------------------------------------------------------
	//	 ﾌﾟﾘｯｸ¡ﾈﾍ
	//--------------------------------------------------------------------------------
	private bool		mEnabled;		// ﾔYlnﾉｯ
	private Vector2		mPosition;		// pui
	private Vector2		mVelocity;
	/// <summary>
	/// True from a Began inside the area until a frame with no touch or a frame while disabled. The
	/// scroll list reads it to tell dragging from settling.
	/// </summary>
	private bool		mIsSampling;	// &dH	true:PuöX(0 false:PuöX(`
	private Vector2[]	mSamples;		// P¡ﾟﾞ
	private int			mSampleIndex;	// ﾎ¡ﾞ
	private Vector2		mScroll;		// pu(@"Lnﾐ"
	private Vector2		mScrollMin;		// Œ
	private Vector2		mScrollMax;		// jo
}
