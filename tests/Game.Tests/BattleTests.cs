/*
 * Drives the puzzle battle through the same path the game takes. Each test starts the game on its
 * own prefs file with the tutorial marked done, then hands a quest to PuzzleSystem and loads the
 * Puzzle scene. It taps the opening line away, then lays panels directly and traces chains by
 * pixel touches, reading results from the quest, the player and the HUD labels. The later tests
 * call the rule methods on PuzzleSystem, Player and QuestControler directly instead of through
 * touches. Most tests end by asserting the engine logged no errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The battle: the Puzzle scene reached as the quest map hands a quest over, played
/// through touches on the board's pixels and taps on the menus.</summary>
public class BattleTests : IDisposable
{
    /// <summary>
    /// A Guid in the name gives every test instance its own file, so keys one test saves never
    /// reach another. xUnit makes a new instance per test and calls Dispose after it, which deletes
    /// the file.
    /// </summary>
    private readonly string mPrefs = Path.Combine(Path.GetTempPath(), "battle-test-" + Guid.NewGuid().ToString("N") + ".prefs");
    public void Dispose() { File.Delete(mPrefs); }

    /// <summary>A save past the tutorial (plus the given keys), the game started on it.</summary>
    private Session Begin(Action prefs = null)
    {
        // The engine is started on the content root and this prefs path before any key is written,
        // so the keys below land in this test's file.
        Engine.Start(Path.Combine(Play.Root, "002_part"), mPrefs);
        PlayerPrefs.SetInt("IsTutorialFinish", 1);
        prefs?.Invoke();
        // Flushed to the file before the Session is opened on the same path.
        PlayerPrefs.Save();
        Session s = new Session(mPrefs);
        s.Run("frames 1");
        return s;
    }

    /// <summary>As the quest map does: the quest to PuzzleSystem, then the Puzzle scene.</summary>
    private static void Enter(Session s, QuestControler q)
    {
        // The quest goes to PuzzleSystem before the scene is loaded, the same order the quest map
        // uses.
        PuzzleSystem.SetPuzzleQuest(q);
        SceneManager.LoadScene("Puzzle");
        s.Run("frames 2");
    }

    /// <summary>Taps the opening line away. It waits 0.6 s of the wall clock: its time stamp is
    /// aged instead of sleeping.</summary>
    private static void CloseCutIn(Session s)
    {
        // A stamp one second old already clears the 0.6 s wait. The field is private, so it is
        // reached by reflection; if it is renamed, GetField returns null and SetValue throws a
        // NullReferenceException.
        typeof(Menu_Puzzle).GetField("mSerifDisplayDateTime", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(Hud, DateTime.Now.AddSeconds(-1));
        s.Run("touch 240 700");
        s.Run("release");
        s.Run("wait 1.6");
    }

    /// <summary>
    /// Returns the same session, so a test can enter, skip the cut-in and carry on in one call.
    /// </summary>
    private static Session Battle(Session s, QuestControler q)
    {
        Enter(s, q);
        CloseCutIn(s);
        return s;
    }

    /// <summary>
    /// Looked up on every use, so it always reads the menu of the scene now loaded.
    /// </summary>
    private static Menu_Puzzle Hud { get { return GUIManager.GetMenu<Menu_Puzzle>("Menu_Puzzle"); } }
    private static BoardController Board { get { return GameObject.Find("PuzzleBoard").GetComponent<BoardController>(); } }
    private static Panel Cell(int line, int panel)
    {
        // Cells are found by two-digit names under the board; for example, Cell(3, 4) is
        // "Line_03/Panel_04".
        return GameObject.Find("PuzzleBoard").transform.FindChild(string.Format("Line_{0:00}/Panel_{1:00}", line, panel)).GetComponent<Panel>();
    }
    private static string Pixel(int line, int panel)
    {
        // Line picks x in steps of 60 and panel picks y in steps of 68, with odd lines moved a
        // further 34. Example: Pixel(1, 2) gives 30 + 60 = 90 and 40 + 136 + 34 = 210, so "90
        // 210".
        return (30 + 60 * line) + " " + (40 + 68 * panel + (line % 2 == 1 ? 34 : 0));
    }
    private static string Text(string key) { return Hud.TextManager.GetString(key); }

    /// <summary>Lines up panels of one type, given as line,panel pairs.</summary>
    private static void Lay(PanelType type, params int[] cells)
    {
        // The cells must come in pairs; an odd count reads past the end of the array.
        for (int i = 0; i < cells.Length; i += 2) Board.SetPanelContentImmidiate(Cell(cells[i], cells[i + 1]), type);
    }

    /// <summary>A finger down on the first cell, across the others, lifted; then the clear runs out.</summary>
    private static void Trace(Session s, params int[] cells)
    {
        s.Run("touch " + Pixel(cells[0], cells[1]));
        for (int i = 2; i < cells.Length; i += 2) s.Run("move " + Pixel(cells[i], cells[i + 1]));
        s.Run("release");
        // Waits 10 frames per traced cell plus 40. Example: three cells give 6 / 2 x 10 + 40 = 70
        // frames.
        s.Run("frames " + (cells.Length / 2 * 10 + 40));
    }

    /// <summary>Lays a chain of three of this type up line 0 and traces it.</summary>
    private static void Chain(Session s, PanelType type = PanelType.ATTACK)
    {
        Lay(type, 0, 0, 0, 1, 0, 2);
        Trace(s, 0, 0, 0, 1, 0, 2);
    }

    private static QuestControler Quest(int id, int day = 1)
    {
        // A new controller, separate from the ones Quests holds.
        QuestControler q = new QuestControler();
        q.Setup(id, day, 1.0f);
        q.SetDisplayPoint(1);
        return q;
    }

    [Fact]
    public void BattleOpensWithTheQuestsEnemyAndTheCutIn()
    {
        Session s = Begin();
        Enter(s, Quests.GetQuestController(0));
        string shown = Session.Show();
        Assert.Contains("menus: Menu_Puzzle", shown);
        Assert.Contains("Enemy: Rowdy Rat", shown);
        Assert.Contains("CutInMessage: " + GameStrings.GetString("QuestMessage_01"), shown);
        Assert.Equal(Quests.GetQuestController(0).GetHp().ToString(), Text("EnemyHPCurrent"));
        Assert.Equal("120", Text("PlayerHPMax"));
        Assert.False(Menu_Puzzle.IsCutInDone());
        // While the cut-in is up, a touch on the board must select nothing.
        s.Run("touch " + Pixel(0, 0));
        s.Run("release");
        Assert.False(Cell(0, 0).IsSelected());
        CloseCutIn(s);
        Assert.True(Menu_Puzzle.IsCutInDone());
        Assert.DoesNotContain("CutInMessage", Session.Show());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ChainsOfThreeClearRefillAndScoreByType()
    {
        Session s = Begin();
        QuestControler q = Quests.GetQuestController(0);
        Battle(s, q);
        Player p = Player.GetInstance();

        int hp = q.GetHp();
        Lay(PanelType.ATTACK, 0, 0, 0, 1, 0, 2);
        // The chain is traced step by step here so the selection can be checked before the finger
        // lifts.
        s.Run("touch " + Pixel(0, 0));
        s.Run("move " + Pixel(0, 1));
        s.Run("move " + Pixel(0, 2));
        Assert.True(Cell(0, 2).IsSelected());
        s.Run("release");
        s.Run("frames 45");
        // Damage: attack 8 x row 3 (1.0) x 0.9..1.5.
        Assert.InRange(hp - q.GetHp(), 7, 12);
        Assert.Equal(q.GetHp().ToString(), Text("EnemyHPCurrent"));
        // The count starts at 3, as the short-chain test shows; one turn takes it to 2.
        Assert.Equal(2, q.GetAttackCount());
        // Gives the cleared cells time to refill; the next line checks that none is left empty.
        s.Run("frames 40");
        Assert.All(new[] { 0, 1, 2 }, y => Assert.NotEqual(PanelType.NONE, Cell(0, y).GetPanelType()));
        // The damage figure shown must match the HP the enemy lost.
        Assert.Contains("EnemyDamage: " + (hp - q.GetHp()), Session.Show());

        Chain(s, PanelType.SPCEICAL);
        Assert.InRange(p.GetCurrentSp(), 5, 9);
        Assert.Equal(p.GetCurrentSp().ToString(), Text("PlayerSPCurrent"));

        Chain(s, PanelType.COIN);
        Assert.InRange(q.GetPrizeMoneyCount(), 9, 15);
        // The third turn is the enemy's attack: 10 x 1.0.
        Assert.Equal(120 - q.GetAttack(), p.GetCurrentHp());
        // After the strike, the counter starts over at 3.
        Assert.Equal("3", Text("EnemyAttackCount"));

        Chain(s, PanelType.HEAL);
        // Healing must bring HP back to at least the maximum of 120, and no higher.
        Assert.Equal(120, p.GetCurrentHp());

        Chain(s, PanelType.PRIZE);
        Assert.InRange(q.GetDraftCount(), 9, 15);
        // The label is the draft count divided by 10 as an integer; for example, 12 drafts show
        // "x1".
        Assert.Equal("x" + q.GetDraftCount() / 10, Text("BonusDraft"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ShortChainIsDroppedWithoutATurn()
    {
        Session s = Begin();
        QuestControler q = Quests.GetQuestController(0);
        Battle(s, q);
        int hp = q.GetHp();
        Lay(PanelType.HEAL, 3, 3, 3, 4);
        // A trace of only two cells must change nothing: no damage, no turn used, no selection
        // left and the panels kept.
        Trace(s, 3, 3, 3, 4);
        Assert.Equal(hp, q.GetHp());
        Assert.Equal(3, q.GetAttackCount());
        Assert.False(Cell(3, 3).IsSelected());
        Assert.Equal(PanelType.HEAL, Cell(3, 4).GetPanelType());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EnemyAttacksAndUsesItsSkillOnItsTurns()
    {
        Session s = Begin();
        QuestControler q = Quest(4);
        Battle(s, q);
        Player p = Player.GetInstance();
        for (int i = 0; i < 2; i++) Chain(s, PanelType.COIN);
        Assert.Equal(120, p.GetCurrentHp());
        Assert.Equal("1", Text("EnemyAttackCount"));
        Chain(s, PanelType.COIN);
        Assert.Equal(120 - q.GetAttack(), p.GetCurrentHp());
        Assert.Contains("PlayerDamage", Session.Show());
        Assert.Empty(Board.GetBoardLockPanels());
        Chain(s, PanelType.COIN);
        // Mud Golem's skill: Enemy_PanelLock at level 1 locks 2 draws of the board.
        s.Run("frames 20");
        Assert.InRange(Board.GetBoardLockPanels().Length, 1, 2);
        Assert.Contains("#", Session.Board());
        Assert.Equal("4", Text("EnemySkillCount"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PlayerSkillsFromBothSlotsWhenSpAllows()
    {
        Session s = Begin(() =>
        {
            // These keys unlock two skills and equip Attack on the left slot and Defense on the
            // right. The two labels below show their costs of 10 and 12.
            PlayerPrefs.SetInt("Skill_00", 1);
            PlayerPrefs.SetInt("Skill_02", 1);
            PlayerPrefs.SetString("SkillEquipment_00", "Attack");
            PlayerPrefs.SetString("SkillEquipment_01", "Defense");
        });
        QuestControler q = Quest(2);
        Battle(s, q);
        Player p = Player.GetInstance();
        Assert.Equal("10", Text("SkillCostLeft"));
        Assert.Equal("12", Text("SkillCostRight"));
        int hp = q.GetHp();
        // With no SP, tapping the skill must leave the enemy's HP untouched.
        Assert.Null(s.Run("tap SkillButton_Attack(Clone)"));
        Assert.Equal(hp, q.GetHp());

        Lay(PanelType.SPCEICAL, 0, 0, 0, 1, 0, 2, 0, 3, 0, 4, 0, 5);
        // Six SPCEICAL panels must give at least 12 SP, enough for either skill.
        Trace(s, 0, 0, 0, 1, 0, 2, 0, 3, 0, 4, 0, 5);
        int sp = p.GetCurrentSp();
        Assert.True(sp >= 12);
        s.Run("tap SkillButton_Attack(Clone)");
        Assert.InRange(hp - q.GetHp(), 30, 36);
        Assert.Equal(sp - 10, p.GetCurrentSp());
        // Only the chain used a turn (3 to 2); the skill did not use another.
        Assert.Equal(2, q.GetAttackCount());

        Lay(PanelType.SPCEICAL, 0, 0, 0, 1, 0, 2, 0, 3, 0, 4, 0, 5);
        // This second chain takes the count to 1, so the COIN chain below is the enemy's attack
        // turn.
        Trace(s, 0, 0, 0, 1, 0, 2, 0, 3, 0, 4, 0, 5);
        sp = p.GetCurrentSp();
        s.Run("tap SkillButton_Defense(Clone)");
        Assert.Equal(sp - 12, p.GetCurrentSp());
        s.Run("frames 5");
        Assert.Contains("DefenceTurns: 3", Session.Show());
        // The enemy's attack on the next turn is cut to 70 %.
        Chain(s, PanelType.COIN);
        // The hit is cut to 70 % and truncated. For example, an attack of 10 gives 10 / 100 x 70 =
        // 7, leaving 113 HP.
        Assert.Equal(120 - (int)(q.GetAttack() / 100.0f * 70), p.GetCurrentHp());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DeadBoardIsDealtAgain()
    {
        Session s = Begin();
        Battle(s, Quests.GetQuestController(0));
        // No two neighbours alike (three kinds the refill never makes), but one chain on top.
        PanelType[] kinds = { PanelType.PETRIFIED, PanelType.WILDCARD, PanelType.TIMEBOMB };
        for (int x = 0; x < 8; x++)
        {
            for (int y = 0; y < 8; y++) Lay(kinds[(y + 2 * (x % 2)) % 3], x, y);
        }
        Lay(PanelType.COIN, 0, 7, 1, 7, 2, 7);
        Assert.False(Board.IsNoMoreMove());
        // A fixed seed makes the refill the same on every run.
        UnityEngine.Random.seed = 3;
        Trace(s, 0, 7, 1, 7, 2, 7);
        Assert.Contains("NoMoreMove: No more moves", Session.Show());
        // Every panel must hold a type value in 1..5, so none of the three laid kinds are left
        // anywhere.
        Assert.All(Board.GetBoardPanels(), c => Assert.InRange((int)c.GetPanelType(), 1, 5));
        Assert.Empty(Engine.Errors);
    }

    private static bool Booted(string menu)
    {
        GARRILIX_Menu m = GUIManager.GetMenu<GARRILIX_Menu>(menu);
        // Is false when the menu does not exist, as well as when it exists but is not booted.
        return m != null && m.IsBoot();
    }

    /// <summary>The banner plays out, then a tap moves the result on.</summary>
    private static void TapThroughBanner(Session s)
    {
        // Two seconds let the banner play out before the tap moves the result on.
        s.Run("wait 2");
        s.Run("touch 240 400");
        s.Run("release");
        s.Run("frames 20");
    }

    private static int DraftsHeld()
    {
        // Summed over every building, so the drafts won can be measured as a difference before and
        // after.
        return Buildings.GetBuildings().Sum(b => b.GetDraftCount());
    }

    [Fact]
    public void WinPaysShowsDraftsLevelsUpAndAdvancesTheDay()
    {
        Session s = Begin(() =>
        {
            PlayerPrefs.SetInt("Exp", 15);
            PlayerPrefs.SetInt("ItemCount_03", 1);
        });
        QuestControler q = Quests.GetQuestController(0);
        // Five HP left means one attack chain wins: the smallest hit, 8 x 1.0 x 0.9, truncates to
        // 7.
        q.SetLastHp(5);
        // The bonus item as the quest dialog hands it over: half the coin and draft bonus.
        PuzzleSystem.SetUseItemID(3);
        Battle(s, q);
        Assert.Equal("x0.50", Text("BonusCoin"));
        Assert.Equal("x1", Text("BonusDraft"));
        int money = Player.GetInstance().GetMoney(), drafts = DraftsHeld();
        Chain(s);
        Assert.True(q.IsDead());
        Assert.Contains("ResultTitle: Victory", Session.Show());
        TapThroughBanner(s);
        string shown = Session.Show();
        Assert.True(Booted("Menu_Result"));
        Assert.False(Booted("Menu_Puzzle"));
        // Prize: base 300 x 50 % + the day's cost 2 x 100.
        Assert.Contains("GetPrize: $350", shown);
        Assert.Equal(money + 350, Player.GetInstance().GetMoney());
        Assert.Equal(drafts + 1, DraftsHeld());
        Assert.Equal(2, Player.GetInstance().mLv);
        // The exp above the 30 that level 1 needs carries over; the loss test shows the same 30 as
        // "Exp.0/30".
        Assert.Equal(15 + q.GetExp() - 30, Player.GetInstance().mExp);
        Assert.Equal((int)QuestState.CLEARED, q.GetQuestState());
        // The bonus item is used up by the win.
        Assert.Equal(0, Items.GetItem(3).GetHasCount());

        // The screens follow in order: the result, the level-up dialog, the drafts screen, then
        // the Quest scene.
        s.Run("tap Button_Next");
        s.Run("frames 10");
        Assert.True(Booted("Menu_LvupDialog"));
        Assert.Contains("BeforeLv: 1", Session.Show());
        Assert.Contains("AfterHP: 130", Session.Show());
        // The dialog is given two seconds before Close is tapped.
        s.Run("wait 2");
        s.Run("tap Button_Close");
        s.Run("frames 10");
        Assert.False(Booted("Menu_LvupDialog"));
        s.Run("tap Button_Next");
        s.Run("frames 10");
        Assert.True(Booted("Menu_ResultDrafts"));
        Assert.Contains("DraftCount: x1", Session.Show());
        s.Run("tap Button_Next");
        Assert.Equal("Quest", SceneManager.GetLoadSceneName());
        Assert.Equal(2, Quests.GetDay());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LossOffersRevengeWithTheItemThenTheShopOrRetiring()
    {
        Session s = Begin(() =>
        {
            // One HP means the enemy's first strike, on the third turn, ends the battle. Item 2 is
            // the one the revenge offer uses up.
            PlayerPrefs.SetInt("Hp", 1);
            PlayerPrefs.SetInt("ItemCount_02", 1);
        });
        QuestControler q = Quests.GetQuestController(0);
        Battle(s, q);
        for (int i = 0; i < 3; i++) Chain(s, PanelType.COIN);
        Assert.True(Player.GetInstance().IsDead());
        Assert.Contains("ResultTitle: Defeat", Session.Show());
        TapThroughBanner(s);
        Assert.Contains(string.Format(GameStrings.GetString("AskConfirmRevenge"), q.GetClearDraftCount(), q.GetPrizeMoney()), Session.Show());
        // Accepting with the item in stock restores full HP, uses the item and lets the battle
        // carry on.
        s.Run("tap Yes");
        s.Run("frames 10");
        Assert.Equal(120, Player.GetInstance().GetCurrentHp());
        Assert.Equal(0, Items.GetItem(2).GetHasCount());
        Assert.DoesNotContain("ResultTitle", Session.Show());

        int hp = q.GetHp();
        // The player is set back to 1 HP so that a second loss follows, this time with no revenge
        // item left.
        Player.GetInstance().SetHp(1);
        for (int i = 0; i < 3; i++) Chain(s, PanelType.COIN);
        TapThroughBanner(s);
        s.Run("tap Yes");
        s.Run("wait 1");
        // With no item in stock, Yes leads to an offer to buy one; No then gives up.
        Assert.Contains(GameStrings.GetString("Message_ConfirmBuyRevengeItem"), Session.Show());
        s.Run("tap No");
        s.Run("frames 10");
        Assert.True(Booted("Menu_Result"));
        Assert.Contains("GetPrize: $0", Session.Show());
        Assert.Contains("MyExp: Exp.0/30", Session.Show());
        Assert.Equal((int)QuestState.CHALLENGED, q.GetQuestState());
        // The enemy regains 30 % of its maximum HP, capped at the maximum. Example: max 100 and 90
        // left gives min(100, 90 + 30) = 100.
        Assert.Equal(Math.Min(q.GetMaxHp(), hp + (int)(q.GetMaxHp() * 0.3f)), q.GetHp());
        Assert.Equal(120, Player.GetInstance().GetCurrentHp());
        s.Run("tap Button_Next");
        Assert.Equal("Quest", SceneManager.GetLoadSceneName());
        // A loss does not move the day on.
        Assert.Equal(1, Quests.GetDay());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PauseHoldsTheBoardAndRetiresOnConfirm()
    {
        Session s = Begin();
        QuestControler q = Quests.GetQuestController(0);
        Battle(s, q);
        s.Run("tap PauseButton");
        s.Run("frames 10");
        Assert.True(Booted("Menu_Pause"));
        Assert.Contains("Label: " + GameStrings.GetString("ButtonName_Quit"), Session.Show());
        // While paused, a valid chain must not use a turn.
        Lay(PanelType.HEAL, 0, 0, 0, 1, 0, 2);
        Trace(s, 0, 0, 0, 1, 0, 2);
        Assert.Equal(3, q.GetAttackCount());
        Assert.Null(s.Run("tap Button_BackGame"));
        s.Run("frames 10");
        Assert.False(Booted("Menu_Pause"));
        // The paused trace cleared nothing, so the same HEAL cells are traced again and now use a
        // turn.
        Trace(s, 0, 0, 0, 1, 0, 2);
        Assert.Equal(2, q.GetAttackCount());

        s.Run("tap PauseButton");
        s.Run("frames 10");
        s.Run("tap Button_QuitGame");
        s.Run("frames 10");
        Assert.Contains(GameStrings.GetString("MessageConfirm_Surrender"), Session.Show());
        // Giving up returns to the quest map and leaves the quest challenged, not cleared.
        s.Run("tap Yes");
        s.Run("frames 10");
        Assert.Equal("Quest", SceneManager.GetLoadSceneName());
        Assert.Equal((int)QuestState.CHALLENGED, q.GetQuestState());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RareDraftWonIsOfferedToAFriend()
    {
        Session s = Begin(() => PlayerPrefs.SetInt("Day", 7));
        QuestControler q = Quest(7, 7);
        q.SetLastHp(5);
        // These two calls set the quest up so that one chain wins it and drafts are won.
        q.SetDraftCountFromRate(100);
        Battle(s, q);
        Chain(s);
        // Day 7's package, here drawing only the rare Clock Tower (7).
        DraftPackageTable.GetDraftPackage(3).DraftPairList = new[] { new DraftPair { DraftID = 7, Incidence = 1 } };
        TapThroughBanner(s);
        Assert.True(Buildings.GetBuilding(7).GetDraftCount() > 0);
        // Of drafts 5, 4 and 7, draft 7 is the one chosen to send.
        Assert.Equal(7, PuzzleSystem.GetInstance().GetSendDrafts(DraftInformation.DraftIDsToDrafts(new[] { 5, 4, 7 })));
        // The result waits for the friend list, which offers the draft.
        Assert.False(Booted("Menu_Result"));
        Assert.True(Booted("Menu_FriendList_Present"));
        Assert.Empty(Engine.Errors);
    }

    // ---- The rules the jobs rest on ----

    private static int Count(Func<Panel, bool> what) { return Board.GetBoardPanels().Count(what); }

    [Fact]
    public void ChainRulesNeighboursMatchingAndDamage()
    {
        Session s = Begin();
        QuestControler q = Quest(3);
        Battle(s, q);
        // Hex neighbours: slot 0 up, then clockwise; odd lines sit half a panel up.
        Assert.Same(Cell(3, 3), Cell(2, 3).NextPanels[1]);
        Assert.Same(Cell(3, 2), Cell(2, 3).NextPanels[2]);
        Assert.Same(Cell(4, 4), Cell(3, 3).NextPanels[1]);
        Assert.Same(Cell(2, 4), Cell(3, 3).NextPanels[5]);
        // Cell (0, 0) sits on the board's edge, so this slot has no neighbour.
        Assert.Null(Cell(0, 0).NextPanels[4]);
        Lay(PanelType.HEAL, 2, 3, 3, 3, 3, 2);
        Lay(PanelType.COIN, 2, 4);
        // The result is the neighbour's slot, or -1 when the two are not neighbours or differ in
        // kind.
        Assert.Equal(1, Cell(2, 3).GetConnectableIndex(Cell(3, 3)));
        Assert.Equal(-1, Cell(2, 3).GetConnectableIndex(Cell(2, 4)));
        Assert.Equal(-1, Cell(2, 3).GetConnectableIndex(Cell(5, 5)));
        Lay(PanelType.WILDCARD, 2, 4);
        // A wild panel connects even though its kind differs.
        Assert.Equal(0, Cell(2, 3).GetConnectableIndex(Cell(2, 4)));
        Cell(3, 3).SetContentLock(true);
        // A locked panel connects to nothing.
        Assert.Equal(-1, Cell(3, 3).GetConnectableIndex(Cell(3, 2)));

        // Effect rows: none for 0, the last row past the table.
        Assert.Null(PanelEffectScales.GetPanelEffectScale(0));
        Assert.Equal(1.0f, PanelEffectScales.GetPanelEffectScale(3).Attack);
        Assert.Equal(PanelEffectScales.GetPanelEffectScale(15).Attack, PanelEffectScales.GetPanelEffectScale(40).Attack);

        // Damage = row.Attack x attack x 0.9..1.5, cut to an int.
        PuzzleSystem ps = PuzzleSystem.GetInstance();
        foreach (int n in new[] { 3, 5, 8 })
        {
            int hp = q.GetHp();
            ps.PlayersAttack(n);
            // The expected damage is the row's Attack times the player's attack of 8, before the
            // 0.9..1.5 factor.
            float e = PanelEffectScales.GetPanelEffectScale(n).Attack * 8;
            Assert.InRange(hp - q.GetHp(), (int)(e * 0.9f), (int)(e * 1.5f));
        }
        // A disabled panel in the chain counts for nothing: three attack panels score as two.
        int before = q.GetHp();
        Lay(PanelType.ATTACK, 5, 0, 5, 1, 5, 2);
        Cell(5, 1).SetNeutralized(true);
        Assert.Contains("-", Session.Board());
        Trace(s, 5, 0, 5, 1, 5, 2);
        // Row 2's Attack is 0.7: 0.7 x 8 = 5.6, so the hit falls between (int)5.04 = 5 and
        // (int)8.4 = 8.
        Assert.InRange(before - q.GetHp(), (int)(0.7f * 8 * 0.9f), (int)(0.7f * 8 * 1.5f));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PanelRulesLockTimeBombAndWildCards()
    {
        Session s = Begin();
        QuestControler q = Quest(5);
        Battle(s, q);
        Player p = Player.GetInstance();
        // A locked panel cannot start a chain; clearing a neighbour unlocks it.
        Cell(1, 1).SetContentLock(true);
        s.Run("touch " + Pixel(1, 1));
        Assert.False(Cell(1, 1).IsSelected());
        s.Run("release");
        Lay(PanelType.COIN, 0, 0, 0, 1, 0, 2);
        Trace(s, 0, 0, 0, 1, 0, 2);
        Assert.Equal(PanelState.NORMAL, Cell(1, 1).GetPanelState());

        // A bomb goes off when its count runs out on a chain: the enemy's hit.
        Lay(PanelType.TIMEBOMB, 6, 6);
        // SetTimeBomb(2, 25) gives a count of 2 and 25 damage.
        Cell(6, 6).SetTimeBomb(2, 25);
        Assert.Contains("BombCount: 2", Session.Show());
        Chain(s, PanelType.COIN);
        Assert.Contains("BombCount: 1", Session.Show());
        Assert.Equal(120, p.GetCurrentHp());
        Chain(s, PanelType.COIN);
        // The bomb's 25 and, on this third turn, the enemy's own attack.
        Assert.Equal(120 - 25 - q.GetAttack(), p.GetCurrentHp());
        Assert.False(Cell(6, 6).IsTimeBomb());

        // Clearing the panel its fuse points at defuses it: the bomb's damage goes to the enemy.
        Lay(PanelType.TIMEBOMB, 4, 4);
        Cell(4, 4).SetTimeBomb(5, 30);
        // The fuse slot is private and read by reflection; renaming the field makes GetField
        // return null and this line throw.
        int fuse = (int)typeof(Panel).GetField("mFuseDirection", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Cell(4, 4));
        Panel f = Cell(4, 4).NextPanels[fuse];
        // g is a neighbour of f outside the bomb's own ring, and h is a neighbour of g other than
        // f or the bomb, so the chain f, g, h runs away from the bomb. First throws if no such
        // cell exists.
        Panel g = f.NextPanels.First(n => n != null && n != Cell(4, 4) && Array.IndexOf(Cell(4, 4).NextPanels, n) < 0);
        Panel h = g.NextPanels.First(n => n != null && n != f && n != Cell(4, 4));
        foreach (Panel c in new[] { f, g, h }) Board.SetPanelContentImmidiate(c, PanelType.HEAL);
        int hp = q.GetHp();
        s.Run("touch " + Pixel(f));
        s.Run("move " + Pixel(g));
        s.Run("move " + Pixel(h));
        s.Run("release");
        s.Run("frames 60");
        Assert.False(Cell(4, 4).IsTimeBomb());
        // The defused damage reaches the enemy in full: exactly 30, with no random factor.
        Assert.Equal(30, hp - q.GetHp());

        // A wild panel joins any kind: attack, wild, heal is one chain of three.
        Lay(PanelType.ATTACK, 7, 0);
        Lay(PanelType.WILDCARD, 7, 1);
        Lay(PanelType.HEAL, 7, 2);
        Trace(s, 7, 0, 7, 1, 7, 2);
        // The wild cell was cleared and refilled; the refill never makes a wild panel.
        Assert.NotEqual(PanelType.WILDCARD, Cell(7, 1).GetPanelType());
        Assert.Empty(Engine.Errors);
    }

    private static string Pixel(Panel c)
    {
        // Reads the numbers back out of the names by dropping the "Line_" (5 characters) and
        // "Panel_" (6 characters) prefixes. For example, "Line_04" gives 4.
        return Pixel(int.Parse(c.transform.parent.name.Substring(5)), int.Parse(c.name.Substring(6)));
    }

    [Fact]
    public void EnemySkillRules()
    {
        Session s = Begin();
        QuestControler q = Quest(8);
        Battle(s, q);
        Player p = Player.GetInstance();
        PuzzleSystem ps = PuzzleSystem.GetInstance();
        // A fixed seed makes the skills' random picks the same on every run.
        UnityEngine.Random.seed = 5;
        ps.SkillActuate("Enemy_PanelLock", 1);
        Assert.InRange(Count(c => c.GetPanelState() == PanelState.LOCKED), 1, 2);
        ps.SkillActuate("Enemy_PanelDisable", 2);
        Assert.InRange(Count(c => c.IsNeutralized()), 1, 3);
        ps.SkillActuate("Enemy_PanelPetrify", 1);
        Assert.Equal(1, Count(c => c.GetPanelType() == PanelType.PETRIFIED));
        // With the board all COIN, the panels that changed can be counted.
        for (int x = 0; x < 8; x++) for (int y = 0; y < 8; y++) Lay(PanelType.COIN, x, y);
        ps.SkillActuate("Enemy_PanelChange", 5);
        Assert.InRange(Count(c => c.GetPanelType() != PanelType.COIN), 1, 7);
        // The swap takes 0.4 s; then the panel can change again.
        s.Run("frames 15");
        Panel changed = Board.GetBoardPanels().First(c => c.GetPanelType() != PanelType.COIN);
        Board.ChangePanelContentImmidiate(changed, PanelType.COIN);
        Assert.Equal(PanelType.COIN, changed.GetPanelType());
        ps.SkillActuate("Enemy_TimeBomb", 1);
        Panel bomb = Board.GetBoardPanels().Single(c => c.IsTimeBomb());
        Assert.Equal(PanelType.TIMEBOMB, bomb.GetPanelType());
        Assert.Contains("BombCount: 5", Session.Show());

        // Power-ups add up: +10 % twice on attack 24.
        ps.SkillActuate("Enemy_PowerUp", 1);
        ps.SkillActuate("Enemy_PowerUp", 1);
        // Two 10 % steps add to 20 % of the base attack: 24 x 120 / 100 = 28.8, truncated to 28.
        Assert.Equal((int)(24 * 120 / 100.0f), q.GetAttack());
        s.Run("frames 15");
        Assert.Contains("PowerUpPercent: 20", Session.Show());

        // Counter: 30 % of the damage taken comes back, for EffectTurn + 1 enemy actions.
        ps.SkillActuate("Enemy_Counter", 1);
        ps.PlayerAttackImmidiate(40);
        // The counter returns 30 % of 40, which is 12.
        Assert.Equal(120 - 12, p.GetCurrentHp());
        // Three enemy actions use the counter up, so the second hit of 40 costs the player nothing
        // more.
        q.ExecuteAction(); q.ExecuteAction(); q.ExecuteAction();
        ps.PlayerAttackImmidiate(40);
        Assert.Equal(120 - 12, p.GetCurrentHp());

        // While the player's disablement lasts the enemy's skills do nothing.
        p.SetDisablementState(Skills.GetSkillEffect("Disablement", 1));
        int locked = Count(c => c.GetPanelState() == PanelState.LOCKED);
        ps.SkillActuate("Enemy_PanelLock", 3);
        // The lock count must stay the same while the player's disablement is on.
        Assert.Equal(locked, Count(c => c.GetPanelState() == PanelState.LOCKED));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EnemyTurnAndPlayerBuffCounters()
    {
        Begin();
        QuestControler q = Quest(8);
        Player p = Player.GetInstance();
        // Attacks every AttackInterval (4) actions, at the quest's attack x day rate.
        Assert.Equal(24, q.GetAttack());
        int[] counts = new int[3];
        for (int i = 0; i < 3; i++) { q.ExecuteAction(); counts[i] = q.GetAttackCount(); }
        // The count falls by one per action, from 3 to 1.
        Assert.Equal(new[] { 3, 2, 1 }, counts);
        // Day 2 raises the attack by 10 %: 24 x 1.1 = 26.4, truncated to 26.
        Assert.Equal((int)(24 * 1.1f), Quest(8, 2).GetAttack());

        // Defense: damage x percent for EffectTurn turns; amplify: one turn; neither stacks.
        Assert.True(p.SetDefenseState(Skills.GetSkillEffect("Defense", 1)));
        // A second defense is refused while the first is still on.
        Assert.False(p.SetDefenseState(Skills.GetSkillEffect("Defense", 1)));
        // Defense at level 1 lets 17 of 25 damage through.
        Assert.Equal(17, p.Damage(25));
        Assert.True(p.SetAmplifyState(Skills.GetSkillEffect("Amplify", 1)));
        Assert.Equal(2, p.GetAmplifyPoint());
        p.ForwardTurn();
        // Amplify lasts one turn, while defense goes from 3 turns down to 2.
        Assert.Equal(0, p.GetAmplifyPoint());
        Assert.Equal(2, p.GetDefenceEffectCount());
        p.ForwardTurn(); p.ForwardTurn();
        // After two more turns the defense has run out, so the full 25 gets through.
        Assert.Equal(25, p.Damage(25));
    }

    [Fact]
    public void PrizeExperienceAndLevelUpRules()
    {
        // The player starts 100 below the money cap, so the win below hits the cap.
        Begin(() => PlayerPrefs.SetInt("Money", Player.MONEY_MAX - 100));
        Player p = Player.GetInstance();
        PuzzleSystem ps = PuzzleSystem.GetInstance();
        QuestControler q = Quest(1);
        PuzzleSystem.SetPuzzleQuest(q);
        // Coins and drafts are capped; full drafts count by the norm.
        q.AddPrizeMoneyCount(500);
        Assert.Equal(100, q.GetPrizeMoneyCount());
        q.AddDraftCount(27);
        // 27 drafts are capped at 20, and 20 drafts count as 2 full ones.
        Assert.Equal(20, q.GetDraftCount());
        Assert.Equal(2, q.GetClearDraftCount());
        // Prize: base x coin rate / 100 + the day's cost x 100.
        q.SetPrizeMoneyFromRate(40);
        // 300 x 40 / 100 + 200 = 320.
        Assert.Equal(300 * 40 / 100 + 200, q.GetResultPrizeMoney());

        // A win pays (up to the money cap) and levels up once, keeping the rest of the exp.
        p.mExp = 25;
        ps.TerminatePuzzle(true);
        Assert.Equal(Player.MONEY_MAX, p.GetMoney());
        Assert.Equal(2, p.mLv);
        // Quest 1 gives 20 exp: 25 + 20 - 30 = 15 is left after level 2.
        Assert.Equal(25 + 20 - 30, p.mExp);
        Assert.Equal(130, p.GetMaxHp());
        Assert.Equal(32, p.GetMaxSp());
        Assert.Equal(10, p.GetAttack());
        Assert.Equal(1, p.GetSkillPoint());
        Assert.True(ps.IsLvUp());
        // IsLvUp reports a level-up once, then reads false.
        Assert.False(ps.IsLvUp());
        Assert.Equal((int)QuestState.CLEARED, q.GetQuestState());
        Assert.Equal(0, q.GetPrizeMoneyCount());
        p.mExp = 500;
        ps.TerminatePuzzle(true);
        Assert.Equal(3, p.mLv);
        // One win raises only one level, however much exp is held: 500 + 20 - 50 = 470 is kept.
        Assert.Equal(500 + 20 - 50, p.mExp);

        // A loss: the enemy gets 30 % of its HP back; the player is healed, SP emptied.
        QuestControler l = Quest(2);
        PuzzleSystem.SetPuzzleQuest(l);
        l.SetLastHp(10);
        p.SetHp(3);
        ps.TerminatePuzzle(false);
        // The enemy gets back 30 % of its max HP on top of the 10 it had left.
        Assert.Equal(10 + (int)(l.GetMaxHp() * 0.3f), l.GetHp());
        Assert.Equal((int)QuestState.CHALLENGED, l.GetQuestState());
        Assert.Equal(p.GetMaxHp(), p.GetCurrentHp());
        Assert.Equal(0, p.GetCurrentSp());

        // The last level cannot be left: its exp is dropped.
        int max = PlayerGrowthTable.GetPlayerGrowthMax();
        p.__DebugLvChange(max);
        // Growth data for the level past the last must not move the level.
        p.UpdateLv(PlayerGrowthTable.GetGrowthInfo(max + 1));
        Assert.Equal(max, p.mLv);
        PuzzleSystem.SetPuzzleQuest(Quest(1));
        ps.TerminatePuzzle(true);
        Assert.Equal(max, p.mLv);
        // At the last level, the won exp is dropped to 0.
        Assert.Equal(0, p.mExp);
    }
}
