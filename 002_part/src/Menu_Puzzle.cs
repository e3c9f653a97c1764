/*
 * Drives the puzzle battle's on-screen display. Setup builds the enemy background, enemy image and
 * enemy skill icon, and up to two equipped skill buttons. It also fills the HP, SP and bonus
 * gauges and labels. During play, outside code pushes state through SetPlayerStatus,
 * SetEnemyStatus, UpdateCoin and UpdateDraft, which compare against cached values so gauges,
 * count-ups and effects fire on change. CutInSerif shows a message cut-in, and Update then
 * dismisses it on a tap released at least 0.6 seconds later. 1.5 seconds after dismissal the
 * static flag read by IsCutInDone turns true. SetupCoinMax and SetupDraftMax must precede the
 * matching update calls, since the gauge ratios divide by the values they store.
 */
using UnityEngine;
using System;

public class Menu_Puzzle : GARRILIX_Menu
{
	// ==================
	// public
	// ==================
	// Gauge
	public GARRILIX_Gauge	PlayerHP;
	public GARRILIX_Gauge	PlayerSP;
	
	public GARRILIX_Gauge	EnemyHP;

	public GARRILIX_Gauge	BonusCoin;		// BONUSゲージ
	public GARRILIX_Gauge	BonusDraft;		// BONUSゲージ
	
	// NumberText
	public CountupNumberSpriteText	PlayerHeal;
	public CountupNumberSpriteText	PlayerDamage;
	public CountupNumberSpriteText	EnamyDamage;
	public CountupNumberSpriteText	SPChange;
	public CountupNumberSpriteText	CoinPercent;		// BONUS%
	
	// テキスト代入用
	public SpriteTextManager 		TextManager;
	
	// SkillButton周り
	public Transform[]	SkillButtonLocators;
	public Transform[]	SkillButtonResources;
	
	// Enemy周り
	public Transform	EnemyBGLocator;
	public Transform[]	EnemyLocators;
	public Transform	EnemySkillLocator;
	public Transform[]	EnemySkillResources;
	public Animation	EnemyAttackAnimation;
    public Transform  EnemyWillAttack;
    public Transform  EnemyWillSkill;
    public Transform  EnemyDamageHit;
	public Transform  BonusCoinMax;
	public Transform  BonusDraftMax;
	public Transform  UserDamageEffectResource;
	
	public Transform				CutInLocator;
	public Transform				CutInResource;

	// ==================
	// private
	// ==================
	// *Objに見えないけど！しゃあないべさ！
	enum EnemyImagePosition
	{
		CENTER = 0,
		RIGHT,
		LEFT,
	}
	
	/// <summary>
	/// Update ignores taps while this is true. CutInSerif(true) clears it so a tap can dismiss the
	/// message, and Setup and CutInSerif(false) set it again.
	/// </summary>
	bool		mIsDisplayedSerif = false;	// セリフが表示されているか
	/// <summary>
	/// Time the current cut-in appeared; Update measures the tap delay against it.
	/// </summary>
	DateTime 	mSerifDisplayDateTime;		// セリフの制限時間
	const float SERIF_DISPLAY_WAIT = 0.6f;	// セリフの制限時間
	/// <summary>
	/// Last coin value shown. The next count-up starts from it, and an unchanged value skips the
	/// refresh.
	/// </summary>
	int mPastCoin = 0;						// BONUS勝手に変わらないように
	/// <summary>
	/// Set once the coin or draft bonus reaches its maximum. Afterwards the matching update call
	/// returns at once, so each max marker is spawned only once.
	/// </summary>
	bool mIsCoinMax = false;
	bool mIsDraftMax = false;
	/// <summary>
	/// Current cut-in instance, kept so CutInSerif(false) can play its exit animation and destroy
	/// it.
	/// </summary>
	Transform		mCutInSerif;			// カットイン
	
	/// <summary>
	/// Cached values from the last refresh. SetPlayerStatus and SetEnemyStatus compare against them
	/// to detect change, and the maxima are the gauge denominators.
	/// </summary>
	int mPlayerMaxHp;
	int mPlayerCurrentHp;
	int mPlayerMaxSp;
	int mPlayerCurrentSp;
	
	int mEnemyMaxHp;
	int mEnemyCurrentHp;
	
	int mCoinCount;
	int mCoinMax;
	int mDraftCount;
	int mDraftInterval;
	int mDraftMax;
	
	int mEquipLeftSkillCost;
	int mEquipRightSkillCost;

	readonly Vector3 ENEMY_IMAGE_SCALE = new Vector3(1f, 1f, 1f);
	/// <summary>
	/// Target codes for EnemyCounterAciton: 0 selects the attack counter and 1 the skill counter.
	/// </summary>
	public const int ACTION_COUNT = 0;
	public const int SKILL_COUNT = 1;
	
	// Skill 関係
	const string NO_SELECTED = "";		// 選択されていないとき
	const string SKILLBUTTON_RESOURCEPATH = "GUI/SkillButtons/SkillButton_{0}";
	
	// Enemy 関係
	const string ENEMYSKILLICON_RESOURCEPATH = "GUI/EnemySkillIcons/EnemySkillIcon_{0:00}";
	/// <summary>
	/// {0:00} pads ids to two digits, so id 3 loads EnemyBG_03 or EnemyImage_03.
	/// </summary>
	const string ENEMY_BG_RESOURCEPATH = "GUI/EnemyBGs/EnemyBG_{0:00}";
	const string ENEMY_RESOURCEPATH = "GUI/Enemies/EnemyImage_{0:00}";
	
	/// <summary>
	/// Static so it can be polled through IsCutInDone without a reference to this menu; Awake
	/// resets it for each new instance.
	/// </summary>
	static bool 	sIsCutInDone = false;
	
	/// <summary>
	/// Set when a skill button is pressed and read by GetTutorialSkillAffected.
	/// </summary>
	bool mTutorialSkillAffected = false;
	
	GARRILIX_Gauge  mPlayerHP = null;
	GARRILIX_Gauge  mPlayerSP = null;
	GARRILIX_Gauge  mEnemyHP = null;
	GARRILIX_Gauge  mBonusCoin = null;
	GARRILIX_Gauge  mBonusDraft = null;
	
	PuzzleSystem mPuzzleSystem = null;
	
	// ==================
	// 関数
	// ==================
	protected override void Awake()
	{
		// コンポーネントの取得
		base.Awake();
		// Copy the inspector gauges into private fields, which every other method uses.
		mPlayerHP = PlayerHP;
		mPlayerSP = PlayerSP;
		mEnemyHP = EnemyHP;
		mBonusCoin = BonusCoin;
		mBonusDraft = BonusDraft;
		
		mTutorialSkillAffected = false;
		// A static field keeps its value across instances, so it is cleared here for each new
		// puzzle.
		sIsCutInDone = false;
	}
	
	private void	Update()
	{
		if (mIsDisplayedSerif) { return; }
		
		EL_InputManager.Touch touch = default(EL_InputManager.Touch);
		bool touched = EL_InputManager.GetTouch(out touch);
		
		// タップ終了したら
		if (touched && touch.phase == TouchPhase.Ended)
		{
			// 現在時刻を計測
			TimeSpan diff = DateTime.Now - mSerifDisplayDateTime;
			// A tap counts only on release and only 0.6 seconds or more after the cut-in appeared;
			// a release 0.4 s after it is ignored.
			float diffSec = (float)diff.TotalSeconds;
	
			// 前回時刻から少し経過してたら
			if (SERIF_DISPLAY_WAIT <= diffSec)
			{
				SerifTrash();
			}
		}
	}

	void SerifTrash()
	{
		CutInSerif(false, string.Empty);
	}

	// 敵の背景（{アドレス}を割り当てて呼ぶ）
	private void SetEnemyBG(int iEnemyPosotionID)
	{
		// Load the background prefab by display point, instantiate it, and zero its local
		// transform so it sits exactly on EnemyBGLocator.
		string resoucePathEnemyBG = string.Format(ENEMY_BG_RESOURCEPATH, iEnemyPosotionID);
		Transform enemyBG = (Transform)Resources.Load(resoucePathEnemyBG, typeof(Transform));
		Transform enemyBGObj = (Transform)Instantiate(enemyBG);
		
		enemyBGObj.parent 		= EnemyBGLocator;
		enemyBGObj.localPosition= Vector3.zero;
		enemyBGObj.localScale 	= Vector3.one;
		enemyBGObj.localRotation= Quaternion.identity;
	}

	// 敵の画像（{アドレス}を割り当てて呼ぶ）
	private void SetEnemyImage(int iEnemyID, int aEnemyPosition)
	{
		// Same pattern as SetEnemyBG, but keyed by enemy id and parented to the locator slot given
		// by aEnemyPosition.
		string resoucePathEnemyImage = string.Format(ENEMY_RESOURCEPATH, iEnemyID);
		Transform enemyImage = (Transform)Resources.Load(resoucePathEnemyImage, typeof(Transform));
		Transform enemyImageObj = (Transform)Instantiate(enemyImage);

		enemyImageObj.parent 	   = EnemyLocators[aEnemyPosition];
		enemyImageObj.localPosition= Vector3.zero;
		enemyImageObj.localScale   = ENEMY_IMAGE_SCALE;
		enemyImageObj.localRotation= Quaternion.identity;
	}
	
	public void StartEnemyAttackAnimation()
	{
		EnemyAttackAnimation.Play();
	}
	
	public void Setup(QuestControler iQuest, Player iPlayer, PuzzleSystem iPuzzleSystem)
	{
		// The display point picks the background and the quest id picks the enemy image, which is
		// always placed in the CENTER slot.
		int	posetionID		= iQuest.GetDisplayPoint();	// 背景、フレームを表示するか
	    int questID	        = iQuest.GetQuestID(); 		// クエストのID

		// 背景オブジェクトを生成
		SetEnemyBG(posetionID);

		// 敵オブジェクトを生成
		SetEnemyImage(questID, (int)EnemyImagePosition.CENTER);
		
		mPuzzleSystem = iPuzzleSystem;
		
		// -------------HP------------
		mEnemyCurrentHp	= iQuest.GetHp();		// 敵：現在HP
		mEnemyMaxHp		= iQuest.GetMaxHp();	// 敵：最大HP
		
		// Gauges take a 0–1 ratio; 300 of 400 HP gives 0.75.
		mEnemyHP.SetValue((float)mEnemyCurrentHp/(float)mEnemyMaxHp);

		TextManager.	SetString("EnemyHPCurrent", mEnemyCurrentHp.ToString());
		TextManager.	SetString("EnemyHPMax", 	mEnemyMaxHp.ToString());
		
		// ------------Attack----------
		TextManager.	SetString("EnemyAttackCount", 
									iQuest.GetAttackInterval().ToString());					// 敵：攻撃カウント
		
		// ------------Skill----------
		TextManager.	SetString("EnemySkillCount", 
									iQuest.GetSkillInterval().ToString());					// スキルカウント
		
		// The player starts at full HP and zero SP, so the gauges are set to 1 and 0 directly.
		mPlayerCurrentHp = mPlayerMaxHp = iPlayer.GetMaxHp();						// PlayerのHP
		mPlayerMaxSp	 = iPlayer.GetMaxSp();
		mPlayerCurrentSp = 0;
		
		mPlayerHP.SetValue(1f);
		mPlayerSP.SetValue(0f);
		
		TextManager.SetString("PlayerHPMax", 		mPlayerMaxHp.ToString());
		TextManager.SetString("PlayerHPCurrent",	mPlayerMaxHp.ToString());
		
		TextManager.SetString("PlayerSPMax", 		mPlayerMaxSp.ToString());
		TextManager.SetString("PlayerSPCurrent",	"0");
		
		TextManager.SetString("BonusCoin", "x" + 0f.ToString("F2"));
		// The coin count-up is set to two decimals, the same format as the initial coin label.
		CoinPercent.SetupDelay(false);
		CoinPercent.SetupFormat("F2");
		TextManager.SetString("BonusDraft", "x" + 0);
		
		mBonusCoin.SetValue(0);
		mBonusDraft.SetValue(0);

		// ソウルライフで入っている敵のスキル
		string skillType =  Quests.GetQuest(iQuest.GetQuestID()).SkillType;
		int skillID = Skills.GetEnemySkillIDBySkillName(skillType);
		Transform icon = (Transform)Instantiate(EnemySkillResources[skillID]);
		icon.parent = EnemySkillLocator;
		icon.localPosition = Vector3.zero;
		icon.localScale    = Vector3.one;

		// このときのみ、SkillButtonを読み込んでる　SkillTable.xmlから
		if (iPlayer.GetSkillEquipment()[0] != Menu_Puzzle.NO_SELECTED)
		{
			// Slot 0 is the left button and slot 1 the right. Each prefab is loaded by skill name
			// and parented to its locator, and its SP cost, looked up at the player's level for
			// that skill, is shown.
			string skillName = iPlayer.GetSkillEquipment()[0];
			string resourceSkillButton = string.Format(SKILLBUTTON_RESOURCEPATH, skillName);
			Transform buttonResouce = (Transform)Resources.Load(resourceSkillButton, typeof(Transform));
			Transform buttonObj = (Transform)Instantiate(buttonResouce);
			
			buttonObj.parent 		= SkillButtonLocators[0];
			buttonObj.localPosition = Vector3.zero;
			buttonObj.localScale 	= Vector3.one;
			buttonObj.localRotation = Quaternion.identity;
			
			// SPの消費量取得用のレベルを取る
			int skillLv = iPlayer.GetSkillLvBySkillName(skillName);
			mEquipLeftSkillCost = Skills.GetSkillEffect(skillName, skillLv).CostSp;
			// SP消費量を表示
			TextManager.SetString("SkillCostLeft", mEquipLeftSkillCost.ToString());

			GARRILIX_Button skillButton = buttonObj.GetComponent<GARRILIX_Button>();
			skillButton.Setup();
		}
		else
		{
			// 空文字にしておく
			TextManager.SetString("SkillCostLeft", string.Empty);
		}
		
		if (iPlayer.GetSkillEquipment()[1] != Menu_Puzzle.NO_SELECTED)
		{
			string skillName = iPlayer.GetSkillEquipment()[1];
			string resourceSkillButton = string.Format(SKILLBUTTON_RESOURCEPATH, skillName);
			Transform buttonResouce = (Transform)Resources.Load(resourceSkillButton, typeof(Transform));
			Transform buttonObj = (Transform)Instantiate(buttonResouce);
			
			buttonObj.parent 		= SkillButtonLocators[1];
			buttonObj.localPosition = Vector3.zero;
			buttonObj.localScale 	= Vector3.one;
			buttonObj.localRotation = Quaternion.identity;

			int skillLv = iPlayer.GetSkillLvBySkillName(skillName);
			mEquipRightSkillCost = Skills.GetSkillEffect(skillName, skillLv).CostSp;
			TextManager.SetString("SkillCostRight", mEquipRightSkillCost.ToString());
			
			GARRILIX_Button skillButton = buttonObj.GetComponent<GARRILIX_Button>();
			skillButton.Setup();
		}
		else
		{
			// 空文字にしておく
			TextManager.SetString("SkillCostRight", string.Empty);
		}
		
		// Leaves taps ignored in Update until a cut-in is shown.
		mIsDisplayedSerif = true;
	}
	
	// override
	public override void OnButtonPressed(GARRILIX_ButtonAction iButton)
	{
		String name = iButton.name;
		
		// During the tutorial the name may be replaced by the tutorial filter before matching.
		if (TutorialManager.IsTutorial())
		{
			name = TutorialManager.FilteringButtonName(name);
		}
		
		if (name == "PauseButton")
		{
			GUIManager.BootChildMenu(this, "Menu_Pause");
		}
		else if (name.StartsWith("SkillButton_"))
		{
			// Instantiated buttons carry Unity's "(Clone)" suffix, so stripping the prefix and
			// suffix recovers the skill name; SkillButton_Fire(Clone) gives Fire.
			string skillName = name.Substring("SkillButton_".Length).Replace("(Clone)", string.Empty);

			Player Player = EL_Singleton<Player>.GetInstance();
			// The level comes from the Player singleton, not from the Player passed to Setup.
			int skillLv = Player.GetSkillLvBySkillName(skillName);

			// スキル発動
			mPuzzleSystem.SkillActuate(skillName, skillLv);
			mTutorialSkillAffected = true;
		}
	}
	
	public void EnemyCounterAciton(int iTarget, string iActionName)
	{
		// Values other than ACTION_COUNT and SKILL_COUNT do nothing.
		switch (iTarget)
		{
		case ACTION_COUNT:	// 攻撃カウント
			EnemyWillAttack.animation.Play(iActionName);
			break;
		case SKILL_COUNT:	// スキルカウント
			EnemyWillSkill.animation.Play(iActionName);
			break;
		}
	}
	
	public void SetPlayerStatus(Player iPlayer)
	{
		// Refresh only when HP differs from the cached value. The damage and heal amounts shown
		// then come from the puzzle system, not from this difference.
		if (iPlayer.GetCurrentHp() != mPlayerCurrentHp)
		{
			mPlayerCurrentHp = iPlayer.GetCurrentHp();
			
			TextManager.SetString("PlayerHPCurrent", mPlayerCurrentHp.ToString());
			mPlayerHP.SetValue((float)mPlayerCurrentHp/(float)mPlayerMaxHp);
			
			// HPが変化している
			int playerDamage = mPuzzleSystem.GetPlayerDamage();
			int playerHeal = mPuzzleSystem.GetPlayerHeal();
			if (playerDamage != 0)
			{
				// ダメージボード演出
				PlayerDamage.FromToValue(0, mPuzzleSystem.GetPlayerDamage());
				
				// ダメージ演出
				Transform userDamageEffect = (Transform)Instantiate(UserDamageEffectResource);
				userDamageEffect.parent = this.transform;
				userDamageEffect.localPosition = new Vector3(0f, 0f,-260f);
				// The effect receives the remaining HP ratio after the hit.
				userDamageEffect.GetComponent<Effect_UserDamager>().SetStart((float)mPlayerCurrentHp/(float)mPlayerMaxHp);
			}
			if (playerHeal != 0)
			{
				PlayerHeal.FromToValue(0, mPuzzleSystem.GetPlayerHeal());
			}
		}

		if (iPlayer.GetCurrentSp() != mPlayerCurrentSp)
		{
			mPlayerCurrentSp = iPlayer.GetCurrentSp();
			
			TextManager.SetString("PlayerSPCurrent", mPlayerCurrentSp.ToString());
			mPlayerSP.SetValue((float)mPlayerCurrentSp/(float)mPlayerMaxSp);
			// The count-up starts from zero and goes to the change reported by the puzzle system.
			SPChange.FromToValue(0, mPuzzleSystem.GetPlayerSPChange());
		}
	}
	
	public void SetEnemyStatus(QuestControler iQuest)
	{
		if (iQuest.GetHp() != mEnemyCurrentHp)
		{
			int diff = mEnemyCurrentHp - iQuest.GetHp();
			// One hit mark per 20 damage, clamped to 1..8. 50 damage gives 2, 10 gives 0 raised to
			// 1, and 500 gives 25 capped to 8. A rise in HP makes diff negative and also yields 1.
			int generateNum = Mathf.Clamp(diff / 20, 1, 8);
			for (int i = 0; i < generateNum; i++)
			{
				Transform hitMark = (Transform)Instantiate(EnemyDamageHit);
				hitMark.parent = EnemyLocators[(int)EnemyImagePosition.CENTER];
				// Marks scatter over a 40-by-40 area centred 20 units above the centre locator's
				// origin.
				float offsetX = UnityEngine.Random.Range(-20f, 20f);
				float offsetY = UnityEngine.Random.Range(-20f, 20f) + 20f;
				hitMark.localPosition = new Vector3(offsetX, offsetY,-20f);
			}
			
			mEnemyCurrentHp = iQuest.GetHp();
			
			TextManager.SetString("EnemyHPCurrent", mEnemyCurrentHp.ToString());
			mEnemyHP.SetValue((float)mEnemyCurrentHp/(float)mEnemyMaxHp);
			EnamyDamage.FromToValue(0, mPuzzleSystem.GetEnemyDamage());
		}
		
		// The label text doubles as the last shown counter, so it is parsed back for comparison.
		// When a counter reaches 1, the warning animation under its transform plays.
		if (int.Parse(TextManager.GetString("EnemyAttackCount")) != iQuest.GetAttackCount())
		{
			if (iQuest.GetAttackCount() == 1)
			{
				EnemyWillAttack.GetComponentInChildren<Animation>().Play();
			}
			
			TextManager.SetString("EnemyAttackCount", iQuest.GetAttackCount().ToString());
		}
		if (int.Parse(TextManager.GetString("EnemySkillCount")) != iQuest.GetSkillCount())
		{
			if (iQuest.GetSkillCount() == 1)
			{
				EnemyWillSkill.GetComponentInChildren<Animation>().Play();
			}
			
			TextManager.SetString("EnemySkillCount", iQuest.GetSkillCount().ToString());
		}
	}
	
	public void SetupCoinMax(int iCoin)
	{
		mCoinMax = iCoin;
	}
	
	public void UpdateCoin(int iCoin)
	{
		if (mIsCoinMax) { return; }
		// Reaching the max spawns the marker but still falls through to update the gauge this
		// once; later calls stop at the check above.
		if (iCoin == mCoinMax)
		{
			mIsCoinMax = true;
			Transform bonusMark = (Transform)Instantiate(BonusCoinMax);
			bonusMark.parent = mBonusCoin.transform;
			bonusMark.localPosition = new Vector3(0, 0, -5);
			bonusMark.localScale = Vector3.one;
			bonusMark.localRotation = Quaternion.Euler(Vector3.zero);
		}
		if (mPastCoin == iCoin) { return; }
		
		// Count up from the previous value to the new one. The gauge ratio is coin over max, so 25
		// of 50 gives 0.5.
		CoinPercent.FromToValue(mPastCoin, iCoin);
		
		mPastCoin = iCoin;
		mBonusCoin.SetValue((float)iCoin/(float)mCoinMax);
	}
	
	public void SetupDraftMax(int iDraftInterval, int iDraftMax)
	{
		mDraftInterval = iDraftInterval;
		mDraftMax = iDraftMax;
	}
	
	public void UpdateDraft(int iDraft)
	{
		if (mIsDraftMax) { return; }
		if (iDraft == mDraftMax)
		{
			mIsDraftMax = true;
			Transform bonusMark = (Transform)Instantiate(BonusDraftMax);
			bonusMark.parent = mBonusDraft.transform;
			bonusMark.localPosition = new Vector3(0, 0, -5);
			bonusMark.localScale = Vector3.one;
			bonusMark.localRotation = Quaternion.Euler(Vector3.zero);
		}
		
		
		// The label shows completed intervals and the gauge shows progress inside the current one:
		// with interval 10, draft 23 shows x2 and 0.3.
		TextManager.SetString("BonusDraft", "x" + (iDraft/mDraftInterval).ToString());
		
		float setValue = 0.0f; 
		// At the max the gauge is forced full, because the remainder is zero whenever the max is a
		// multiple of the interval; max 30 with interval 10 would otherwise show 0.
		if (iDraft == mDraftMax)
		{
			setValue = 1.0f; 
		}
		else
		{
			setValue = (float)(iDraft % mDraftInterval) / (float)mDraftInterval;
		}
		
		mBonusDraft.SetValue(setValue);
	}
	
	public void CutInSerif(bool iEnable, String iSerif)
	{
		if (iEnable)
		{
			// セリフを読み込む
			mCutInSerif = (Transform)Instantiate(CutInResource);
			mCutInSerif.parent = CutInLocator;
			mCutInSerif.localPosition = Vector3.zero;
			mCutInSerif.localScale = Vector3.one;
			MenuPart_CutinMessage cutIn = mCutInSerif.GetComponent<MenuPart_CutinMessage>();
			cutIn.SetText(iSerif);
			cutIn.Action(MenuPart_CutinMessage.ANIMATION_ENTER);
			
			// Opening a cut-in lets Update accept taps and starts the 0.6 s wait.
			mIsDisplayedSerif = false;
			mSerifDisplayDateTime = DateTime.Now;
		}
		else
		{
			// Dismissal with no cut-in ever created does nothing.
			if (mCutInSerif == null) { return; }
			
			MenuPart_CutinMessage cutIn = mCutInSerif.GetComponent<MenuPart_CutinMessage>();
			cutIn.Action(MenuPart_CutinMessage.ANIMATION_EXIT);
			mIsDisplayedSerif = true;
			
			// Destruction and CutInDone share the same 1.5 s delay after the exit animation
			// starts.
			UnityEngine.Object.Destroy(cutIn.gameObject, 1.5f);
			
			Invoke("CutInDone", 1.5f);
		}
	}
	
	void CutInDone()
	{
		sIsCutInDone = true;
	}
	
	public static bool IsCutInDone()
	{
		return sIsCutInDone;
	}

	/// <summary>
	/// チュートリアルのスキル発動宣言
	/// (スキルが発動したら)
	/// </summary>
	public bool GetTutorialSkillAffected()
	{
		return mTutorialSkillAffected;
	}
}
