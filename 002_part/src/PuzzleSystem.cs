/*
 * Runs one puzzle battle between the player and a quest enemy, and the result sequence that
 * follows it. A caller hands in the quest through SetPuzzleQuest, and may pick an item through
 * SetUseItemID, before SetupPuzzle builds the menu and finds the board. During play, chain counts
 * from the board become damage, healing, SP, coin and draft gains through CalcurateChain, and
 * SkillActuate dispatches skills by name. Each turn's changes go into the mPastTurn fields, which
 * FlushStatus zeroes. When either side dies, the ExecuteResultMenu coroutine plays the result and
 * waits for a tap. It then hands out drafts, offers a friend present, or asks about a revenge
 * retry through dialog callbacks keyed by mState. Every path ends in TerminatePuzzle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Single shared instance through EL_Singleton. Static members such as SetPuzzleQuest and
/// RevengePuzzle reach it with GetInstance.
/// </summary>
public class PuzzleSystem : EL_Singleton<PuzzleSystem>
{
    private const int BONUS_BOOST_ADDPOINT = 20;

    private const string NO_MORE_MOVE_RESOURCE = "Effect/EFF_NoMoreMove";
    /// <summary>
    /// Local position of the no-more-move effect, which FlushNoMoreMove parents to the board.
    /// </summary>
    private readonly Vector3 NO_MORE_MOVE_POSITION = new Vector3(30.0f, 500.0f, -100.0f);

    private const string DISABLEMENT_RESOURCE = "Effect/EFF_SkillDisablement";
    /// <summary>
    /// Local position of the KeepOut marker under the object tagged EnemySkillCounter.
    /// </summary>
    private readonly Vector3 DISABLEMENT_POSITION = new Vector3(0.0f, 0.0f, -15.0f);
    /// <summary>
    /// Assigned to the result item's world position, not its local position, after the item is
    /// parented to the board.
    /// </summary>
    private readonly Vector3 RESULT_LOCATOR = new Vector3(0.0f, 150.0f, -310.0f);

    // ショップ呼称用 ステップ番号
    private const int STATE_WILLACTION = 2;
    private const int STATE_NOWACTION = 1;
    private const int STATE_NONE = 0;

    /// <summary>
    /// Dialog steps kept in mState. OnDialogFinish branches only on the revenge and shop dialog
    /// values, and STATE_NONE (0) means no dialog is pending.
    /// </summary>
    private const int STATE_OPEN_REVENGE_DIALOG = 1;
    private const int STATE_OPEN_SHOP_DIALOG = 2;
    private const int STATE_OPEN_SHOP = 3;
    private const int STATE_SENDDRAFT = 4;

    /// <summary>
    /// Filled with "Victory", "Lose" or "VictoryParticle" to build a Resources path, for example
    /// "Effect/EFF_Victory".
    /// </summary>
    private const string RESULT_RESOURCE_PATH = "Effect/EFF_{0}";
    /// <summary>
    /// Value of sUseItemID when no item was chosen for the battle.
    /// </summary>
    private const int ITEM_NO_USE = 0;

    /// <summary>
    /// On a loss the enemy keeps its HP plus this share of its max HP. For example, HP 200 with max
    /// 1000 gives 200 + 300 = 500.
    /// </summary>
    private const float ENEMY_RECOVERY_RATE = 0.3f;
    /// <summary>
    /// Upper bound of the random multiplier for the Attack skill's damage, and also the tween time
    /// in MoveAddResult.
    /// </summary>
    private const float DAMAGE_SCALE = 1.2f;
    private const int LOCK_PANEL_COUNT = 5;

    // 前ターンの相手からのダメージ
    private int mPastTurnPlayerDamage = 0;
    // 前ターンの自分の回復量
    private int mPastTurnPlayerHeal = 0;
    // 前ターンの自分のSP変化量
    private int mPastTurnPlayerSpChange = 0;
    //前ターンの相手へのダメージ
    private int mPastTurnEnemyDamage = 0;

    /// <summary>
    /// Kept so TerminateExecuteResultMenu, which can run later from a dialog or menu callback,
    /// still knows the outcome.
    /// </summary>
    private bool mIsWin = false;

    /// <summary>
    /// Victory confetti, parented to mResultItem, so it goes away with that object.
    /// </summary>
    private Transform mParticle;

    /// <summary>
    /// Set on the first entry to ExecuteResultMenu. It is cleared only in SetupPuzzle and
    /// RevengePuzzle.
    /// </summary>
    private bool mIsExecuteResult = false;//リザルトの多重表示を防ぐ

    /// <summary>
    /// Draft ID chosen by GetSendDrafts. Zero means nothing sendable was found.
    /// </summary>
    private int mSendDraftID = 0;
    /// <summary>
    /// Drafts won in this result. It stays null on a loss, in the tutorial, or when no draft was
    /// cleared. TerminateExecuteResultMenu shows these drafts when the field is set, and
    /// TerminatePuzzle clears it.
    /// </summary>
    private DraftInformation[] mDrafts;

    private int mState = STATE_NONE;

    private bool mIsSendActivity = false;

    /// <summary>
    /// Set by TerminatePuzzle on a level gain. IsLvUp reads it once and clears it.
    /// </summary>
    private bool mIsLvUp = false;

    /// <summary>
    /// Static so it can be set before the battle starts. SetupPuzzle applies it, and
    /// TerminatePuzzle uses up one of the item and resets it to ITEM_NO_USE.
    /// </summary>
    private static int sUseItemID = 0;

    private Menu_Puzzle mPuzzleMenu;
    private QuestControler mEnemy;
    private Player mPlayer;

    /// <summary>
    /// Found by object name in SetupPuzzle, while the user controller is looked up by the
    /// PuzzleBoard tag elsewhere.
    /// </summary>
    private BoardController mPuzzleBoard;

    private bool mIsPlayerTurn;

    /// <summary>
    /// Created in ExecuteResultMenu. RevengePuzzle destroys it, or MoveAddResult tweens it away.
    /// </summary>
    private Transform mResultItem;//戦闘b終了時にでるコンボ表示部分を格納

    /// <summary>
    /// Filled by LotteryDrafts with one draft ID per cleared draft.
    /// </summary>
    private int[] mGotDraftArray;//クリア本数確認用配列


    private int mPrizeDraftPoint;//デザインチェーン数
    private float mPirzeCoinRate;//コインチェーン倍率
    private float mPrizeRareRate;//デザイン倍率

    /// <summary>
    /// Must run before SetupPuzzle, which logs an error and does nothing while no enemy is set.
    /// </summary>
    public static void SetPuzzleQuest(QuestControler iQuest)
    {
        EL_Singleton<PuzzleSystem>.GetInstance().mEnemy = iQuest;
    }

    public void SetupPuzzle()
    {
        if (mEnemy == null)
        {
            Debug.LogError("Enemy is not set");
            return;
        }

        // In the tutorial the enemy's ExecuteAction runs twice before the menu is built.
        // SwitchTurn makes this same call once per turn.
        if (TutorialManager.IsTutorial())
        {
            mEnemy.ExecuteAction();
            mEnemy.ExecuteAction();

        }

        // Every battle starts with zero SP. TerminatePuzzle zeroes it again at the end.
        mPlayer.SetSp(0);

        mPuzzleMenu = GUIManager.GetMenu<Menu_Puzzle>("Menu_Puzzle");
        mPuzzleMenu.Setup(mEnemy, mPlayer, this);
        mPuzzleMenu.SetEnemyStatus(mEnemy);

        int lQuestID = mEnemy.GetQuestID();
        // The quest ID is padded to two digits, so quest 7 gives "QuestMessage_07" and quest 123
        // gives "QuestMessage_123".
        string lMessageKeyy = string.Format("QuestMessage_{0:00}", lQuestID);
        string lSerifu = GameStrings.GetString(lMessageKeyy);
        mPuzzleMenu.CutInSerif(true, lSerifu);

        int lDraftNorma = mEnemy.GetDraftNorma();
        // The draft bar's max is norma times GetDraftMax. For example, norma 3 and max 4 give 12.
        int lDraftMax = lDraftNorma * mEnemy.GetDraftMax();
        mPuzzleMenu.SetupCoinMax(mEnemy.GetPrizeMoneyRateLimit());
        mPuzzleMenu.SetupDraftMax(lDraftNorma, lDraftMax);

        // The scene needs an active object named PuzzleBoard with a BoardController. Without it,
        // the GetComponent call fails.
        GameObject lPuzzleBoard = GameObject.Find("PuzzleBoard");
        mPuzzleBoard = lPuzzleBoard.GetComponent<BoardController>();

        if (sUseItemID != ITEM_NO_USE)
        {
            mPuzzleBoard.SetUseItem(Items.GetItem(sUseItemID));
        }

        // The bonus boost item also scales the enemy's prize money and draft count by its
        // EffectValue, and the menu is refreshed to show the new totals.
        if (sUseItemID == Items.ITEM_BONUS_BOOST)//夜食チェック
        {
            Item lDropItem = Items.GetItem(Items.ITEM_BONUS_BOOST);
            mEnemy.SetPrizeMoneyFromRate(lDropItem.EffectValue);
            mEnemy.SetDraftCountFromRate(lDropItem.EffectValue);
            mPuzzleMenu.UpdateCoin(mEnemy.GetPrizeMoneyCount());
            mPuzzleMenu.UpdateDraft(mEnemy.GetDraftCount());
        }
        // Clears any dialog step and the result guard left from a previous battle, so a new death
        // can show the result again.
        mState = STATE_NONE;
        mIsExecuteResult = false; // リザルト実行フラグの初期化

        // Building flags are refreshed without the battle reward here. TerminatePuzzle passes true
        // after a win.
        Buildings.UpdateBuildableFlags(false);
    }

    /// <summary>
    /// Caches the Player singleton that every battle action below uses.
    /// </summary>
    protected override void Initialize()
    {
        mPlayer = EL_Singleton<Player>.GetInstance();
    }

    // プレイヤーの攻撃アクション
    public void PlayersAttack(int iAttackChain)
    {
        // 攻撃力に増幅分を加算
        if (iAttackChain != 0)
        {
            // The amplify bonus is added only to a real chain, so an empty chain stays 0 and
            // CalcurateChain returns 0. For example, chain 3 with amplify 2 counts as 5.
            iAttackChain += mPlayer.GetAmplifyPoint();
        }

        float lEffectValue = CalcurateChain(iAttackChain, PanelType.ATTACK);

        // Damage is the table scale times attack times a float random in [0.9, 1.5], truncated.
        // For example, 1.5 × 40 × 1.0 = 60.
        int lDamage = (int)(lEffectValue * mPlayer.GetAttack() * UnityEngine.Random.Range(0.9f, 1.5f));
        // Records the value Damage returns, not the raw lDamage.
        mPastTurnEnemyDamage = mEnemy.Damage(lDamage);

        //敵の死亡判定
        if (mEnemy.IsDead())
        {
            // A second death check during the same result is stopped by mIsExecuteResult inside
            // the coroutine.
            StartCoroutine(ExecuteResultMenu(true));
        }
        mPuzzleMenu.SetEnemyStatus(mEnemy);

        // Runs after the menu update, so the recorded turn values are zeroed once this action is
        // done.
        FlushStatus();
    }

    // プレイヤーの攻撃アクション（相手へ指定したダメージを即時に与える）
    public void PlayerAttackImmidiate(int iDamage)
    {
        // Skips the chain table and the random factor: the given damage goes straight to the
        // enemy.
        mPastTurnEnemyDamage = mEnemy.Damage(iDamage);

        //敵の死亡判定
        if (mEnemy.IsDead())
        {
            StartCoroutine(ExecuteResultMenu(true));
        }
        mPuzzleMenu.SetEnemyStatus(mEnemy);

        FlushStatus();
    }

    // プレイヤーの回復アクション
    public void PlayerHeal(int iHealChain)
    {
        // 攻撃力に増幅分を加算
        if (iHealChain != 0)
        {
            iHealChain += mPlayer.GetAmplifyPoint();
        }

        float lEffectValue = CalcurateChain(iHealChain, PanelType.HEAL);

        // Heal is scale × 0.1 × max HP × random [0.9, 1.5]. For example, scale 2, max HP 500 and
        // random 1.0 give 100.
        int lHeal = (int)(lEffectValue * 0.1f * mPlayer.GetMaxHp() * Random.Range(0.9f, 1.5f));
        mPastTurnPlayerHeal = lHeal;
        mPlayer.CureHp(lHeal);

        mPuzzleMenu.SetPlayerStatus(mPlayer);

        FlushStatus();
    }

    // プレイヤーのSP回復アクション
    public void PlayerHealSp(int iHealSpChain)
    {
        // 攻撃力に増幅分を加算
        if (iHealSpChain != 0)
        {
            iHealSpChain += mPlayer.GetAmplifyPoint();
        }

        float lEffectValue = CalcurateChain(iHealSpChain, PanelType.SPCEICAL);

        // Same formula as PlayerHeal, using max SP in place of max HP.
        int lHeal = (int)(lEffectValue * 0.1f * mPlayer.GetMaxSp() * Random.Range(0.9f, 1.5f));

        // In the tutorial any non-empty SP chain restores exactly 100, whatever the formula gave.
        if (TutorialManager.IsTutorial() && iHealSpChain != 0)
        {
            lHeal = 100;
        }

        mPastTurnPlayerSpChange = lHeal;
        mPlayer.CureSp(lHeal);


        mPuzzleMenu.SetPlayerStatus(mPlayer);

        FlushStatus();
    }

    //　戦闘賞金の増減
    // 指定されたチェイン数分ボーナスを受け取る
    public void AddCoinPoint(int iCoinChain)
    {
        // 攻撃力に増幅分を加算
        if (iCoinChain != 0)
        {
            iCoinChain += mPlayer.GetAmplifyPoint();
        }

        float lEffectValue = CalcurateChain(iCoinChain, PanelType.COIN);

        // Coin gain is scale × 10 × random [0.9, 1.5], truncated. For example, 1.5 × 10 × 1.2 =
        // 18.
        mEnemy.AddPrizeMoneyCount((int)(lEffectValue * 10.0f * Random.Range(0.9f, 1.5f)));
        mPuzzleMenu.UpdateCoin(mEnemy.GetPrizeMoneyCount());
    }

    //　ドラフトキャッチ数の増減
    // 指定されたチェイン数分ボーナスを受け取る
    public void AddDraftPoint(int iDraftChain)
    {
        // 攻撃力に増幅分を加算
        if (iDraftChain != 0)
        {
            iDraftChain += mPlayer.GetAmplifyPoint();
        }

        float lEffectValue = CalcurateChain(iDraftChain, PanelType.PRIZE);

        // Same formula as AddCoinPoint, added to the enemy's draft count.
        mEnemy.AddDraftCount((int)(lEffectValue * 10.0f * Random.Range(0.9f, 1.5f)));
        mPuzzleMenu.UpdateDraft(mEnemy.GetDraftCount());
    }

    /// <summary>
    /// Looks up the scale row for the chain count and picks the column for the panel type. A zero
    /// chain returns 0 before the table lookup. A type outside the five listed cases, such as
    /// WILDCARD, also gives 0.
    /// </summary>
    private float CalcurateChain(int iChainCount, PanelType iType)
    {
        if (iChainCount == 0)
        {
            return 0.0f;
        }

        PanelEffectScale lPower = PanelEffectScales.GetPanelEffectScale(iChainCount);

        float lEffectValue = 0.0f;

        switch (iType)
        {
            case PanelType.ATTACK:
                lEffectValue = lPower.Attack;
                break;
            case PanelType.SPCEICAL:
                lEffectValue = lPower.Hero;
                break;
            case PanelType.HEAL:
                lEffectValue = lPower.Heal;
                break;
            case PanelType.COIN:
                lEffectValue = lPower.BonusCoin;
                break;
            case PanelType.PRIZE:
                lEffectValue = lPower.BonusDesign;
                break;
        }
        return lEffectValue;
    }

    /// <summary>
    /// The four getters return the values recorded since the last FlushStatus.
    /// </summary>
    public int GetPlayerDamage()
    {
        return mPastTurnPlayerDamage;
    }

    public int GetPlayerHeal()
    {
        return mPastTurnPlayerHeal;
    }

    public int GetPlayerSPChange()
    {
        return mPastTurnPlayerSpChange;
    }

    public int GetEnemyDamage()
    {
        return mPastTurnEnemyDamage;
    }

    /// <summary>
    /// Zeroes all four per-turn change values. The player actions and SwitchTurn call it.
    /// </summary>
    private void FlushStatus()
    {
        // 自分へのダメージクリア
        mPastTurnPlayerDamage = 0;
        // 自分の回復量クリア
        mPastTurnPlayerHeal = 0;
        // 自分のSP変化量クリア
        mPastTurnPlayerSpChange = 0;
        // 敵へのダメージクリア
        mPastTurnEnemyDamage = 0;
    }

    // 敵の攻撃アクション
    public void EnemysAttack(int iAttack)
    {
        // Not flushed here, so the damage stays readable through GetPlayerDamage until the next
        // FlushStatus.
        mPastTurnPlayerDamage = mPlayer.Damage(iAttack);

        SoundPool.Play("Enemy_NormalAttack");
        // Shakes the camera through the iTweenCameraVibrate component on the UIManager object.
        UIManager.instance.GetComponent<iTweenCameraVibrate>().RootAction();

        if (mPlayer.IsDead())
        {
            StartCoroutine(ExecuteResultMenu(false));
        }

        mPuzzleMenu.SetPlayerStatus(Player.GetInstance());
    }

    // スキルの発動
    // 引数1:使用するスキル名 , 2:レベル
    public void SkillActuate(string iSkillName, int iSkillLv)
    {
        // The skill is found by name and level. An unknown pair is logged, and nothing else
        // happens.
        SkillEffect lSkillEffect = Skills.GetSkillEffect(iSkillName, iSkillLv);

        if (lSkillEffect == null)
        {
            Debug.LogError("Invalid SkillName : " + iSkillName + " or Invalid SkillLv : " + iSkillLv);
            return;
        }

        // Skills named with the "Enemy_" prefix cost no SP and are blocked while the player's
        // disablement state is set.
        if (iSkillName.StartsWith("Enemy_"))//相手アクション
        {
            // 無効化状態でなければ発動可能
            if (mPlayer.GetDisablement())
            {
                return;
            }

        }
        else//プレイヤーアクション
        {
            // Player skills pay their SP cost up front. The Defense, Amplify and Disablement cases
            // below give it back when their state cannot be set.
            if (mPlayer.IsHaveEnoughSp(lSkillEffect.CostSp))
            {
                mPlayer.SetSp(mPlayer.GetCurrentSp() - lSkillEffect.CostSp);
                // The negative change is recorded and then zeroed by the FlushStatus two steps
                // later.
                mPastTurnPlayerSpChange = -lSkillEffect.CostSp;

                mPuzzleMenu.SetPlayerStatus(mPlayer);

                FlushStatus();

                // In the tutorial every affordable player skill acts as a fixed 30-damage attack
                // and skips the switch below.
                if (TutorialManager.IsTutorial())
                {
                    SoundPool.Play("PlayerSkill_Attack");
                    mPastTurnEnemyDamage = mEnemy.Damage(30);
                    mPuzzleMenu.SetEnemyStatus(mEnemy);

                    StartCoroutine(mPuzzleBoard.DisplaySkillAttack(iSkillLv));

                    //敵の死亡判定
                    if (mEnemy.IsDead())
                    {
                        StartCoroutine(ExecuteResultMenu(true));
                    }

                    return;
                }

            }
            else
            {
                // SP不足で処理中断
                return;
            }
        }

        switch (iSkillName)
        {
            case "Attack":
                SoundPool.Play("PlayerSkill_Attack");


                // Damage is EffectValue times a float random in [1.0, 1.2]. For example,
                // EffectValue 100 gives 100 to 120.
                PlayerAttackImmidiate((int)(lSkillEffect.EffectValue * UnityEngine.Random.Range(1.0f, DAMAGE_SCALE)));
                //ビフォー画像を表示
                StartCoroutine(mPuzzleBoard.DisplaySkillAttack(iSkillLv));

                //敵の死亡判定
                if (mEnemy.IsDead())
                {
                    StartCoroutine(ExecuteResultMenu(true));
                }
                break;

            case "Heal":
                SoundPool.Play("PlayerSkill_Heal");
                mPlayer.CureHp(lSkillEffect.EffectValue);
                mPuzzleMenu.SetPlayerStatus(mPlayer);
                break;

            case "UnLock":
                SoundPool.Play("PlayerSkill_Unlock");
                UnLockPanel(lSkillEffect.EffectValue);
                mPuzzleMenu.SetPlayerStatus(mPlayer);
                break;

            case "WildCard":
                SoundPool.Play("PlayerSkill_Wildcard");
                SetWildPanel(lSkillEffect.EffectValue);
                mPuzzleMenu.SetPlayerStatus(mPlayer);
                break;

            case "Defense":
                // The state setter returns false when the state cannot be applied. In that case
                // the SP is refunded, and no sound or display follows.
                if (!mPlayer.SetDefenseState(lSkillEffect))
                {
                    // 発動できない場合はSPを返す
                    mPlayer.SetSp(mPlayer.GetCurrentSp() + lSkillEffect.CostSp);
                    return;
                }
                SoundPool.Play("PlayerSkill_Defense");
                mPuzzleMenu.SetPlayerStatus(mPlayer);
                mPuzzleBoard.DisplaySkillDefenceTurn(mPlayer.GetDefenceEffectCount());

                break;

            case "Amplify":
                if (!mPlayer.SetAmplifyState(lSkillEffect))
                {
                    // 発動できない場合はSPを返す
                    mPlayer.SetSp(mPlayer.GetCurrentSp() + lSkillEffect.CostSp);
                    return;
                }
                SoundPool.Play("PlayerSkill_Attack");
                mPuzzleMenu.SetPlayerStatus(mPlayer);
                mPuzzleBoard.DisplaySkillAmplifyState(mPlayer.GetAmplifyPoint());
                break;

            case "Disablement":
                if (!mPlayer.SetDisablementState(lSkillEffect))
                {
                    // 発動できない場合はSPを返す
                    mPlayer.SetSp(mPlayer.GetCurrentSp() + lSkillEffect.CostSp);
                    return;
                }
                SoundPool.Play("PlayerSkill_Disable");
                // Shows the KeepOut marker on the enemy skill counter. SwitchTurn removes it on
                // the next turn switch.
                SetDisablementDisplay(true);
                mPuzzleMenu.SetPlayerStatus(mPlayer);

                break;

            case "Enemy_PanelLock":
                //チュートリアル中は発動禁止
                if (TutorialManager.IsTutorial())
                {
                    // Enemy panel locks are skipped in the tutorial. Enemy skills cost no SP, so
                    // nothing needs to be returned.
                    return;
                }
                PanelLock(lSkillEffect.EffectValue);
                break;

            case "Enemy_PanelChange":
                PanelChange(lSkillEffect.EffectValue);
                break;

            case "Enemy_PanelDisable":
                PanelDisable(lSkillEffect.EffectValue);
                break;
            case "Enemy_Counter":
                mEnemy.SetCounterState(lSkillEffect);
                mPuzzleBoard.DisplayEnemySkillCounter(lSkillEffect.EffectTurn);
                break;

            case "Enemy_PowerUp":
                mEnemy.SetPowerUpState(lSkillEffect);
                mPuzzleBoard.DisplayEnemySkillPowerUp(mEnemy.GetPowerUpState());
                break;

            case "Enemy_TimeBomb":
                SetTimeBombPanel(lSkillEffect);
                break;

            case "Enemy_PanelPetrify":
                PanelPetrify(lSkillEffect.EffectValue);
                break;

            default:
                Debug.LogError("Invalid SkillName" + iSkillName);
                break;
        }

    }

    // プレイヤーのロックパネル解除
    public void UnLockPanel(int iPanelCount)
    {
        // Picks min(iPanelCount, locked panels) distinct locked panels at random and unlocks them.
        // For example, asking for 5 with 3 locked unlocks all 3.
        Panel[] lLockPanelArray = mPuzzleBoard.GetBoardLockPanels();

        int lPanelCount = iPanelCount;

        // ロックパネルが必要分なければ、あるだけ開放
        if (lLockPanelArray.Length < lPanelCount)
        {
            lPanelCount = lLockPanelArray.Length;
        }

        // 解除するパネルを決定
        Panel[] lUnLockPanelArray = new Panel[lPanelCount];

        for (int i = 0; i < lPanelCount; i++)
        {
            int lUnLockPanelID = UnityEngine.Random.Range(0, lLockPanelArray.Length);

            // 同じパネルを選出してしまったら＋１して検索
            while (lLockPanelArray[lUnLockPanelID] == null
                || System.Array.IndexOf(lUnLockPanelArray, lLockPanelArray[lUnLockPanelID]) >= 0)
            {
                // On a null slot or a panel already chosen, the search steps forward and wraps.
                // For example, with 4 locked panels, index 3 moves to 0.
                lUnLockPanelID = (lUnLockPanelID + 1) % lLockPanelArray.Length;
            }

            // 解除するパネルのリストへ登録
            lUnLockPanelArray[i] = lLockPanelArray[lUnLockPanelID];
        }

        // ロックを解除する
        foreach (Panel p in lUnLockPanelArray)
        {
            p.SetContentLock(false);
        }
    }

    // プレイヤーのワイルドカードにするパネルの決定
    public void SetWildPanel(int iPanelCount)
    {
        // Each pick is an int random in [0, GetPanelCount()), and repeats are allowed. So fewer
        // than iPanelCount distinct panels may become wildcards.
        Panel[] lPanelArray = mPuzzleBoard.GetBoardPanels();
        int lPanelCount = mPuzzleBoard.GetPanelCount();

        // 登録指定回数登録
        for (int i = 0; i < iPanelCount; i++)
        {
            int lTargetPanelIndex = UnityEngine.Random.Range(0, lPanelCount);
            Panel lTargetPanel = lPanelArray[lTargetPanelIndex];
            // 登録
            mPuzzleBoard.SetPanelContentImmidiate(lTargetPanel, PanelType.WILDCARD);
        }
    }

    // 相手のパネルロック
    public void PanelLock(int iLockCount)
    {
        // Locks random panels, repeats allowed. As soon as a lock leaves the board with no move,
        // FlushNoMoreMove rerolls every panel and the remaining locks are dropped.
        Panel[] lPanelArray = mPuzzleBoard.GetBoardPanels();
        int lPanelCount = mPuzzleBoard.GetPanelCount();

        // ロック回数分ロック
        for (int i = 0; i < iLockCount; i++)
        {
            int lTargetPanelIndex = UnityEngine.Random.Range(0, lPanelCount);
            Panel lTargetPanel = lPanelArray[lTargetPanelIndex];
            // パネルロック
            lTargetPanel.SetContentLock(true);

            if (mPuzzleBoard.IsNoMoreMove())
            {
                FlushNoMoreMove();
                return;
            }
        }
    }

    public void PanelChange(int iChangeCount)
    {
        Panel[] lPanelArray = mPuzzleBoard.GetBoardPanels();
        int lPanelCount = mPuzzleBoard.GetPanelCount();

        // Range with int bounds excludes the max, so new types are drawn from 1 to 5.
        int lDaisukiMinID = 1;
        int lDaisukiMaxID = 6;

        // ロック回数分ロック
        for (int i = 0; i < iChangeCount; i++)
        {
            int lTargetPanelIndex = UnityEngine.Random.Range(0, lPanelCount);

            Panel lTargetPanel = lPanelArray[lTargetPanelIndex];

            // 相手のセンテンスがでいすきだったら次の検索へチェンジしない
            if (lTargetPanel.GetPanelType() == PanelType.PRIZE)
            {
                continue;
            }

            PanelType lPanelType = (PanelType)(UnityEngine.Random.Range(lDaisukiMinID, lDaisukiMaxID));

            // チェンジ
            mPuzzleBoard.ChangePanelContentImmidiate(lTargetPanel, lPanelType);
        }
    }

    /// <summary>
    /// Neutralizes random panels. The same panel can be hit more than once, so fewer distinct
    /// panels may change.
    /// </summary>
    public void PanelDisable(int iDisableCount)
    {
        Panel[] lPanelArray = mPuzzleBoard.GetBoardPanels();
        int lPanelCount = mPuzzleBoard.GetPanelCount();

        // ロック回数分ロック
        for (int i = 0; i < iDisableCount; i++)
        {
            int lTargetPanelIndex = UnityEngine.Random.Range(0, lPanelCount);

            Panel lTargetPanel = lPanelArray[lTargetPanelIndex];
            // パネルの無効化
            lTargetPanel.SetNeutralized(true);
        }

    }

    // 相手の石化パネル登録
    public void PanelPetrify(int iPetrifyCount)
    {
        // Turns random panels into PETRIFIED, repeats allowed, in the same way as SetWildPanel.
        Panel[] lPanelArray = mPuzzleBoard.GetBoardPanels();
        int lPanelCount = mPuzzleBoard.GetPanelCount();

        // セット回数分セット
        for (int i = 0; i < iPetrifyCount; i++)
        {
            int lTargetPanelIndex = UnityEngine.Random.Range(0, lPanelCount);
            Panel lTargetPanel = lPanelArray[lTargetPanelIndex];

            mPuzzleBoard.SetPanelContentImmidiate(lTargetPanel, PanelType.PETRIFIED);
        }
    }

    // 相手のタイムボムパネル登録
    public void SetTimeBombPanel(SkillEffect iEffect)
    {
        Panel[] lPanelArray = mPuzzleBoard.GetBoardPanels();

        //タイムボムパネルの登録
        int lTargetX = Random.Range(1, 8);
        // X is in 1..7 and Y in 1..6, since the int max is excluded. The index X * 8 + Y then
        // falls in 9..62; for example, X 3 and Y 5 give 29. The panel array needs at least 63
        // entries.
        int lTargetY = Random.Range(1, 7);

        int lTargetPanelIndex = lTargetX * 8 + lTargetY;

        Panel lTargetPanel = lPanelArray[lTargetPanelIndex];

        mPuzzleBoard.SetPanelContentImmidiate(lTargetPanel, PanelType.TIMEBOMB);

        //ボムパネル固有のパラメーターの設定
        lTargetPanel.SetTimeBomb(iEffect.EffectTurn, iEffect.EffectValue);
    }

    /// <summary>
    /// Spawns the no-more-move effect under the board at a fixed local position, then gives every
    /// panel a new random type.
    /// </summary>
    public void FlushNoMoreMove()
    {
        Transform lNoMoreMoveAsset = (Transform)Resources.Load(NO_MORE_MOVE_RESOURCE, typeof(Transform));

        Transform lNoMoreMove = (Transform)Transform.Instantiate(lNoMoreMoveAsset);

        lNoMoreMove.parent = mPuzzleBoard.transform;

        lNoMoreMove.localPosition = NO_MORE_MOVE_POSITION;

        Panel[] lPanelArray = mPuzzleBoard.GetBoardPanels();
        int lPanelCount = mPuzzleBoard.GetPanelCount();

        int lMinPanelID = 1;
        int lMaxPanelID = 6;

        for (int i = 0; i < lPanelCount; i++)
        {
            // The call is Range(1, 6), which gives types 1 to 5 for every panel on the board.
            PanelType lPanelType = (PanelType)(UnityEngine.Random.Range(lMinPanelID, lMaxPanelID));

            mPuzzleBoard.SetPanelContentImmidiate(lPanelArray[i], lPanelType);
        }

    }

    /// <summary>
    /// True spawns a marker named "KeepOut" under the object tagged EnemySkillCounter. False finds
    /// a child by that name and destroys it, so the name links the two calls. The tagged object
    /// must exist in both cases.
    /// </summary>
    public void SetDisablementDisplay(bool iSet)
    {
        GameObject lEnemyCounter = GameObject.FindGameObjectWithTag("EnemySkillCounter");

        if (iSet)
        {
            Transform lDisablement = (Transform)Resources.Load(DISABLEMENT_RESOURCE, typeof(Transform));
            Transform lKeepOut = (Transform)Transform.Instantiate(lDisablement);
            lKeepOut.name = "KeepOut";
            lKeepOut.parent = lEnemyCounter.transform;
            lKeepOut.localPosition = DISABLEMENT_POSITION;
        }
        else
        {
            Transform lKeepOut = lEnemyCounter.transform.FindChild("KeepOut");
            if (lKeepOut != null)
            {
                GameObject.Destroy(lKeepOut.gameObject);
            }
        }
    }

    // ターンの切り替え（プレイヤー->敵へ、敵->プレイヤーへ）
    public void SwitchTurn()
    {
        // 前ターンの各ステータスのクリア
        FlushStatus();

        // The counter animations are chosen from the enemy's counts before ExecuteAction advances
        // them.
        AnimationEnemeyStateCounters();

        // 綿密側ターンの更新
        mEnemy.ExecuteAction();
        mPuzzleMenu.SetEnemyStatus(mEnemy);
        // プレイヤー側ターンの更新
        mPlayer.ForwardTurn();
        // The disablement marker is removed on every turn switch, whether or not one is shown.
        SetDisablementDisplay(false);
        mPuzzleBoard.DisplaySkillDefenceTurn(mPlayer.GetDefenceEffectCount());
        mPuzzleBoard.DisplaySkillAmplifyState(mPlayer.GetAmplifyPoint());
    }

    /// <summary>
    /// For the attack counter and the skill counter, a count of 2 plays "EnemyAppear" and a count
    /// of 1 plays "EnemyAction". Any other count plays nothing.
    /// </summary>
    void AnimationEnemeyStateCounters()
    {
        if (mEnemy.GetAttackCount() == 2)
        {
            mPuzzleMenu.EnemyCounterAciton(Menu_Puzzle.ACTION_COUNT, "EnemyAppear");
        }

        if (mEnemy.GetAttackCount() == 1)
        {
            mPuzzleMenu.EnemyCounterAciton(Menu_Puzzle.ACTION_COUNT, "EnemyAction");
        }

        if (mEnemy.GetSkillCount() == 2)
        {
            mPuzzleMenu.EnemyCounterAciton(Menu_Puzzle.SKILL_COUNT, "EnemyAppear");
        }

        if (mEnemy.GetSkillCount() == 1)
        {
            mPuzzleMenu.EnemyCounterAciton(Menu_Puzzle.SKILL_COUNT, "EnemyAction");
        }

    }

    /// <summary>
    /// ユーザーコントローラーを得る
    /// </summary>
    public static PuzzleUserController GetPuzzleUserController()
    {
        // Looks the board up by tag and returns null when no such object exists.
        GameObject lObject = GameObject.FindGameObjectWithTag("PuzzleBoard");
        if (lObject == null)
        {
            return null;
        }
        return lObject.GetComponent<PuzzleUserController>();
    }

    /// <summary>
    /// リザルトへ遷移する演出のコルーチン
    /// </summary>
    /// <param name="iIsWin">プレイヤーが操作している味方のクエストが勝利したらtrue</param>
    /// <returns></returns>
    private IEnumerator ExecuteResultMenu(bool iIsWin)
    {
        // Only the first call for a battle runs. Later deaths end here until SetupPuzzle or
        // RevengePuzzle clears the flag.
        if (mIsExecuteResult)
        {
            yield break;
        }
        mIsExecuteResult = true;
        mIsWin = iIsWin;

        Menu_Result lResultMenu = GUIManager.PreLoadMenu<Menu_Result>("Menu_Result");
        lResultMenu.SetupResult(iIsWin, mEnemy, mPlayer);

        PuzzleUserController lUserController =
            GameObject.FindGameObjectWithTag("PuzzleBoard").GetComponent<PuzzleUserController>();

        // 解放の終了を待つ
        while (!lUserController.IsTerminatable())
        {
            yield return null;
        }

        // ユーザーの入力を不許可にする
        lUserController.SetEnable(false);
        GameObject.FindGameObjectWithTag("PuzzleBoard").GetComponent<PuzzleUserController>().SetEnable(false);

        string lResultResourcePath = string.Format(RESULT_RESOURCE_PATH, (iIsWin) ? "Victory" : "Lose");
        Transform lResultItemAsset = (Transform)Resources.Load(lResultResourcePath, typeof(Transform));
        mResultItem = (Transform)Transform.Instantiate(lResultItemAsset);

        //BGM止めて結果SE鳴らす処理
        BGM.SetVolumeBGM(0.2f);
        GameObject lEffect = SoundPool.Play((iIsWin) ? "PuzzleVictory" : "PuzzleLose");
        // The sound object is parented to the SceneManager singleton.
        lEffect.transform.parent = EL_Singleton<SceneManager>.GetInstance().transform;

        if (iIsWin)
        {
            //立ち絵フェードアウト
            mPuzzleMenu.GetComponentInChildren<Effect_EnemyImageDisappear>().SetStart();

            //紙吹雪
            Transform lParticleAsset = (Transform)Resources.Load(
                string.Format(RESULT_RESOURCE_PATH, "VictoryParticle"), typeof(Transform));
            mParticle = (Transform)Transform.Instantiate(lParticleAsset);
            mParticle.parent = mResultItem;
        }


        // Parented to the board first, then placed at a fixed world position.
        mResultItem.parent = mPuzzleBoard.transform;
        mResultItem.position = RESULT_LOCATOR;

        Animation lResultAnimation = mResultItem.GetComponentInChildren<Animation>();

        // Waits for the first Animation found under the result item. The result prefab must
        // contain one.
        while (lResultAnimation.isPlaying)
        {
            yield return null;
        }

        // タッチの開始を待つ
        while (true)
        {
            EL_InputManager.Touch lTouch;

            if (EL_InputManager.GetTouch(out lTouch) && lTouch.phase == TouchPhase.Began)
            {
                break;
            }

            yield return null;
        }

        // タッチが離されるのを待つ
        while (true)
        {
            EL_InputManager.Touch lTouch;

            if (EL_InputManager.GetTouch(out lTouch) && lTouch.phase == TouchPhase.Ended)
            {
                break;
            }

            yield return null;
        }

        if (TutorialManager.IsTutorial())
        {
            TerminateExecuteResultMenu();
        }
        else if (iIsWin)
        {
            // ドラフトの抽選
            mDrafts = LotteryDrafts();

            // ドラフトを与える
            GetDrafts(mDrafts);

            // ドラフトの送信に成功するかどうかで送信or終了を分ける
            if (!TrySendRareDraft(mDrafts))
            {
                TerminateExecuteResultMenu();
            }
        }
        else
        {
            // 敗北系リザルト処理
            AskRevengeConfirm();
        }
    }

    //リザルトキューブ非表示
    private void TerminateExecuteResultMenu()
    {
        // Boots the result menu that was preloaded at the start of ExecuteResultMenu.
        GUIManager.BootMenu(null, "Menu_Result");

        if (mDrafts != null)//ドラフト獲得ウインドウ
        {
            GUIManager.PreLoadMenu<Menu_ResultDrafts>("Menu_ResultDrafts");
            Menu_ResultDrafts lMenu = GUIManager.GetMenu<Menu_ResultDrafts>("Menu_ResultDrafts");
            lMenu.Setup(mDrafts);
        }

        // Tweens the result item away while TerminatePuzzle applies the outcome.
        MoveAddResult(mResultItem.gameObject);

        TerminatePuzzle(mIsWin);
    }

    /// <summary>
    /// Returns true only when a sendable draft exists and the friend present menu was opened for
    /// it. Null drafts return false.
    /// </summary>
    private bool TrySendRareDraft(DraftInformation[] iDrafts)
    {
        if (iDrafts == null)
        {
            return false;
        }
        mSendDraftID = GetSendDrafts(iDrafts);
        if (mSendDraftID != 0)
        {
            GUIManager.PreLoadMenu<Menu_FriendList_Present>("Menu_FriendList_Present");
            Menu_FriendList_Present lMenu = GUIManager.GetMenu<Menu_FriendList_Present>("Menu_FriendList_Present");
            lMenu.Setup(mSendDraftID);

            GUIManager.BootMenu(this.gameObject, "Menu_FriendList_Present");
            return true;
        }
        return false;
    }

    /// <summary>
    /// Two passes: count the sendable drafts, then copy their IDs and pick one at random.
    /// Duplicates weigh more. For example, IDs [5, 8, 5] with only 5 sendable gives [5, 5]. Returns
    /// 0 when none are sendable.
    /// </summary>
    public int GetSendDrafts(DraftInformation[] iDrafts)
    {
        int lDraftsLength = 0;
        for (int i = 0; i < iDrafts.Length; ++i)
        {
            Building lBuilding = Buildings.GetBuilding(iDrafts[i].ID);
            if (lBuilding.IsSendable())
            {
                lDraftsLength++;
            }
        }
        if (lDraftsLength == 0)
        {
            return 0;
        }
        int[] lDrafts = new int[lDraftsLength];
        lDraftsLength = 0;
        for (int j = 0; j < iDrafts.Length; ++j)
        {
            Building lBuilding = Buildings.GetBuilding(iDrafts[j].ID);
            if (lBuilding.IsSendable())
            {
                lDrafts[lDraftsLength] = iDrafts[j].ID;
                lDraftsLength++;
            }
        }
        return lDrafts[UnityEngine.Random.Range(0, lDraftsLength)];
    }

    /// <summary>
    /// Draws one draft from the current day's package for each cleared draft. Returns null when the
    /// enemy reports zero cleared drafts.
    /// </summary>
    private DraftInformation[] LotteryDrafts()
    {
        int lClearDraft = mEnemy.GetClearDraftCount();

        if (lClearDraft == 0)
        {
            return null;
        }

        int lDraftPackage = DayDifficultyTable.GetCurrentDayDifficulty().DraftPackageID;
        // クリア本数確認用配列
        mGotDraftArray = new int[lClearDraft];

        DraftPackage lPackage = DraftPackageTable.GetDraftPackage(lDraftPackage);

        // クリア本数分DraftIDを貰う
        for (int i = 0; i < mGotDraftArray.Length; ++i)
        {
            mGotDraftArray[i] = lPackage.GetDraft();
        }

        return DraftInformation.DraftIDsToDrafts(mGotDraftArray);
    }

    /// <summary>
    /// Adds each draft's quantity to its building. Null input does nothing.
    /// </summary>
    private void GetDrafts(DraftInformation[] iDrafts)
    {
        if (iDrafts == null)
        {
            return;
        }

        for (int i = 0; i < iDrafts.Length; ++i)
        {
            Building lBuilding = Buildings.GetBuilding(iDrafts[i].ID);
            lBuilding.AddDraftCount(iDrafts[i].Quantity);
        }
    }

    /// <summary>
    /// The message is formatted with the cleared draft count and the prize money. mState tells
    /// OnDialogFinish that the answer belongs to the revenge question.
    /// </summary>
    private void AskRevengeConfirm()
    {
        string lMessage = GameStrings.GetString("AskConfirmRevenge");
        string lStr = string.Format(lMessage, mEnemy.GetClearDraftCount(), mEnemy.GetPrizeMoney());
        GUIManager.BootCommonDialog(this.gameObject, lStr, new int[] { GUIManager.DIALOG_BUTTON_YES, GUIManager.DIALOG_BUTTON_NO });
        mState = STATE_OPEN_REVENGE_DIALOG;
    }

    /// <summary>
    /// Handles the answer of the common dialogs this class opens, with mState saying which one. On
    /// the revenge question, a held revenge item is used up for a retry; without one, the shop
    /// prompt is shown. On the shop prompt, yes opens the item tab of the shop. A no on either ends
    /// the result.
    /// </summary>
    private void OnDialogFinish(GARRILIX_Dialog iDialog)
    {
        int lResult = iDialog.GetResult();

        if (mState == STATE_OPEN_REVENGE_DIALOG) // リベンジ確認のダイアログの戻り値による処理分岐
        {
            if (lResult == GUIManager.DIALOG_BUTTON_YES)//YESを押したら
            {
                Item lItem = Items.GetItem(Items.ITEM_REVENGE);
                if (lItem.IsHas()) // アイテムの持ち数あるかチェック
                {
                    lItem.SubHasCount();
                    RevengePuzzle();
                }
                else
                {
                    // 持ち数なんで買う？ダイアログ
                    BootShopMenu_ConfirmDialog();
                }
            }
            else
            {
                TerminateExecuteResultMenu();
                mState = STATE_NONE;
            }
        }
        else if (mState == STATE_OPEN_SHOP_DIALOG) // アイテムなくてショップへ誘導する確認ダイアログからの処理分岐
        {
            if (lResult == GUIManager.DIALOG_BUTTON_YES)//YESを押したら
            {
                GUIManager.PreLoadMenu<Menu_Shop>("Menu_Shop");
                Menu_Shop lMenu = GUIManager.GetMenu<Menu_Shop>("Menu_Shop");
                lMenu.SetBootTab(Menu_Shop.LAYOUT_ITEMS);
                GUIManager.BootMenu(this.gameObject, "Menu_Shop");
            }
            else
            {
                TerminateExecuteResultMenu();
                mState = STATE_NONE;
            }
        }
    }

    // 持ち数が足りないのでショッピングしますかメッセージを表示
    bool BootShopMenu_ConfirmDialog()
    {
        // When the dialog cannot open, the method retries itself by name every 0.5 seconds through
        // Invoke. mState changes only once the dialog has opened.
        bool lResult = GUIManager.BootCommonDialog(this.gameObject, GameStrings.GetString("Message_ConfirmBuyRevengeItem"), new int[] { GUIManager.DIALOG_BUTTON_YES, GUIManager.DIALOG_BUTTON_NO });
        if (!lResult)
        {
            Invoke("BootShopMenu_ConfirmDialog", 0.5f);
            return false;
        }
        mState = STATE_OPEN_SHOP_DIALOG;

        return lResult;
    }

    /// <summary>
    /// After the shop closes, asks about revenge again when a revenge item is now held, and repeats
    /// the shop prompt otherwise. After the friend present list closes, finishes the result.
    /// </summary>
    void OnDismissFinish(GARRILIX_Menu iMenu)
    {
        if (iMenu.name == "Menu_Shop") // ショップのメニューのDismissが終わったら
        {
            Item lItem = Items.GetItem(Items.ITEM_REVENGE);
            if (lItem.IsHas()) // アイテムの持ち数あるかチェック
            {
                // アイテム持ち数あったらリベンジ確認のダイアログを開く
                GUIManager.BootCommonDialog(this.gameObject, GameStrings.GetString("Message_ConfirmRevenge"), new int[] { GUIManager.DIALOG_BUTTON_YES, GUIManager.DIALOG_BUTTON_NO });
                mState = STATE_OPEN_REVENGE_DIALOG;
            }
            else
            {
                // なかったらショップのモーダルを開く前に出してた持ち数足りなくてショップ開きますダイアログを開く
                GUIManager.BootCommonDialog(this.gameObject, GameStrings.GetString("Message_ConfirmBuyRevengeItem"), new int[] { GUIManager.DIALOG_BUTTON_YES, GUIManager.DIALOG_BUTTON_NO });
                mState = STATE_OPEN_SHOP_DIALOG;
            }
        }
        else if (iMenu.name == "Menu_FriendList_Present") // プレゼント対象のフレンドが選択されたら
        {
            TerminateExecuteResultMenu();
        }
    }

    /// <summary>
    /// iTween moves the object up by 100 over DAMAGE_SCALE seconds. It calls UpdateComboAlpha on
    /// each update and DisAppear at the end, both by name.
    /// </summary>
    private void MoveAddResult(GameObject igameObject)
    {
        Hashtable lHash = new Hashtable();

        lHash.Add("y", 100.0f); // 100分だけ上げてT
        lHash.Add("time", DAMAGE_SCALE); // 1.2秒かけてTween
                                    // Update毎にAlplhaの更新を行う。（EL_Menu_Puzzleの"UpdateComboAlpha"）
        lHash.Add("onupdate", "UpdateComboAlpha");

        lHash.Add("oncomplete", "DisAppear");

        iTween.MoveAdd(igameObject, lHash);
    }//MoveAddResult

    /// <summary>
    /// Reads the level-up flag once: a second call returns false until TerminatePuzzle sets it
    /// again.
    /// </summary>
    public bool IsLvUp()
    {
        bool lIsLvUp = mIsLvUp;

        mIsLvUp = false;

        return lIsLvUp;
    }

    /// <summary>
    /// 戦闘終了REST
    /// </summary>
    /// <param name="iIsWin">iIsWin is Victory</param>
    public void TerminatePuzzle(bool iIsWin)
    {
        if (iIsWin)
        {
            // Growth info for the level before this win's experience is added. It gives the
            // experience needed to level up.
            PlayerGrowth lPastGrowthInfo = PlayerGrowthTable.GetGrowthInfo(mPlayer.mLv);
            mIsLvUp = false;
            mPlayer.AddMoney(mEnemy.GetResultPrizeMoney());

            if (TutorialManager.IsTutorial())
            {
                // The tutorial awards the Exp of the level 1 growth entry in place of the enemy's
                // experience.
                mPlayer.mExp += PlayerGrowthTable.GetGrowthInfo(1).Exp;
            }
            else
            {
                mPlayer.mExp += mEnemy.GetExp();
            }

            //EXPは到達Lv以下では失わない
            if (mPlayer.mLv == PlayerGrowthTable.GetPlayerGrowthMax()) // レベルリミット時は経験値を0に
            {
                mPlayer.mExp = 0;
            }

            // At most one level is gained per win, and the surplus is kept. For example, need 100
            // with 80 + 50 = 130 levels up once and keeps 30. A total of 250 keeps 150 without a
            // second level here.
            if (lPastGrowthInfo.Exp <= mPlayer.mExp) // 必要経験値以上の場合 // < だと必要経験値もらってレベリングストップしたときに循環が発生する問題修正
            {
                int lOverExp = mPlayer.mExp - lPastGrowthInfo.Exp; // 現在の経験値から昇格に必要な経験値分引く

                PlayerGrowth lGrowthInfo = PlayerGrowthTable.GetGrowthInfo(mPlayer.mLv + 1);
                mPlayer.UpdateLv(lGrowthInfo);

                mPlayer.mExp = lOverExp; // 余剰分残す

                mIsLvUp = true;
            }

            Buildings.UpdateBuildableFlags(true);
        }

        // A quest that is already CLEARED is never set back to CHALLENGED by a loss.
        if (mEnemy.GetQuestState() != (int)QuestState.CLEARED)
        {
            mEnemy.SetQuestState(iIsWin ? QuestState.CLEARED : QuestState.CHALLENGED);
        }

        //勝って終わったなら0っちに戻す。負けたなら少し回復
        mEnemy.SetLastHp(iIsWin ? mEnemy.GetMaxHp() : (int)(mEnemy.GetHp() + (mEnemy.GetMaxHp() * ENEMY_RECOVERY_RATE)));


        // The player leaves every battle with full HP and zero SP, on a win or a loss.
        mPlayer.SetHp(mPlayer.GetMaxHp());
        mPlayer.SetSp(0);

        mEnemy.SetBattleEnd();

        // ベリーノート使用してたら
        if (sUseItemID != ITEM_NO_USE)
        {
            Items.GetItem(sUseItemID).SubHasCount();
        }

        mDrafts = null;

        sUseItemID = ITEM_NO_USE;
    }

    /// <summary>
    /// リベンジします→パズル画面へ
    /// </summary>
    public static void RevengePuzzle()
    {
        // A null instance is only logged; the code after it still uses lSys.
        PuzzleSystem lSys = EL_Singleton<PuzzleSystem>.GetInstance();
        if (lSys == null)
        {
            Debug.LogError("PuzzleSystem is null");
        }

        //操作、動作制約した
        GameObject.FindGameObjectWithTag("PuzzleBoard").GetComponent<PuzzleUserController>().SetEnable(true);

        // Removes the result display, gives the player full HP and clears the result guard so a
        // later death can show the result again. Enemy state and SP are left as they are.
        Destroy(lSys.mResultItem.gameObject);

        lSys.mPlayer.CureHp(lSys.mPlayer.GetMaxHp());
        lSys.mPuzzleMenu.SetPlayerStatus(lSys.mPlayer);

        //多重に表示可能にする

        EL_Singleton<PuzzleSystem>.GetInstance().mIsExecuteResult = false; // 再挑戦可能とする
    }

    /// <summary>
    /// Does nothing before SetupPuzzle has found the board.
    /// </summary>
    public void UnDisplaySkillCounter()
    {
        if (mPuzzleBoard != null)
        {
            mPuzzleBoard.UnDisplayEnemySkillCounter();
        }
    }

    /// <summary>
    /// Static so the item can be chosen before the battle. SetupPuzzle reads it and TerminatePuzzle
    /// resets it.
    /// </summary>
    public static void SetUseItemID(int iUseItemID)
    {
        sUseItemID = iUseItemID;
    }
}
