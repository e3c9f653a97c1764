using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The tutorial of a new save, played from the title to its end through the city, the
/// quest map and the first battle; and the debug menu booted over the title.</summary>
public class TutorialTests : IDisposable
{
    private readonly string mPrefs = Path.Combine(Path.GetTempPath(), "tutorial-test-" + Guid.NewGuid().ToString("N") + ".prefs");
    private Session mS;
    public void Dispose() { File.Delete(mPrefs); }

    private void Run(params string[] commands)
    {
        foreach (string c in commands) Assert.Null(mS.Run(c));
    }

    /// <summary>The tutorial message on screen now: its step's text, or none (null).</summary>
    private static void Says(string step)
    {
        Menu_TutorialDialog d = GUIManager.GetMenu<Menu_TutorialDialog>("TutorialDialog");
        Assert.Equal(step == null ? null : GameStrings.GetString("Tutorial_" + step), d != null && d.IsBoot() ? d.Message.Text : null);
    }

    /// <summary>A tap on the screen, which moves a message step on; then the message it brings.</summary>
    private void Touch(string step, int wait = 1)
    {
        Run("touch 240 400", "release", "wait " + wait);
        Says(step);
    }

    /// <summary>A finger traced over the panels (line, panel pairs), then the clear and the step's wait.</summary>
    private void Trace(int wait, params int[] cells)
    {
        for (int i = 0; i < cells.Length; i += 2)
        {
            int x = cells[i], y = cells[i + 1];
            Run((i == 0 ? "touch " : "move ") + (30 + 60 * x) + " " + (40 + 68 * y + x % 2 * 34));
        }
        Run("release", "wait " + wait);
    }

    private static bool Booted(string menu)
    {
        GARRILIX_Menu m = GUIManager.GetMenu<GARRILIX_Menu>(menu);
        return m != null && m.IsBoot();
    }

    [Fact]
    public void NewSavePlaysTheTutorialToItsEnd()
    {
        mS = new Session(mPrefs);
        Run("wait 14", "tap Start", "wait 3");
        Says("Tutor_Serif01");
        Touch("Tutor_Serif02"); Touch("Tutor_Serif03"); Touch("Tutor_Serif04", 3);
        Touch("SystemUnlockFirstArea"); Touch("SerifHowToGetMoney"); Touch("OpenBuildingMenu");
        // Only the buttons of the step's filter answer.
        Assert.Equal("", TutorialManager.FilteringButtonName("Button_QuestMap"));
        Touch(null);
        Run("tap Button_MenuOpen", "wait 1", "tap Button_Building", "wait 2");
        Says("BuildingMenuDescribe");
        Touch("GetBuyBuildingMoney");
        Assert.Equal(800, Player.GetInstance().GetMoney());
        Touch(null);
        Run("tap ListItemButton_001", "wait 2");
        Touch(null);
        Run("tap UnlockMoney", "wait 2");
        Says("BuildingDialogWillClose");
        Touch(null);
        Run("tap ListItemButton_001", "wait 2", "tap BuildMoney", "wait 2");
        Says("BuildingDialogOpenWillBuildReady");
        Touch(null);
        Run("tap Button_Yes", "wait 2", "tap Button_OK", "wait 2");
        Says("BuildingDone");
        Touch("BuildingBoostDescribe"); Touch(null); Touch("HowToGetDrafts"); Touch("SerifMoveQuestMap"); Touch("SystemMoveQuestMap"); Touch(null);
        Run("tap Button_QuestMap", "wait 3");
        Touch("SerifDescribeQuestMap"); Touch("SerifAdviceTapQuestIcon"); Touch("SerifStaminaDescribe_1", 2); Touch("SerifStaminaDescribe_2", 2); Touch(null);
        Run("tap Quest_00/Icon", "wait 2");
        Says("SerifDescribeQuestDialog");
        Touch(null);
        Run("tap Start", "wait 3");

        // The battle on the tutorial's board: the opening line goes after 0.6 s of the wall clock
        // (its time stamp is aged), with the first message.
        typeof(Menu_Puzzle).GetField("mSerifDisplayDateTime", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(GUIManager.GetMenu<Menu_Puzzle>("Menu_Puzzle"), DateTime.Now.AddSeconds(-1));
        Touch("PuzzleDescribeSystem"); Touch("PuzzleDescribeChain"); Touch(null);
        Trace(3, 3, 0, 3, 1, 3, 2);
        Says("PuzzleAttack");
        Touch("PuzzleDescribeEnemyAttack"); Touch("PuzzleAttackBig"); Touch(null);
        Trace(6, 0, 4, 1, 4, 2, 4, 3, 4, 4, 4, 5, 4, 6, 4, 7, 4);
        Says("PuzzleDamaged");
        Touch(null);
        int hp = Player.GetInstance().GetCurrentHp();
        Trace(5, 7, 4, 7, 5, 7, 6);
        Assert.True(Player.GetInstance().GetCurrentHp() > hp);
        Says("PuzzleDescribeBonusPanel1");
        Touch("PuzzleDescribeBonusPanel2"); Touch("PuzzleDescribeSkillPanel"); Touch(null);
        Trace(7, 6, 0, 6, 1, 7, 1, 6, 2, 6, 3, 7, 3, 6, 4, 6, 5, 6, 6, 5, 6, 4, 6);
        Says("PuzzleAdviceSkillAttack");
        Touch(null);
        Run("tap SkillButton_Attack(Clone)", "wait 3");
        Says("PuzzleDescribeskillAttack");
        Touch("PuzzleContinueSelf"); Touch(null);
        // On its own: the skill (30 in the tutorial) until the enemy falls; the banner, the result.
        for (int i = 0; i < 3 && !Quests.GetQuestController(0).IsDead(); i++) Run("tap SkillButton_Attack(Clone)", "wait 3");
        Run("wait 2", "touch 240 400", "release", "wait 1", "tap Button_Next", "wait 3", "tap Button_Close", "wait 1", "tap Button_Next", "wait 4");
        Assert.Equal(2, Player.GetInstance().mLv);
        Run("tap OK", "wait 3");
        Says("SerifQuestRegenerated");
        Touch("AdviceOpenStatusMenu"); Touch("AdviceOpenStatusMenuWait"); Touch("AdviceOpenStatusMenuReady"); Touch(null);
        Run("tap Button_MenuOpen", "wait 1", "tap Button_Status", "wait 2");
        Says("OpenStatusMenu");
        Touch(null);
        Run("tap Plus_01", "wait 1", "tap UpGrade", "wait 1", "tap OK", "wait 3");
        Says("AdviceSkillLevelup");
        Touch(null);
        Run("drag SkillIcon_01 EquipSkillB", "wait 6");
        Says("CheckPowerUpedEquipSkill");
        Touch("End");
        Assert.False(Booted("Menu_Status"));

        // The end: the save says so, and the Facebook tutorial's message is up until OK.
        Touch(null);
        Assert.False(TutorialManager.IsTutorial());
        Assert.True(FacebookTutorialManager.IsBoot());
        Assert.Contains("Message: " + GameStrings.GetString("FacebookTutorial_TUTORIAL_FINISH"), Session.Show());
        Run("tap OK", "wait 1");
        Assert.False(FacebookTutorialManager.IsBoot());
        Run("quit");
        Assert.Contains("\"IsTutorialFinish\": 1", File.ReadAllText(mPrefs));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DebugMenuOverTheTitleChangesTheSave()
    {
        mS = new Session(mPrefs);
        Run("frames 2");
        Assert.True(Booted("DebugMenu"));
        SpriteTextManager t = GUIManager.GetMenu<DebugMenu>("DebugMenu").TextManager;
        Assert.Equal("1 120 30 8 1 0", string.Join(" ", new[] { "Level", "Hp", "Sp", "Attack", "Day", "Money" }.Select(t.GetString)));

        Run("tap Button_DayAdd10", "tap Button_DayAdd", "tap Button_DaySub");
        Assert.Equal(11, Quests.GetDay());
        Run("tap Button_DaySub10", "tap Button_DaySub");
        Assert.Equal(1, Quests.GetDay());
        Run("tap Button_LvAdd10", "tap Button_LvAdd", "tap Button_LvSub");
        Assert.Equal(11, Player.GetInstance().mLv);
        Run("tap Button_LvSub10", "tap Button_LvSub10");
        Assert.Equal(1, Player.GetInstance().mLv);
        Run("tap Button_MoneyOn");
        Assert.Equal(Player.MONEY_MAX.ToString(), t.GetString("Money"));
        Run("tap Button_MoneyOff");
        Assert.Equal(0, Player.GetInstance().GetMoney());

        // Each switch shows one of its pair; pressing it turns the state the other way.
        Run("tap Button_UnlockOff", "tap Button_DraftMaxOff");
        Assert.True(Buildings.GetBuildings().All(b => b.IsUnlocked() && b.GetDraftCount() == 999));
        Assert.True(AIObjects.GetAIObjects().All(a => a.IsUnlocked()));
        Run("tap Button_UnlockOn", "tap Button_DraftMaxOn");
        Assert.True(Buildings.GetBuildings().All(b => !b.IsUnlocked() && b.GetDraftCount() == 999));
        Assert.NotNull(mS.Run("tap Button_UnlockOn"));
        Assert.True(TutorialManager.IsTutorial());
        Run("tap Button_TutorialOn");
        Assert.False(TutorialManager.IsTutorial());
        Assert.True(SaveLoadManager.IsTutorialFinish);
        Run("tap Button_TutorialOff", "tap Button_Back", "frames 10");
        Assert.False(Booted("DebugMenu"));
        Assert.Empty(Engine.Errors);
    }
}
