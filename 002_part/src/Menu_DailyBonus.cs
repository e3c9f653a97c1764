/*
 * Plays the daily login-bonus screen over five day cases. Start fills the day prices, marks
 * earlier days as opened and the rest as closed, and sets the prize text. Update polls for a
 * completed tap and, after a frame wait, advances mState. The tap in Open starts the bullet-hole
 * tween and pays the bonus, and iTween oncomplete callbacks then run AnimationPrizeDisplay
 * followed by CutInDisplay. The tap in End terminates the menu.
 */
using UnityEngine;


public class Menu_DailyBonus : GARRILIX_Menu
{
	private enum MenuDailyState
	{
		Open,	// 弾丸穴オープンアニメーション 演出
		Animation_OpenBulletHole,	// アニメーション待ち
		Animation_PrizeDisplay,	//	プレゼント表示
		End,	// アニメーション終わり
		Close
	}

	/// <summary>
	/// The frame count since the last advance must exceed this before a tap counts, so at least 11
	/// frames must pass.
	/// </summary>
	private const int ANIMATION_WAIT_INTERVAL = 10;
	private const int BONUS_DAY = 5;
	public SpriteTextManager TextManager = null;
	public Transform ListItemRoot = null;
	public Transform DisplayPrizePic = null;
	public Transform CutInLocator = null;
	public Transform CutInSerifResource = null;

	private readonly Color UNOPEN_COLOR = new Color(0.2f, 0.2f, 0.2f, 1.0f);
	private int mAnimationWaitCount = 0; //	ユーザーが見やすいようにウェイトを置く

	private int mDailyBonusCount = 0; //現在のログインボーナス経過日数
	private bool mIsTouch = false; // アニメーションを進めるタッチか > 連打対応タッチ
	private bool mIsTouchBegan = false;	

	private MenuDailyState mState = MenuDailyState.Open;	// ログインボーナス演出 状態

	protected override void Start()
	{
		//-- Daily Bonus を反映
		mDailyBonusCount = DailyBonuses.GetContinuanceCount();

		//-- 金額反映
		DailyBonusItem[] items = DailyBonuses.GetBonuses();
		// Assumes GetBonuses returns at least BONUS_DAY items. Day 1 uses key "DailyBonus_01" with
		// items[0].
		for( int i = 0 ; i < BONUS_DAY ; ++i)
		{
			string key = string.Format("DailyBonus_{0:00}", i + 1);
			TextManager.SetString(key, "$" + items[i].Count);
		}

		mIsTouch = false;
		mIsTouchBegan = false;

		//-- 表示初期 状態 が Open
		mState = MenuDailyState.Open;

		//-- ボーナス進捗状態を反映
		SetDailyBonusState();

		base.Start();
	}

	void Update()
	{
		//-- タッチ入力状態を取得
		GetTouchState();

		//-- タッチされているか かつ ウェイトしているか
		if( mIsTouch && ANIMATION_WAIT_INTERVAL < mAnimationWaitCount)
		{
			// Each qualifying tap advances mState by one and restarts the frame wait, even in the
			// two animation states, where nothing else is called. AnimationPrizeDisplay also sets
			// its own state, so the animation chain does not depend on a tap.
			switch(mState)
			{
				case MenuDailyState.Open:
					AnimationBulletHoleOpen();
					break;
				case MenuDailyState.Animation_OpenBulletHole:
					// アニメーション終わるまで 処理進めず
					break;
				case MenuDailyState.Animation_PrizeDisplay:
					// CutIn終わるまでは処理進めず
					break;
				case MenuDailyState.End:
					Terminate();
					break;

			}

			mState++;
			mAnimationWaitCount = 0;
		}
		mAnimationWaitCount++;
	}

	private void AnimationBulletHoleOpen()
	{
		//-- 表示を変える
		string targetItemName = string.Format("BonusListItem_{0:00}", mDailyBonusCount);
		// Targets the current day's case; with a count of 3 this is "BonusListItem_03".
		Transform targetItem = ListItemRoot.FindChild(targetItemName);
		Transform bulletHole = targetItem.FindChild("CaseImage").FindChild("GunHole");

		// アルファ見えるよう
		UIButton[] list = targetItem.GetComponentsInChildren<UIButton>();
		foreach( var b in list)
		{
			// Full white makes the case look unlocked instead of the grey UNOPEN_COLOR.
			b.SetColor(Color.white);
		}

		//-- 弾丸穴を大きくする
		iTween.ScaleAdd(bulletHole.gameObject, iTween.Hash(
			"x", 1f,
			"y", 1f,
			"z", 1f,
			"time", 0.1f,
			"easetype", iTween.EaseType.easeInCubic,
			"oncomplete", "AnimationPrizeDisplay",
			"oncompletetarget", gameObject )
		);
		
		// The bonus is paid as soon as the tween starts, without waiting for the animations.
		DailyBonuses.PayBonus();	//金を払う
	}

	private void AnimationPrizeDisplay()
	{
		// This is also reached through the tween callback, so it forces the state in case no tap
		// moved it there.
		if( mState != MenuDailyState.Animation_PrizeDisplay)
		{
			mState = MenuDailyState.Animation_PrizeDisplay;
		}

		string targetItemName = string.Format("BonusListItem_{0:00}", mDailyBonusCount);
		Transform targetItem = ListItemRoot.FindChild(targetItemName);
		// Swaps the closed case for the open one by scaling.
		targetItem.FindChild("CaseImage").FindChild("CaseClose").localScale = Vector3.zero;
		targetItem.FindChild("CaseImage").FindChild("CaseOpen").localScale = Vector3.one;

		//PrizePicを回転させる
		iTween.RotateAdd(DisplayPrizePic.gameObject, 
		                 iTween.Hash(
						 "y", -90f,
						 "time", 0.6f,
						 "delay", 0.3f, 
						 "easetype", iTween.EaseType.easeOutBounce, 
						 "oncomplete", "CutInDisplay", 
						 "oncompletetarget", gameObject)
		);
	}

	/// <summary>
	/// Creates a cut-in centred under CutInLocator and shows the text for the current streak day;
	/// for example, ContinuanceCount 2 uses key "DailyBonusText_02".
	/// </summary>
	private void CutInDisplay()
	{
		//-- カットインの生成
		Transform cutinMessage =  (Transform)Instantiate( CutInSerifResource );

		//-- 生成したカットインの親を、CutInLocator に
		cutinMessage.parent = CutInLocator;

		//-- 生成したカットインをロケータの中央に
		cutinMessage.localPosition = Vector3.zero;

		//-- テキスト反映
		MenuPart_CutinMessage cutin = cutinMessage.gameObject.GetComponent<MenuPart_CutinMessage>();
		int dailyBonusIndex = DailyBonuses.GetCurrentBonusItem().ContinuanceCount; // 1から5

		string key = string.Format("DailyBonusText_{0:00}", dailyBonusIndex);
		string drawString = GameStrings.GetString(key);
		cutin.SetText(drawString);

		//-- Animationさせる
		cutin.Action(MenuPart_CutinMessage.ANIMATION_ENTER);
	}

	/**
	 * 開かれたボーナスの進捗度を表示
	**/
	private void SetDailyBonusState()
	{
		// Days before the current one are shown as opened. With a count of 3, items 01 and 02 are
		// open and items 03 to 05 stay closed and grey.
		for( int i = 1; i < mDailyBonusCount ; ++i)	// ボーナスをもらっている項目はオープン
		{
			string targetItemName = string.Format("BonusListItem_{0:00}", i);
			Transform caseImage = ListItemRoot.FindChild(targetItemName).FindChild("CaseImage");
			caseImage.FindChild("CaseClose").localScale = Vector3.zero;
			caseImage.FindChild("CaseOpen").localScale = Vector3.one;
			caseImage.FindChild("GunHole").localScale = Vector3.one;

			// アルファ見えるよう
			UIButton[] list = caseImage.GetComponentsInChildren<UIButton>();
			foreach( var b in list)
			{
				b.SetColor(Color.white);
			}
		}
		for( int i = mDailyBonusCount ; i <= BONUS_DAY ; ++i ) // ボーナスを貰っていない項目はクローズ
		{
			string targetItemName = string.Format("BonusListItem_{0:00}", i);
			Transform caseImage = ListItemRoot.FindChild(targetItemName).FindChild("CaseImage");
			caseImage.FindChild("CaseClose").localScale = Vector3.one;
			caseImage.FindChild("CaseOpen").localScale = Vector3.zero;
			caseImage.FindChild("GunHole").localScale = Vector3.zero;

			// アルファ見えるよう
			UIButton[] list = caseImage.GetComponentsInChildren<UIButton>();
			foreach( var b in list)
			{
				b.SetColor(UNOPEN_COLOR); // 灰色に
			}
		}

		// A count past BONUS_DAY leaves no case to open, so the first tap ends the menu.
		if( BONUS_DAY < mDailyBonusCount)
		{
			mState = MenuDailyState.End;
		}
		DailyBonusItem item = DailyBonuses.GetCurrentBonusItem();
		TextManager.SetString("PrizeDisplayText", item.Count.ToString() );
	}

	/**
	 * 入力状態を取得する
	 * タッチ操作限定(指したそのとき)
	 * ループ中に判定必要のためポーリング
	**/
	private void GetTouchState()
	{
		// The tap flag lasts for a single frame.
		mIsTouch = false;

		EL_InputManager.Touch touch = new EL_InputManager.Touch();
		//-- タッチフェイズを取得する
		if( EL_InputManager.GetTouch(out touch))
		{
			// タッチ開始 かつ タッチ終了 の際に 成立
			if( mIsTouchBegan && touch.phase == TouchPhase.Ended)
			{
				mIsTouch = true;
				mIsTouchBegan = false;
			}

			//タッチ開始判定タイミング
			if( touch.phase == TouchPhase.Began)
			{
				mIsTouchBegan = true; // 開始タッチ成立
			}
		}
	}
}
