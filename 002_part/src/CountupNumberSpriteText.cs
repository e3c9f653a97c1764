/// <summary>
/// Animates a SpriteText number from one value to another and then may fade it out, driven frame by
/// frame in Update. FromToValue sets the range and the per-step increment, resets alpha to 1 and
/// sends OnCountupStart to the GameObject. Update then adds the increment every
/// NumberCountupIntervalFrame frames, clamped to the range. After NumberCountupFrame frames it
/// writes the exact target and sends OnCountupFinish. If Delay is set, alpha then falls linearly to
/// 0 over OnCountupDisapperDelayFrame frames.
/// </summary>
[UnityEngine.RequireComponent(typeof(SpriteText))]
public class CountupNumberSpriteText : UnityEngine.MonoBehaviour {
	private string mFormat;
	private int mMaxValue;
	private int mMinValue;
	
	public int OnCountupDisapperDelayFrame = 12;			// 表示後にフェードアウトするフレーム数
	public int NumberCountupIntervalFrame = 3;				// 数値反映のインターバルフレーム数(OnCountupDisapperDelayFrame より 大きくしない)
	public int NumberCountupFrame = (3 * 12);				// 数値を滑らかに反映するフレーム数
	public bool Delay = true;
	
	private SpriteText mSpriteText;
	
	// OnCountupStart 再生開始
	// OnCountupFinish 全行程の終了

	// Use this for initialization
	void Awake()
	{
		// Computed once from the inspector values at Awake, by integer division: the defaults 36 /
		// 3 give 12 steps.
		this.mCoutupCount = this.NumberCountupFrame / this.NumberCountupIntervalFrame;
		// With the default 12 frames, alpha drops by 1/12 each frame and reaches 0 on the last
		// fade frame.
		this.mDelayOutPerFrame = 1.0f / this.OnCountupDisapperDelayFrame;
		this.mSpriteText = GetComponent<SpriteText>();
	}

	// Countup フォーマット設定
	public void SetupFormat(string iFormat)
	{
		this.mFormat = iFormat;
	}

	// Countup 完了後 Delay の設定
	public void SetupDelay(bool iDelay)
	{
		this.Delay = iDelay;
	}

	// Number テキストのセット
	public void FromToValue(int iFromValue, int iToValue)
	{
		this.mChangeFromValue = iFromValue;
		this.mChangeToValue = iToValue;
		// Bounds for the clamp in Update, so the float sum cannot overshoot the target whether
		// counting up or down.
		this.mMaxValue = (iFromValue < iToValue)? iToValue:iFromValue;
		this.mMinValue = (iFromValue > iToValue)? iToValue:iFromValue;
		this.mValue = this.mChangeFromValue;
		// Increment per step, e.g. 0 to 120 over 12 steps gives 10; it is negative when counting
		// down.
		this.mChangePerCountUpValue = ((float)this.mChangeToValue - (float)this.mChangeFromValue)/ this.mCoutupCount;
		this.OnCountupStartInner();
	}
	
	void OnCountupStartInner()
	{
		this.mIsCountup = true;
		this.mIsDelayOut = false;
		// 初期状態のアルファ値を 1 に
		UnityEngine.Color dsptxtColor = this.mSpriteText.color;
		dsptxtColor.a = 1.0f;
		this.mSpriteText.SetColor(dsptxtColor);
		// AnimaitonStart
		this.SendMessage("OnCountupStart",UnityEngine.SendMessageOptions.DontRequireReceiver);
	}
	
	void OnCountUpFinishInner()
	{
		this.mIsCountup = false;
		this.mCountUpTimer = 0;
		// 数値の最終反映
		this.mValue = this.mChangeToValue;
		if(null == this.mFormat)
		{
			this.mSpriteText.Text = ((int)this.mValue).ToString();
		}
		else
		{
			// With a format, the value is shown divided by 100 after an "x", e.g. 150 with "0.0"
			// shows x1.5.
			this.mSpriteText.Text = "x" + (this.mValue/100f).ToString(this.mFormat);
		}
		// 数値表示後のディレイが必要な時
		this.mIsDelayOut = (true && this.Delay)? true:false;
		this.mDelayOutTimer = 0;
		// 終了通知
		this.SendMessage("OnCountupFinish",UnityEngine.SendMessageOptions.DontRequireReceiver);
	}

	// Update is called once per frame
	void Update()
	{
		// 表示ディレイ関係
		if(true == this.mIsCountup)
		{
			this.mCountUpTimer++;
			// Countup
			if( (this.mCountUpTimer % this.NumberCountupIntervalFrame) == 0)
			{
				this.mValue = UnityEngine.Mathf.Clamp	(this.mValue + this.mChangePerCountUpValue, this.mMinValue, this.mMaxValue);
				if(null == this.mFormat)
				{
					this.mSpriteText.Text = ((int)this.mValue).ToString();
				}
				else
				{
					this.mSpriteText.Text = "x" + (this.mValue/100f).ToString(this.mFormat);
				}
			}
			// Countup Final
			if(this.NumberCountupFrame == this.mCountUpTimer)
			{
				this.OnCountUpFinishInner();
			}
		}
		// 表示完了後のディレイ
		if( true == this.mIsDelayOut)
		{
			this.mDelayOutTimer++;
			// アルファ値下げ
			UnityEngine.Color dsptxtColor = this.mSpriteText.color;
			float coloralpha = dsptxtColor.a;
			coloralpha = UnityEngine.Mathf.Clamp(coloralpha - this.mDelayOutPerFrame,0f,1f);
			dsptxtColor.a = coloralpha;
			this.mSpriteText.SetColor(dsptxtColor);
			// ディレイ終了
			if(OnCountupDisapperDelayFrame <= this.mDelayOutTimer)
			{
				this.mIsDelayOut = false;
				this.mDelayOutTimer = 0;
			}
		}
	}

	private bool mIsCountup;
	private int mCountUpTimer;
	private int mCoutupCount;
	
	private bool mIsDelayOut;
	private int mDelayOutTimer;
	private float mDelayOutPerFrame;
	
	private float mValue;
	private float mChangePerCountUpValue;
	private int mChangeFromValue;
	private int mChangeToValue;
}
