//==============================================================================
//	クエストコントローラ
//	クエストを遊ぶときのキャラクタ制御クラス。
//	クエストマネージャクラスが使う。
//==============================================================================
using System;

using UnityEngine;

/// <summary>
/// クエストコントローラ
/// </summary>
public class QuestControler
{
    //======================================================================
    // Constant
    //====================================================================== 

    private const float RANDOM_DIFFICULTY_MIN = 0.95f;
    /// <summary>
    /// A float drawn from 0.95 to 1.05 multiplies the day difficulty. Example: Hp 1000 with day
    /// difficulty 1.2 and a draw of 0.95 gives 1140.
    /// </summary>
    private const float RANDOM_DIFFICULTY_MAX = 1.05f;

    /// <summary>
    /// Percent bonus on attack, added up by SetPowerUpState. A value of 20 makes GetAttack return
    /// 120% of mAttack.
    /// </summary>
    private int mAttackPowerUpCount;
    /// <summary>
    /// Counter state set by SetCounterState. While mIsCounter is true, Damage deals
    /// mCounterPercentage of each hit back to the player.
    /// </summary>
    private bool mIsCounter;
    private int mCounterTurnCount;
    private int mCounterPercentage;
    //======================================================================
    // Fields
    //====================================================================== 
    private PuzzleSystem mPuzzleSystem;

    /// <summary>
    /// ディスプレイ上での表示場所指定
    /// </summary>
    private int mDisplayPointID;

    /// <summary>
    /// クエストID
    /// </summary>
    private int mQuestID;

    /// <summary>
    /// クエストステータス状態
    /// </summary>
    private QuestState mState;

    //
    // バトル情報
    //

    /// <summary>
    /// 最大体力
    /// </summary>
    private int mMaxHp;

    /// <summary>
    /// 現在の体力
    /// </summary>
    private int mCurrentHp;            
                                
    /// <summary>
    /// 攻撃力
    /// </summary>
    private int mAttack;

    /// <summary>
    /// 獲得経験値
    /// </summary>
    private int mExp;

    /// <summary>
    /// 攻撃までのインターバル
    /// </summary>
    private int mAttackInterval;

    /// <summary>
    /// 次回の攻撃までのインターバル
    /// </summary>
    private int mAttackCount;    

    /// <summary>
    /// スキル使用までのインターバル
    /// </summary>
    private int mSkillInterval;

    /// <summary>
    /// 次回のスキル使用までのインターバル
    /// </summary>
    private int mSkillCount;      
                                   
    /// <summary>
    ///getCoinの現在加算数
    /// </summary>   
    private int mPrizeMoneyCurrent;

    /// <summary>
    ///getCoinの最大加算数
    /// </summary>
    private int mPrizeMoneyBase;

    /// <summary>
    /// 報酬金の加算上限
    /// </summary>
    private int mPrizeMoneyLimit;

    /// <summary>
    /// ドラフトの最大加算数
    /// </summary>
    private int mDraftMax;

    /// <summary>
    /// ドラフトノルマ量
    /// </summary>
    private int mDraftNorma;

    /// <summary>
    /// ドラフトの現在加算数
    /// </summary>
    private int mCurrentDraft;

    //
    // クエスト別難易度情報
    // ゲーム内１周目でのクエストの難易度
    //

    /// <summary>
    /// 何周目か
    /// </summary>
    private int mDayCount;

    /// <summary>
    /// 難易度倍率
    /// </summary>
    private float mDayDifficulty;

    /// <summary>
    /// クエスト内のランダムな値の難易度。
    /// 体力、攻撃力、報酬金そのすべてに影響を与える。
    /// </summary>
    private float mRandomDifficulty;

    /// <summary>
    /// 総合的な難易度。
    /// </summary>
    private float mTotalDifficulty;

    /// <summary>
    /// 状態のバックアップ
    /// </summary>
    private QuestControler mThisStateBackup;

    //======================================================================
    // Methods
    //======================================================================
    /// <summary>
    /// クエストの処理、いわばコンボ終了時に実行される。
    /// </summary>
    public void ExecuteAction()
    {
        //攻撃。
        if (--mAttackCount == 0)
        {
            // The countdown is decremented before the test, so with an interval of 3 the enemy
            // attacks on every third call and the count then returns to 3.
            mPuzzleSystem.EnemysAttack(GetAttack());
            mAttackCount = mAttackInterval;
        }

        //スキル
        if (--mSkillCount == 0)
        {
			// The skill level comes from the current day's table, chosen by skill type. Unknown
			// skill types keep level 1.
			var dayDifficulty = DayDifficultyTable.GetCurrentDayDifficulty();
			int level = 1;			

			switch (Quests.GetQuest(mQuestID).SkillType)
			{
				case "Enemy_Counter" :
					level = dayDifficulty.CounterLv;
					break;
				case "Enemy_PanelChange" :
					level = dayDifficulty.PanelChangeLv;
					break;
				case "Enemy_PanelDisable" :
					level = dayDifficulty.PanelDisableLv;
					break;
				case "Enemy_PanelLock" :
					level = dayDifficulty.PanelLockLv;
					break;
				case "Enemy_PanelPetrify" :
					level = dayDifficulty.PanelPetrifyLv;
					break;
				case "Enemy_PowerUp" :
					level = dayDifficulty.PowerUpLv;
					break;
				case "Enemy_TimeBomb" :
					level = dayDifficulty.TimebombLv;
					break;
			}
			
            // The skill type string and the chosen level are passed on to PuzzleSystem.
            mPuzzleSystem.SkillActuate(
				Quests.GetQuest(mQuestID).SkillType,
				level
            );

            mSkillCount = mSkillInterval;
        }
		
		// This test runs before the decrement. With EffectTurn 2, the counter stays active for two
		// more calls and ends on the third. With no counter active, the counter display is hidden
		// again on every call.
		if( mCounterTurnCount == 0 )
		{
			mIsCounter = false;
			mPuzzleSystem.UnDisplaySkillCounter();
		}
		
		//カウンターは継続回数で管理する。
		if( 0 < mCounterTurnCount)
		{
			mCounterTurnCount--;
		}
    }

    /// <summary>
    /// 体力が減る。
    /// 与えたダメージ量を返します。
    /// </summary>
    /// <param name="iDamage"></param>
    public int Damage(int iDamage)
    {
        // Once Hp is 0, later hits return 0, and no counter attack is made.
        if (mCurrentHp == 0)
        {
            return 0;
        }

        //ダメージ処理、
        //Hpが最大を超えることはないし、
        //死亡しているならば、ダメージ食らいません。
        mCurrentHp = Mathf.Max(0, mCurrentHp - iDamage);
        
        if (mIsCounter == true)
        {
            // The counter damage is truncated. Example: 250 damage at 30% sends 75 back to the
            // player.
            int aCounterAttackPoint = (int)((float)iDamage * mCounterPercentage / 100.0f); 
            mPuzzleSystem.EnemysAttack(aCounterAttackPoint);
        }            
        
        // The requested amount is returned, even when it exceeded the remaining Hp.
        return iDamage;
    }

    /// <summary>
    /// ランダム難易度込みのクエストを設定する
    /// </summary>
    /// <param name="iQuestID"></param>
    /// <param name="iDayCount"></param>
    public void Setup(int iQuestID, int iDayCount)
    {
        // Draws the random difficulty and passes it to the full Setup overload.
        Setup(iQuestID, iDayCount, GenerateRandomDifficulty());
    }

    /// <summary>
    /// クエストを設定する。
    /// </summary>
    /// <param name="iQuestID"></param>
    /// <param name="iDayCount"></param>
    public void Setup(int iQuestID, int iDayCount, float iRandomDifficulty)
    {
        mQuestID = iQuestID;
        mDayCount = iDayCount;
        mDayDifficulty = DayDifficultyTable.GetDifficultyByDay(iDayCount);
        mRandomDifficulty = iRandomDifficulty;
        // Example: day difficulty 1.1 times random 1.05 gives about 1.155, which scales Hp, attack
        // and exp.
        mTotalDifficulty = mDayDifficulty * mRandomDifficulty;

        // EL_IDMapでクエストリストを作ってそこから参照する
        Quest aQuest = Quests.GetQuest(iQuestID);

        // If the quest is missing, the stats and mPuzzleSystem keep their previous values.
        if (aQuest == null)
        {
            Debug.LogError("Error quest is null.");
            return;
        }

        // Each stat is truncated toward zero after scaling, and current Hp starts full.
        mCurrentHp = mMaxHp = (int)(aQuest.Hp * mTotalDifficulty);
	    mAttack =  (int)(aQuest.Attack * mTotalDifficulty);
	    mAttackPowerUpCount = 0;
 	    mExp =  (int)(aQuest.Exp  * mTotalDifficulty); 
	    // Both countdowns start at their full interval.
	    mAttackInterval = mAttackCount =  aQuest.AttackInterval;
        mSkillInterval = mSkillCount = aQuest.SkillInterval;
                        
        if (TutorialManager.IsTutorial())
        {
            //チュートリアルは敵に攻撃の猶予を与える。
            mAttackCount = 2;
        }
        
        //現在、前が共通パラメータ。
	    //点数は、消すコインパネルの数に比例して増える
	    //mPrizeMoneyLimitはアクセサリによる強化

	    var difficulty = DayDifficultyTable.GetDayDifficulty(iDayCount);
	    
	    mPrizeMoneyBase = aQuest.PrizeMoneyBase;
	    // The coin limit, draft maximum and draft quota come from the day table. Only the base
	    // prize comes from the quest.
	    mPrizeMoneyLimit = difficulty.CoinMax;
	    mPrizeMoneyCurrent = 0;

	    mDraftMax =  difficulty.DraftMax;
	    mDraftNorma =  difficulty.DraftNorma;

        mPuzzleSystem = EL_Singleton<PuzzleSystem>.GetInstance();
    }
    #region Setter

    public void SetLastHp(int iLastHp)
    {
        // Example: with mMaxHp 500, 600 becomes 500 and -5 becomes 0.
        mCurrentHp = Mathf.Clamp(iLastHp, 0, mMaxHp);
    }

    #endregion

    public void SetBattle(PuzzleSystem iPuzzleSystem)
    {
        mPuzzleSystem = iPuzzleSystem;
    }

    public void SetBattleEnd()
    {
        // Clears the coin and draft progress so the next battle starts from zero.
        mPrizeMoneyCurrent = 0;
        mCurrentDraft = 0;
    }

    #region Generate

    /// <summary>
    /// クエストの難易度をランダムに設定する
    /// </summary>
    /// <returns></returns>
    private float GenerateRandomDifficulty()
    {
        return UnityEngine.Random.Range(
            RANDOM_DIFFICULTY_MIN,
            RANDOM_DIFFICULTY_MAX
        );
    }

    #endregion

    /// <summary>
    /// 報酬資金を指定したパーセンテージから計算してセットする。
    /// </summary>
    /// <param name="iPersent"></param>
    public void SetPrizeMoneyFromRate(int iPersent)
    {
        // Example: limit 200 at 50% gives 100. The AddPrizeMoneyCount(0) call then applies the
        // cap, so 150% becomes 200 instead of 300.
        mPrizeMoneyCurrent = (int)(mPrizeMoneyLimit * (iPersent / 100.0f));
        AddPrizeMoneyCount(0);
    }

    public void AddPrizeMoneyCount(int iPrizeMoneyCount)
    {
        // Progress never exceeds mPrizeMoneyLimit; negative amounts are not floored.
        mPrizeMoneyCurrent = Mathf.Min(mPrizeMoneyCurrent + iPrizeMoneyCount, mPrizeMoneyLimit);
    }

    public int GetPrizeMoneyCount()
    {
        return mPrizeMoneyCurrent;
    }
    
    public int GetDraftCount()
    {
        return mCurrentDraft;
    }

    public void AddDraftCount(int iDraftCount)
    {
        // The cap is DraftMax times DraftNorma, for example 3*10=30.
        mCurrentDraft = Mathf.Min(mCurrentDraft + iDraftCount, mDraftMax * mDraftNorma);
    }

    /// <summary>
    /// ドラフト排出割合からドラフト現在量をセットする。
    /// </summary>
    /// <param name="iPersent"></param>
    public void SetDraftCountFromRate(int iPersent)
    {
        mCurrentDraft = (int)(mDraftMax * mDraftNorma * (iPersent / 100.0f));
        AddDraftCount(0);
    }

    public int GetClearDraftCount()
    {
        // Integer division counts completed quotas: 25 with a quota of 10 gives 2. A quota of 0
        // throws DivideByZeroException.
        return mCurrentDraft / mDraftNorma;
    }

    #region Getter

    public int GetQuestID()
    {
        return mQuestID;
    }

    public int GetMaxHp()
    {
        return mMaxHp;
    }

    public int GetHp()
    {
        return mCurrentHp;
    }

    public int GetExp()
    {
        return mExp;
    }

    public int GetAttackInterval()
    {
        return mAttackInterval;
    }

    public int GetAttackCount()
    {
        return mAttackCount;
    }

    public int GetSkillInterval()
    {
        return mSkillInterval;
    }

    public int GetSkillCount()
    {
        return mSkillCount;
    }

    public int GetGeneratedDay()
    {
        return mDayCount;
    }

    public int GetDisplayPoint()
    {
        return mDisplayPointID;
    }

    public int GetQuestState()
    {
        return (int)mState;
    }

    public float GetRandomDifficulty()
    {
        return mRandomDifficulty;
    }

    public bool IsDead()
    {
        return mCurrentHp == 0;
    }

    public int GetDraftNorma()
    {
        return mDraftNorma;
    }

    public int GetDraftMax()
    {
        return mDraftMax;
    }

    public int GetPrizeMoneyRateLimit()
    {
        return mPrizeMoneyLimit;
    }

    /// <summary>
    /// クエストの初期報酬金を返す。
    /// </summary>
    /// <returns></returns>
    public int GetQuestPrizeMoney()
    {
        return mPrizeMoneyBase;
    }

    /// <summary>
    /// 現在の日数によるMAX報酬を返す。
    /// </summary>
    /// <returns></returns>
    public int GetCurrentQuestClearPrizeMoney()
    {
        // The day's Cost is scaled by 100.
        return DayDifficultyTable.GetCurrentDayDifficulty().Cost * 100;
    }    

    /// <summary>
    /// クエスト結果画面に表示する残金を計算する
    /// </summary>
    /// <returns></returns>
    public int GetResultPrizeMoney()
    {
        // Example: base 500 with current 40 gives 200, and the day's clear money is added to that.
        return (int)(mPrizeMoneyBase * (mPrizeMoneyCurrent / 100.0f))
					+ GetCurrentQuestClearPrizeMoney() ;
    }

    public int GetPrizeMoneyBase()
    {
        return mPrizeMoneyBase;
    }

    /// <summary>
    /// ステータス表示のためパズルのコイン取得数から得られるコインをゲッタ
    /// </summary>
    /// <returns></returns>
    public int GetPrizeMoneyPanels()
    {
        return (int)((float)mPrizeMoneyBase * (float)mPrizeMoneyCurrent / 100.0f);
    }

    /// <summary>
    /// ステータス表示のためクエスト一覧表示上限値をゲッタ
    /// </summary>
    public int GetPrizeMoneyMax()
    {
        // Example: base 500 with a limit of 200 gives 1000.
        return (int)((mPrizeMoneyBase / 100.0f) * (float)mPrizeMoneyLimit);
    }

    /// <summary>
    /// ステータス表示のためそのクエストにおける現在の難易度をゲッタ
    /// </summary>
    /// <returns></returns>
    public int GetPrizeMoneyDifficulty()
    {
        return (int)(mRandomDifficulty * mPrizeMoneyBase);
    }

    /// <summary>
    /// 倍加著上限値に至るまでチェーンを進めた時の獲得額を取得する
    /// </summary>
    /// <returns></returns>
    public int GetTotalPrizeMoney()
    {
        // Example: base 500 with current 40 gives 500*1.4=700.
        return (int)((float)mPrizeMoneyBase * (((float)mPrizeMoneyCurrent + 100) / 100.0f));
    }

    /// <summary>
    /// ステータス表示のため攻撃力をゲッタ
    /// </summary>
    /// <returns></returns>
    public int GetAttack()
    {
        if (mAttackPowerUpCount == 0)
        {
            return mAttack;
        }
        else
        {
            // Example: attack 50 with a 20% bonus gives 50*120/100=60.
            return (int)(mAttack * (100.0f + mAttackPowerUpCount) / 100.0f);
        }
    }

    /// <summary>
    /// ステータス表示のためコイン取得数から得られる獲得資金をゲッタ
    /// </summary>
    /// <returns></returns>
    public int GetPrizeMoney()
    {
        // Like GetPrizeMoneyPanels, but also scaled by the day difficulty.
        return (int)(mPrizeMoneyBase * (mPrizeMoneyCurrent / 100.0f) * mDayDifficulty);
    }

    /// <summary>
    /// ステータス表示のためクエストツリーにクエストタイトルをゲッタ
    /// </summary>
    /// <returns></returns>
    public string GetQuestTitle()
    {
        return Quests.GetQuest(mQuestID).Name;
    }

    #endregion

    #region Setter
    public void SetQuestState(QuestState aState)
    {
        mState = aState;
    }

    public void SetDisplayPoint(int iPoint)
    {
        mDisplayPointID = iPoint;
    }
    #endregion
    
    public void SetPowerUpState(SkillEffect aEffect)
    {        
        // Bonuses add up; each call raises the percentage further.
        mAttackPowerUpCount += aEffect.EffectValue;
    }

    public int GetPowerUpState()
    {
        return mAttackPowerUpCount;
    }

	public void SetCounterState(SkillEffect aEffect)
	{        
		mIsCounter = true;
		mCounterPercentage = aEffect.EffectValue;
		mCounterTurnCount = aEffect.EffectTurn;
	}

    /// <summary>
    /// 戦闘開始前の情報を保存したデータを作る
    /// </summary>
    /// <returns></returns>
    public QuestControler Clone()
    {
        // MemberwiseClone makes a shallow copy, so reference fields such as mPuzzleSystem are
        // shared with the clone.
        return (QuestControler)this.MemberwiseClone();
    }
    
    public void __DebugDumpQuestData()
    {
        String aResultString = String.Empty;

        // Builds one multi-line string and writes it to the log with a single call.
        aResultString += "/ * DebugDumpQuestData ========================= \n";
        aResultString += String.Format("    Hp         : {0:0000} / {1:0000}\n", mCurrentHp, mMaxHp);
        aResultString += String.Format("    Attack     : {0:0000}\n\n", mAttack);
        
        aResultString += String.Format("    NextAttack / Interval : {0} / {1}\n", mAttackCount, mAttackInterval);
        aResultString += String.Format("    NextSkill  / Interval : {0} / {1}\n\n", mSkillCount, mSkillInterval);

        aResultString += String.Format("    Experience : {0}", mExp);

        aResultString += String.Format("    Current  Coin  / Max   : {0} / {1} \n", mPrizeMoneyCurrent, mPrizeMoneyLimit );
        aResultString += String.Format("    Current  Draft / Norma : {0} / ({1}\n", mCurrentDraft, mDraftNorma);

        aResultString += "/ * ============================================ \n";

        Debug.Log(aResultString);
    }

    /// <summary>
    /// デバッグ用アップデート関数
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            __DebugDumpQuestData();
        }
    }
}            
