/*
 * Shows the quest result. SetupResult writes prize, rate, experience and level text from the quest
 * and the player, and every reward shows as zero on a loss. On boot the menu ends Menu_Puzzle and
 * starts every slide-in tween among its children. Button_Next opens the level-up dialog when
 * PuzzleSystem reports a level-up. Otherwise it goes to Menu_ResultDrafts when that menu exists,
 * or else advances the day and loads the Quest scene. Flags for an open level-up dialog, a pending
 * scene load and a wait period block repeated presses.
 */
using UnityEngine;
using System;

public class Menu_Result : GARRILIX_Menu
{
    // アニメーションの待ち時間
    private const int WAIT_INTEVAL = 15;

    // 表示テキストへの参照
    public SpriteTextManager TextManager;

    // 報酬系へのGameObject参照
    public SpriteText Reward;
    public SpriteText CoinReward;
    public SpriteText CoinRewardLimit;
    public SpriteText GotCoinReward;
    public SpriteText Exp;

    // レベルアップリソース
    public Transform LevelUpResource;
    public Transform LevelUpLocator;

    // 各報酬の計算と引き渡しのためのメンバ変数
    private int mMoneyBase;
    private int mMoneyPanelScale;
    private int mMoneyResult;
    private int mDraftCount;
    private int[] mDrafts;
    private int mGetExp;
    private bool mIsRevenge;
    private bool mIsShopOpen;

    /// <summary>
    /// True while Menu_LvupDialog is open; cleared in OnDismissFinish.
    /// </summary>
    private bool mIsLvUpDialog;

    private int mWaitCountTutorial;
    private bool mIsWait;
    private bool mIsMoveToQuest;
    protected override void BringIn(GameObject iResumeObject)
    {
        base.BringIn(iResumeObject);
        Reward.Text = GameStrings.GetString("MenuResult_Reward");
        CoinReward.Text = GameStrings.GetString("MenuResult_CoinReward");
        CoinRewardLimit.Text = GameStrings.GetString("MenuResult_CoinRewardLimit");
        GotCoinReward.Text = GameStrings.GetString("MenuResult_GotCoinReward");
        Exp.Text = GameStrings.GetString("MenuResult_Exp");

    }

    // 外部からの引数を受け取る
    public void SetupResult(bool iIsWin, QuestControler iQuest, Player iPlayer)
    {
        TextManager.SetString("CurrentDay", Quests.GetDay().ToString());
        TextManager.SetString("QuestTitle", iQuest.GetQuestTitle());

        // A win multiplies by 1 and a loss by 0, e.g. a win with a clear prize of 500 and a base
        // of 100 shows $500 + $100, and a loss shows $0 + $0.
        int clearPrize = iQuest.GetCurrentQuestClearPrizeMoney() * (iIsWin == true ? 1 : 0);
        int basePrize = iQuest.GetPrizeMoneyBase() * (iIsWin == true ? 1 : 0);
        string prize = string.Format("${0} + ${1}", clearPrize, basePrize);
        TextManager.SetString("GetBasePrize", prize);

        int rate = (iIsWin == true) ? iQuest.GetPrizeMoneyCount() : 0;
        // Rates are stored in hundredths, so 150 shows as "x1.50" and 105 as "x1.05".
        string strRate = string.Format("x{0}.{1:00}", rate / 100, rate % 100);
        TextManager.SetString("GetCoinPanel", strRate);

        int limit = (iIsWin == true) ? iQuest.GetPrizeMoneyRateLimit() : 0;
        string strLimit = string.Format("x{0}.{1:00}", limit / 100, limit % 100);
        TextManager.SetString("GetCoinPanelLimit", strLimit);

        TextManager.SetString("GetPrize", "$" + (iIsWin == true ? iQuest.GetResultPrizeMoney().ToString() : "0"));
        TextManager.SetString("GetExperience", iIsWin == true ? iQuest.GetExp().ToString() : "0");

        PlayerGrowth nextLvExp = PlayerGrowthTable.GetGrowthInfo(iPlayer.mLv);
        // Shows experience including this quest's gain (none on a loss), against what
        // PlayerGrowthTable gives for the current level.
        TextManager.SetString("MyExp", string.Format("Exp.{0}/{1}", iPlayer.mExp + (iIsWin == true ? iQuest.GetExp() : 0), nextLvExp.Exp));
        TextManager.SetString("MyLv", string.Format("Lv.{0}", iPlayer.mLv));
    }
    protected override void OnBootFinish()
    {
        base.OnBootFinish();

        //ゲーム終了
        GARRILIX_Menu menu = GUIManager.GetMenu<Menu_Puzzle>("Menu_Puzzle");
        // GetMenu may return null when no puzzle menu exists, and then nothing is ended.
        if (menu != null)
        {
            menu.Terminate();
        }

        iTween_SlideIn[] slideIn = GetComponentsInChildren<iTween_SlideIn>();
        foreach (iTween_SlideIn item in slideIn)
        {
            item.Action();
        }

        mIsMoveToQuest = false;
    }
    public override void OnButtonPressed(GARRILIX_ButtonAction iButton)
    {
        string name = iButton.name;

        // Presses are ignored while the level-up dialog is open, after a scene load has started,
        // or while mIsWait is set.
        if (mIsLvUpDialog == true)
        {
            return;
        }
        if (mIsMoveToQuest == true)
        {
            return;
        }

        if (mIsWait == true) { return; }

        if (name == "Button_Next")
        {
            if (EL_Singleton<PuzzleSystem>.GetInstance().IsLvUp() == true)
            {
                GUIManager.PreLoadMenu<Menu_LvupDialog>("Menu_LvupDialog");
                Menu_LvupDialog menu = GUIManager.GetMenu<Menu_LvupDialog>("Menu_LvupDialog");
                menu.Setup(EL_Singleton<Player>.GetInstance().mLv);
                GUIManager.BootChildMenu(this, "Menu_LvupDialog");
                mIsLvUpDialog = true;
            }
            else
            {

                // Menu_ResultDrafts is booted only if it is already loaded; that menu advances the
                // day and loads Quest itself, so this branch returns before doing so.
                GARRILIX_Menu menu = GUIManager.GetMenu<Menu_ResultDrafts>("Menu_ResultDrafts");
                if (menu != null)
                {
                    GUIManager.BootMenu(null, "Menu_ResultDrafts");
                    return;
                }

                Quests.UpdateDayCountByQuestStatus();
                // Set before LoadScene, so a second press during loading is ignored.
                mIsMoveToQuest = true;
                SceneManager.LoadScene("Quest");
            }
        }
    }

    protected override void OnDismissFinish(GARRILIX_Menu iMenu)
    {
        if (iMenu.name == "Menu_LvupDialog")
        {
            mIsLvUpDialog = false;
        }

        base.OnDismissFinish(iMenu);
    }

    /// <summary>
    /// While waiting, the counter drops by one per frame and the wait ends on the frame it reaches
    /// zero.
    /// </summary>
    private void Update()
    {
        if (mIsWait)
        {
            mWaitCountTutorial--;
            if (mWaitCountTutorial == 0)
            {
                mIsWait = false;
            }
        }
    }

    // ダイアログ終了時の分岐（返信機を使うか／ショップに行くか）
    private void OnDialogFinish(GARRILIX_Dialog iDialog)
    {
        // Result 2 confirms whichever action is flagged: with mIsRevenge it spends one revenge
        // item, ends this menu and restarts the puzzle; with mIsShopOpen it opens Menu_Shop as a
        // child. Each flag is cleared after use.
        int result = iDialog.GetResult();
        if (mIsRevenge && (result == 2))
        {
            Item item = Items.GetItem(Items.ITEM_REVENGE);
            item.SubHasCount();
            Terminate();
            GUIManager.BootMenu(null, "Menu_Puzzle");
            PuzzleSystem.RevengePuzzle();
            mIsRevenge = false;
        }
        if (mIsShopOpen && (result == 2))
        {
            GUIManager.BootChildMenu(this, "Menu_Shop");
            mIsShopOpen = false;
        }
    }
}
