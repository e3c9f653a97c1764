/*
 * Runs the Quest scene from a saved game, then checks the quest, stamina, skill and shop rules
 * directly. Map writes a finished-tutorial save into mPrefs, restarts on it and loads Quest
 * through ToMap, so each job test begins with Menu_2DMapMain booted. Session.Run feeds text
 * commands (tap, drag, touch, move, release, frames, wait, quit), and where a command is expected
 * to go through the test asserts a null result. Shows searches the text Session.Show renders, and
 * Find looks among live objects. Dispose clears Engine.Settings and deletes both prefs files, so
 * tests share no save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The quest map as the host runs it: a save whose tutorial is finished, then the Quest scene as
/// the city's Button_QuestMap asks for it; the quest dialog, stamina, status, shop, help, the
/// notice badge and the way to the city. Then the rules these rest on.
/// </summary>
public class QuestMapTests : IDisposable
{
    private readonly string mPrefs = Prefs();
    /// <summary>
    /// A second save, used by the notice test for another player.
    /// </summary>
    private readonly string mOther = Prefs();
    /// <summary>
    /// Set only by the notice test; Start applies it to every Session made after that.
    /// </summary>
    private string mServer;

    public void Dispose()
    {
        // Clearing the settings and deleting both files keeps any state from reaching the next
        // test.
        Engine.Settings.Clear();
        File.Delete(mPrefs);
        File.Delete(mOther);
    }

    private static string Prefs() { return Path.Combine(Path.GetTempPath(), "questmap-test-" + Guid.NewGuid().ToString("N") + ".prefs"); }

    /// <summary>Adds these keys to a finished-tutorial save (full stamina unless given), starts on it and opens the quest map.</summary>
    private Session Map(params (string Key, object Value)[] save)
    {
        // The first Session only opens the file so that keys can be written; after the save is
        // flushed, a second Session loads it, so the game reads these values at start-up.
        Start(mPrefs);
        PlayerPrefs.SetInt("IsTutorialFinish", 1);
        // Written before the caller's pairs, so a Stamina pair given by the caller replaces this
        // 10.
        PlayerPrefs.SetInt("Stamina", 10);
        foreach ((string key, object value) in save)
        {
            // An int is stored with SetInt, and any other value must be a string, such as the heal
            // time stamp.
            if (value is int i) PlayerPrefs.SetInt(key, i); else PlayerPrefs.SetString(key, (string)value);
        }
        PlayerPrefs.Save();
        return ToMap(Start(mPrefs));
    }

    private Session Start(string prefs)
    {
        Session s = new Session(prefs);
        // The server address is set on each new Session, right after it starts.
        if (mServer != null) CommunicationManager.GetInstance().ServerURL = mServer;
        return s;
    }

    private static Session ToMap(Session s)
    {
        // Two frames for start-up, then the Quest scene load, then eight frames for the map menu
        // to boot.
        s.Run("frames 2");
        SceneManager.LoadScene("Quest");
        s.Run("frames 8");
        Assert.True(Booted("Menu_2DMapMain"));
        return s;
    }

    private static bool Booted(string menu)
    {
        GARRILIX_Menu m = GUIManager.GetMenu<GARRILIX_Menu>(menu);
        // A menu that was never loaded gives null, which counts as not booted.
        return m != null && m.IsBoot();
    }

    /// <summary>The live object of that name or path end (the last made).</summary>
    private static Transform Find(string name)
    {
        // Matches by name or by the end of a path, so "Quest_00/Icon" finds the Icon under
        // Quest_00.
        return GuiDriver.Find(Engine.LiveObjects().Select(go => go.transform), name);
    }

    private static string Str(string key, params object[] args) { return string.Format(GameStrings.GetString(key), args); }

    private static void Shows(params string[] texts)
    {
        string show = Session.Show();
        // The rendered text writes newlines as \n, so each expected text is escaped the same way;
        // on failure the message prints the whole screen.
        foreach (string t in texts) Assert.True(show.Contains(t.Replace("\n", "\\n")), "no " + t + " in\n" + show);
    }

    // ---- jobs ----

    [Fact]
    public void TheDaysQuestsStandOnTheMapAtTheirPoints()
    {
        Session s = Map();
        // A new save is on day 1 with one NEW quest, so Quest_01 does not exist.
        Shows("DayCount: 1", "State: NEW");
        Assert.NotNull(Find("Quest_00"));
        Assert.Null(Find("Quest_01"));

        // Jump to day 3 and regenerate its quests, mark quest 1 cleared, then reload the map so it
        // redraws.
        Quests.SetDay(3);
        Quests.GenerateDayQuests(3);
        Quests.GetQuestController(1).SetQuestState(QuestState.CLEARED);
        ToMap(s);
        Shows("DayCount: 3", "State: CLEAR");
        for (int i = 0; i < 3; i++)
        {
            Transform icon = Find(string.Format("Quest_{0:00}", i));
            // Each icon sits under the Point_NN object numbered by its quest's display point.
            Assert.Equal(string.Format("Point_{0:00}", Quests.GetQuestController(i).GetDisplayPoint()), icon.parent.name);
        }
        Assert.Equal("CLEAR", Find("Quest_01/Icon/State").GetComponent<SpriteText>().Text);
        Assert.Null(Find("Quest_03"));
        // Dragging 100 pixels to the left and letting it settle for 30 frames leaves the map at x
        // -240.
        foreach (string move in new[] { "touch 400 400", "move 300 400", "release", "frames 30" }) s.Run(move);
        Assert.Equal(-240f, Find("Menu_2DMapMain/QuestMap").localPosition.x, 1);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AClearedDayPlaysItsBillboardPaysItsBonusAndGoesToTheCity()
    {
        Session s = Map(("Money", 100));
        // Clearing the only day-1 quest and updating advances the day; reloading the map then
        // plays the day-clear sequence.
        Quests.GetQuestController(0).SetQuestState(QuestState.CLEARED);
        Quests.UpdateDayCountByQuestStatus();
        ToMap(s);
        // During the billboard the tap goes through, but the status menu does not boot.
        Assert.Null(s.Run("tap Button_Status"));
        Assert.False(Booted("Menu_Status"));
        s.Run("wait 4");
        // The bonus comes from the day-1 row, so after OK the money is the saved 100 plus that
        // bonus.
        int bonus = DayDifficultyTable.GetDayDifficulty(1).ClearBonus;
        Shows("DayCount: 2", "DayClear: DAY CLEAR!", Str("Message_DayClearBonus", 1, bonus));
        s.Run("tap OK");
        s.Run("frames 8");
        Assert.Equal(100 + bonus, Player.GetInstance().GetMoney());
        // OK clears the day-update flag and asks for the Main scene.
        Assert.False(Quests.IsUpdateDay());
        Assert.Equal("Main", SceneManager.GetLoadSceneName());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AQuestsDialogShowsItAndStartSpendsTheStaminaForTheBattle()
    {
        Session s = Map();
        Assert.Null(s.Run("tap Quest_00/Icon"));
        s.Run("frames 8");
        QuestControler quest = Quests.GetQuestController(0);
        // The dialog shows the quest's title, HP, attack, a stamina cost of 2 and the Start label.
        Shows("QuestTitle: " + quest.GetQuestTitle(), "HP: " + quest.GetHp() + "/" + quest.GetMaxHp(),
              "Attack: " + quest.GetAttack(), Str("CostStaminaText", 2), "Label: " + GameStrings.GetString("QuestButton_Start"));
        Assert.Equal("EnemyImageLocator", Find("EnemyImage").parent.name);

        // Cancel closes the dialog; it is opened again before Start.
        s.Run("tap Cancel");
        s.Run("frames 8");
        Assert.False(Booted("Menu_QuestDialog"));
        s.Run("tap Quest_00/Icon");
        s.Run("frames 8");
        // Full for an hour (the heal's time stamp aged): the points spent start their count now.
        typeof(Stamina).GetField("sPreviousTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, DateTime.Now.AddHours(-1));
        // Starting the quest asks for the Puzzle scene.
        Assert.Null(s.Run("tap Start"));
        Assert.Equal("Puzzle", SceneManager.GetLoadSceneName());
        s.Run("frames 2");
        // Start spends 2 of the 10 points, the cost the dialog showed.
        Assert.Equal(8, Stamina.Get());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void WithoutEnoughStaminaTheDialogOffersTheDrinkOrTheShop()
    {
        // With 1 stamina, below the cost of 2, Start asks whether to use one of the two held item
        // 1.
        Session s = Map(("Stamina", 1), ("ItemCount_01", 2));
        s.Run("tap Quest_00/Icon");
        s.Run("frames 8");
        s.Run("tap Start");
        s.Run("frames 8");
        Shows(Str("GutsHealItemUseConfirm", 2));
        s.Run("tap Yes");
        s.Run("frames 12");
        // Yes refills stamina to 10 and uses one item, leaving 1.
        Shows("StaminaCurrent: 10", GameStrings.GetString("Message_StaminaFullHealed"));
        Assert.Equal(1, Items.GetItem(1).GetHasCount());
        s.Run("tap OK");
        s.Run("frames 8");

        // With no item left, Start offers to buy one instead; Yes opens Menu_Shop at full scale,
        // and the Quest scene stays the one loaded.
        Items.GetItem(1).SetItemCount(0);
        Stamina.Set(1);
        s.Run("tap Start");
        s.Run("frames 8");
        Shows(GameStrings.GetString("GutsHealItemBuyConfirm"));
        s.Run("tap Yes");
        s.Run("frames 12");
        Assert.True(Booted("Menu_Shop"));
        Assert.Equal(Vector3.one, Find("Menu_Shop/Items").localScale);
        Assert.Equal("Quest", SceneManager.GetLoadSceneName());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheBonusItemIsChosenInTheDialogOrBoughtInTheShop()
    {
        // Item 3 held once: its slot is gray until chosen and white after Yes, and Start passes id
        // 3 to PuzzleSystem's private static sUseItemID, read here by reflection.
        Session s = Map(("ItemCount_03", 1));
        s.Run("tap Quest_00/Icon");
        s.Run("frames 8");
        UIButton boost = Find("Menu_QuestDialog/ItemBG").GetComponent<UIButton>();
        Assert.Equal(Color.gray, boost.color);
        s.Run("tap ItemBG");
        s.Run("frames 8");
        Shows(Str("Message_UseItemQuestion", Items.GetItem(3).Name, Items.GetItem(3).Description));
        s.Run("tap Yes");
        s.Run("frames 10");
        Assert.Equal(Color.white, boost.color);
        s.Run("tap Start");
        Assert.Equal(3, typeof(PuzzleSystem).GetField("sUseItemID", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));

        // Rewriting the same save with none of item 3: tapping the slot says so, and Yes leads to
        // the shop.
        s = Map(("ItemCount_03", 0));
        s.Run("tap Quest_00/Icon");
        s.Run("frames 8");
        s.Run("tap ItemBG");
        s.Run("frames 8");
        Shows(GameStrings.GetString("Message_NotHaveItem"));
        s.Run("tap Yes");
        s.Run("frames 12");
        Assert.True(Booted("Menu_Shop"));
        Assert.Equal(Vector3.one, Find("Menu_Shop/Items").localScale);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void StaminaComesBackOnePointAnIntervalAcrossSaveAndLoad()
    {
        // Level 3 has a maximum of 11. The heal stamp lies two intervals and 100 seconds back, so
        // the saved 5 becomes 7.
        Session s = Map(("Level", 3), ("Stamina", 5), ("StaminaHealing", DateTime.Now.AddSeconds(-2 * Stamina.HEAL_SECONDS - 100).ToString()));
        Shows("StaminaCurrent: 7", "StaminaMax: 11", "StaminaHealTime: 1");
        // The 200-wide bar is scaled by 7/11 and truncated: 1400 / 11 = 127.
        Assert.Equal(200 * 7 / 11, (int)Find("StaminaGauge/Bar").GetComponent<UIButton>().width);
        // quit saves the healed value, 7.
        s.Run("quit");
        Assert.Equal(7, PlayerPrefs.GetInt("Stamina"));

        // A stamp four intervals back brings 7 up to 11, the maximum; with a full bar no heal time
        // is shown.
        PlayerPrefs.SetString("StaminaHealing", DateTime.Now.AddSeconds(-4 * Stamina.HEAL_SECONDS - 5).ToString());
        PlayerPrefs.Save();
        ToMap(new Session(mPrefs));
        Assert.Equal(11, Stamina.Get());
        Shows("StaminaCurrent: 11");
        Assert.DoesNotContain("StaminaHealTime", Session.Show());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheStatusScreenShowsTheStatsAndSkillPointsRaiseSkills()
    {
        Session s = Map(("Level", 3), ("Exp", 35), ("SkillPoint", 2), ("Skill_00", 1), ("Skill_02", 5));
        s.Run("tap Button_Status");
        s.Run("frames 10");
        // Level 3 with 35 experience shows 35 / 70; skills 0 and 2 show their saved levels, and
        // skill 3 shows Disable.
        Shows("Level: 3", "Exp: Exp : 35 / 70", "SkillPoint: 2", "SkillLv_00: 1", "SkillLv_02: 5", "SkillDescription_03: Disable");
        // For this save the experience bar's x scale reads 150; an unlearned skill's level object
        // holds one child, and a learned one holds none.
        Assert.Equal(150f, Find("ExpGauge/GaugeBar").localScale.x, 3);
        Assert.Equal(1, Find("SkillLv_01").childCount);
        Assert.Equal(0, Find("SkillLv_00").childCount);

        // Skill 2 is at its maximum level 5, so Plus_02 opens no power-up dialog.
        s.Run("tap Plus_02");
        s.Run("frames 8");
        Assert.False(Booted("Menu_SkillPowerUpDialog"));
        s.Run("tap Plus_00");
        s.Run("frames 8");
        // For skill 0 the dialog shows the Attack value rising from 30 to 45.
        Shows("PowerUpEffect: " + Str("SkillPowerupDialogFormat", GameStrings.GetString("SkillPowerupValue_Attack"), 30, 45));
        // A second tap on the next frame spends nothing more.
        s.Run("tap UpGrade");
        s.Run("frames 1");
        s.Run("tap UpGrade");
        s.Run("frames 8");
        Shows(GameStrings.GetString("SkillPowerUpComplete"));
        s.Run("tap OK");
        s.Run("frames 12");
        // Only one point was spent: skill 0 is now 2 and one point remains.
        Shows("SkillLv_00: 2", "SkillPoint: 1");

        s.Run("tap Plus_01");
        s.Run("frames 8");
        // Skill 1 at level 0 is offered for learning as Amplify, with the Learn label.
        Shows("PowerUpEffect: " + Str("SkillUnlockConfirm", "Amplify"), "Label: " + GameStrings.GetString("Menu_SkillPowerUpDialog_Learn"));
        s.Run("tap UpGrade");
        s.Run("frames 8");
        s.Run("tap OK");
        s.Run("frames 12");
        Shows("SkillLv_01: 1", "SkillPoint: 0");
        // Once learned, skill 1's level object loses its child.
        Assert.Equal(0, Find("SkillLv_01").childCount);
        // The levels of all six skills: 2, 1, 5 and three zeros.
        Assert.Equal(new[] { 2, 1, 5, 0, 0, 0 }, Player.GetInstance().GetSkillLvs());

        s.Run("tap Plus_03");
        s.Run("frames 8");
        // With no points left, Plus_03 boots no dialog.
        Assert.False(Booted("Menu_SkillPowerUpDialog"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SkillsAreEquippedByDraggingThemOntoTheTwoSlots()
    {
        Session s = Map(("Skill_00", 1), ("Skill_01", 1));
        s.Run("tap Button_Status");
        s.Run("frames 10");
        Assert.Null(s.Run("drag SkillIcon_01 EquipSkillA"));
        Assert.Null(s.Run("drag SkillIcon_00 EquipSkillB"));
        // The array lists slot A, then slot B.
        Assert.Equal(new[] { "Amplify", "Attack" }, Player.GetInstance().GetSkillEquipment());
        Assert.Equal("EquipSkillA", Find("SkillIcon_01").parent.name);
        // Dragging Amplify from A to B replaces Attack there and empties A; Attack's icon goes
        // back under Skill_00.
        Assert.Null(s.Run("drag SkillIcon_01 EquipSkillB"));
        Assert.Equal(new[] { "", "Amplify" }, Player.GetInstance().GetSkillEquipment());
        Assert.Equal("Skill_00", Find("SkillIcon_00").parent.name);
        // Skill 2 has no level in this save, so dragging it into a slot gives a non-null result.
        Assert.NotNull(s.Run("drag SkillIcon_02 EquipSkillA"));

        s.Run("tap Back");
        s.Run("frames 8");
        // Back, then quit, saves the slots; after the restart Amplify is still in slot B.
        s.Run("quit");
        s = ToMap(new Session(mPrefs));
        s.Run("tap Button_Status");
        s.Run("frames 10");
        Assert.Equal("EquipSkillB", Find("SkillIcon_01").parent.name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheShopSellsOnBothTabsAndTheBillingStandInAnswers()
    {
        Session s = Map(("Money", 500), ("ItemCount_03", 2));
        s.Run("tap Button_Shop");
        s.Run("frames 10");
        // The charge tab opens first: coins, the first coin product and the item tab's label are
        // shown, while the item rows and the Shop object stay hidden.
        Shows("CoinCount: 500", "ProductName_01: 1000 Coins", "Label: " + GameStrings.GetString("MenuShop_ItemTabName"));
        Assert.DoesNotContain("ItemName_01", Session.Show());
        Assert.False(Find("Menu_Shop/Shop").gameObject.active);
        // The item tab shows Lucky Charm with the 2 saved as ItemCount_03, and hides the coin
        // products.
        s.Run("tap ButtonTab_1/Tab");
        Shows("ItemName_05: Lucky Charm x1", "ItemHave_05: " + Str("ItemHaveCountFormat", 2));
        Assert.DoesNotContain("ProductName_01", Session.Show());

        // ListItem_6 sells Energy Drink x1; without Phone.Paid the purchase ends Cancelled and no
        // item is added.
        s.Run("tap ListItem_6");
        s.Run("frames 8");
        Shows(Str("Menu_Shop_PurchaseQuestion", "Energy Drink x1"));
        s.Run("tap Yes");
        s.Run("frames 20");
        Shows(Str("Products_PurchaseMessage_Cancelled", "Energy Drink x1"));
        Assert.Equal(0, Items.GetItem(1).GetHasCount());
        s.Run("tap OK");
        s.Run("frames 10");
        // OK closes the purchase dialog.
        Assert.False(GUIManager.IsBootPurchaseDialog());

        // With Phone.Paid set, ListItem_7 sells Energy Drink x5, and the count shown and held
        // becomes 5.
        Phone.Paid = true;
        s.Run("tap ListItem_7");
        s.Run("frames 8");
        s.Run("tap Yes");
        s.Run("frames 20");
        Shows(Str("Products_PurchaseMessage_Succeeded", "Energy Drink x5"), "ItemHave_01: " + Str("ItemHaveCountFormat", 5));
        Assert.Equal(5, Items.GetItem(1).GetHasCount());
        s.Run("tap OK");
        s.Run("frames 10");
        s.Run("tap Back");
        s.Run("frames 10");
        Assert.False(Booted("Menu_Shop"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void HelpTurnsItsPagesAndTheSoundSwitchesOutlastARestart()
    {
        Session s = Map();
        s.Run("tap Button_Help");
        s.Run("frames 20");
        Shows("HelpTitle: " + GameStrings.GetString("MenuHelp_Title"), "Label: " + GameStrings.GetString("MenuHelp_ButtonLabel_01"));
        // Until a page set is chosen, HelpTitle is the only title on screen.
        Assert.DoesNotContain("Title: ", Session.Show().Replace("HelpTitle: ", ""));
        s.Run("tap Button_1");
        s.Run("frames 15");
        // Button_1 opens the quest help: its page-0 title and page-2 text are shown, and no puzzle
        // help text.
        Shows("Title: " + GameStrings.GetString("Help_Quest_Page_00_Title"), "Text: " + GameStrings.GetString("Help_Quest_Page_02"));
        Assert.DoesNotContain(GameStrings.GetString("Help_Puzzle_Page_00"), Session.Show());
        Assert.Equal(0f, Find("Help_Quest/Page_00").localPosition.x, 1);
        // A 200-pixel drag to the left turns one page: page 0 moves to -480 and page 1 to 0.
        foreach (string move in new[] { "touch 400 400", "move 300 400", "move 200 400", "release", "frames 20" }) s.Run(move);
        Assert.Equal(-480f, Find("Help_Quest/Page_00").localPosition.x, 1);
        Assert.Equal(0f, Find("Help_Quest/Page_01").localPosition.x, 1);

        s.Run("tap Back");
        s.Run("frames 15");
        // Back closes the page set by scaling it to zero.
        Assert.Equal(Vector3.zero, Find("Help_Quest").localScale);
        // The two switches mute music and sound effects, and the BGM switch hides its Active
        // marker by scaling it to zero.
        s.Run("tap BGM");
        s.Run("tap SE");
        Assert.True(BGM.IsMute());
        Assert.True(SoundPool.IsMute());
        Assert.Equal(Vector3.zero, Find("BGM/Active").localScale);
        s.Run("tap Back");
        s.Run("frames 15");
        // Leaving help unloads the menu, so GetMenu returns null.
        Assert.Null(GUIManager.GetMenu<Menu_Help>("Menu_Help"));

        // After the restart both stay muted, and the SE switch still shows off.
        s.Run("quit");
        s = ToMap(new Session(mPrefs));
        Assert.True(BGM.IsMute());
        Assert.True(SoundPool.IsMute());
        s.Run("tap Button_Help");
        s.Run("frames 20");
        Assert.Equal(Vector3.zero, Find("SE/Active").localScale);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheNoticeBadgePollsTheServerAndPopsUpWhatCameIn()
    {
        using (GameServer server = new GameServer(GameServer.FreePort()))
        {
            // A local server on a free port; from here on, every Session uses its address.
            server.Start();
            mServer = server.Address;
            Session s = Start(mPrefs);
            // The mayor registers first, and the code is kept as the address for activity.
            CommunicationManager.Regist("Mayor");
            s.Run("frames 3");
            string mayor = CommunicationManager.GetUserCode();

            s = Map();
            s.Run("wait 4");
            // With nothing received, the badge rests turned 90 degrees about y and no count is
            // shown.
            Assert.Equal(Quaternion.Euler(0, 90, 0), Find("NoticeBadge").localRotation);
            Assert.DoesNotContain("NoticeCount:", Session.Show());

            // A second player on mOther registers and sends activity 3 to the mayor.
            s = Start(mOther);
            CommunicationManager.Regist("Visitor");
            s.Run("frames 3");
            CommunicationManager.AddActivity(mayor, 3);
            s.Run("frames 3");

            // Back on the mayor's save, the poll shows one notice and a popup naming Visitor with
            // the reward for activity 3, and the badge has turned face-on.
            s = Map();
            s.Run("wait 4");
            Shows("NoticeCount: 1", "FriendNoticeCount: 1", Str("PopupDialog_Received_ACTIVITY", "Visitor", CommunicationManager.GetAccessReward(3)));
            Assert.Equal(Quaternion.identity, Find("NoticeBadge").localRotation);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void TheTownButtonAsksForTheCityWhoseQuestMapButtonComesBack()
    {
        Session s = Map();
        // The town button asks for Main; three frames later the map menu is down.
        Assert.Null(s.Run("tap Button_3DMap"));
        Assert.Equal("Main", SceneManager.GetLoadSceneName());
        s.Run("frames 3");
        Assert.False(Booted("Menu_2DMapMain"));
        // Reloading Quest brings the map back, and a quest icon can be tapped again.
        ToMap(s);
        Assert.Equal("Quest", SceneManager.GetLoadSceneName());
        Assert.Null(s.Run("tap Quest_00/Icon"));
        Assert.Empty(Engine.Errors);
    }

    // ---- rules ----

    [Fact]
    public void ADaysQuestsFollowTheDayTableAndTheDayAdvancesWhenAllAreCleared()
    {
        new Session(mPrefs);
        // The i-th quest id of a day wraps around the quest count as (StartQuestID + i - 1) %
        // count + 1; with a count of 20 and a start of 19, the ids would be 19, 20, 1.
        int count = Quests.GetQuestCount();
        for (int day = 1; day <= 10; day++)
        {
            DayDifficulty row = DayDifficultyTable.GetDayDifficulty(day);
            Quests.GenerateDayQuests(day);
            Assert.Equal(row.Quest, Quests.GetValidQuestCount());
            HashSet<int> points = new HashSet<int>();
            for (int i = 0; i < row.Quest; i++)
            {
                QuestControler q = Quests.GetQuestController(i);
                Assert.Equal((row.StartQuestID + i - 1) % count + 1, q.GetQuestID());
                Assert.Equal((int)QuestState.UNOPEND, q.GetQuestState());
                // Display points lie in 1..10 and differ within a day.
                Assert.InRange(q.GetDisplayPoint(), 1, 10);
                Assert.True(points.Add(q.GetDisplayPoint()));
            }
        }

        Quests.SetDay(2);
        Quests.GenerateDayQuests(2);
        Quests.SetDayClearBonus(false);
        // Day 2 has two quests: clearing one leaves the day at 2, while clearing both moves it to
        // 3, raises the update flag and generates day 3's quests.
        Quests.GetQuestController(0).SetQuestState(QuestState.CLEARED);
        Quests.UpdateDayCountByQuestStatus();
        Assert.Equal(2, Quests.GetDay());
        Quests.GetQuestController(1).SetQuestState(QuestState.CLEARED);
        Quests.UpdateDayCountByQuestStatus();
        Assert.Equal(3, Quests.GetDay());
        Assert.True(Quests.IsUpdateDay());
        Assert.Equal(DayDifficultyTable.GetDayDifficulty(3).Quest, Quests.GetValidQuestCount());
        Quests.SetDayClearBonus(false);
    }

    [Fact]
    public void StaminaComesBackOnePointAnIntervalUpToTheLevelsMaximum()
    {
        new Session(mPrefs);
        // Level 3's growth row sets the maximum, which the other tests show as 11.
        Player.GetInstance().mLv = 3;
        Assert.Equal(PlayerGrowthTable.GetGrowthInfo(3).Stamina, Stamina.GetCurrentMaxStamina());
        Stamina.Set(3);
        // Five seconds short of one interval: no point is healed yet, and 1 to 10 seconds remain.
        Stamina.Initialize(DateTime.Now.AddSeconds(-Stamina.HEAL_SECONDS + 5));
        Assert.Equal(3, Stamina.Get());
        Assert.InRange(Stamina.GetHealRemainingSeconds(), 1, 10);
        // Two intervals and 10 seconds back, 3 becomes 5, and the next point is close to a full
        // interval away.
        Stamina.Initialize(DateTime.Now.AddSeconds(-2 * Stamina.HEAL_SECONDS - 10));
        Assert.Equal(5, Stamina.Get());
        Assert.InRange(Stamina.GetHealRemainingSeconds(), Stamina.HEAL_SECONDS - 2, Stamina.HEAL_SECONDS);
        // Heal(20) from 5 adds only 6, reaching the maximum of 11, and returns the points added;
        // at the maximum, healing stops.
        Assert.Equal(6, Stamina.Heal(20));
        Assert.Equal(11, Stamina.Get());
        Assert.False(Stamina.IsHealing());
        // Add(-4) returns the change and restarts healing; Set clamps a negative value to 0.
        Assert.Equal(-4, Stamina.Add(-4));
        Assert.True(Stamina.IsHealing());
        Stamina.Set(-3);
        Assert.Equal(0, Stamina.Get());
        Stamina.FullHeal();
        Assert.Equal(11, Stamina.Get());
    }

    [Fact]
    public void ASkillPointRaisesASkillOneLevelUpToItsMaximum()
    {
        new Session(mPrefs);
        Player player = Player.GetInstance();
        // With one point, the first use raises Defense to 1; the second finds no point left and
        // changes nothing.
        player.mSkillPoint = 1;
        player.UseSkillPoint(Skills.GetPlayerSkillIDBySkillName("Defense"));
        Assert.Equal(1, player.GetSkillLvBySkillName("Defense"));
        Assert.Equal(0, player.GetSkillPoint());
        player.UseSkillPoint(Skills.GetPlayerSkillIDBySkillName("Defense"));
        Assert.Equal(1, player.GetSkillLvBySkillName("Defense"));
        // Each of the six skills has a maximum level of 5, with an effect defined at 5 and none at
        // 6.
        for (int id = 0; id < 6; id++)
        {
            string name = Skills.GetPlayerSkillNameBySkillID(id);
            Skill skill = Skills.GetSkill(name);
            Assert.Equal(5, skill.GetSkillLvMax());
            Assert.NotNull(Skills.GetSkillEffect(name, skill.GetSkillLvMax()));
            Assert.Null(Skills.GetSkillEffect(name, skill.GetSkillLvMax() + 1));
        }
    }

    [Fact]
    public void ASkillIsEquippedInOneSlotAtATime()
    {
        new Session(mPrefs);
        // PreLoadMenu returns the status menu without booting it; slots is the player's own array,
        // so each change shows in it directly.
        Menu_Status status = GUIManager.PreLoadMenu<Menu_Status>("Menu_Status");
        string[] slots = Player.GetInstance().GetSkillEquipment();
        slots[0] = slots[1] = "";
        // Moving a skill to the other slot empties the first, a slot keeps the last skill placed
        // in it, placing a skill where it already is changes nothing, and DEFAULT removes it.
        status.UpdateSkillEquipment("Attack", IconParent.EQUIP_A);
        Assert.Equal(new[] { "Attack", "" }, slots);
        status.UpdateSkillEquipment("Attack", IconParent.EQUIP_B);
        Assert.Equal(new[] { "", "Attack" }, slots);
        status.UpdateSkillEquipment("Amplify", IconParent.EQUIP_A);
        status.UpdateSkillEquipment("Defense", IconParent.EQUIP_A);
        Assert.Equal(new[] { "Defense", "Attack" }, slots);
        status.UpdateSkillEquipment("Defense", IconParent.EQUIP_A);
        Assert.Equal(new[] { "Defense", "Attack" }, slots);
        status.UpdateSkillEquipment("Attack", IconParent.DEFAULT);
        Assert.Equal(new[] { "Defense", "" }, slots);
    }

    [Fact]
    public void ShopListItemsAreProductsInOrderAndItemProductsGrantTheItemTheyShow()
    {
        new Session(mPrefs);
        // Rows 1 to 5 under Charges are GOLD products. Rows 6 onward under Items are item
        // products, two per item: row n gives j = n - 5 and item (j + 1) / 2, so rows 6 and 7 give
        // item 1 and rows 10 and 11 give item 3.
        Product[] products = Products.GetProducts();
        Transform shop = ((Transform)Resources.Load("Menus/Menu_Shop", typeof(Transform)));
        Dictionary<ProductType, int> granted = new Dictionary<ProductType, int> {
            { ProductType.ITEM_GUTS, Items.ITEM_GUTS_HEAL }, { ProductType.ITEM_REVENGE, Items.ITEM_REVENGE }, { ProductType.ITEM_BONUS, Items.ITEM_BONUS_BOOST } };
        for (int n = 1; n <= products.Length; n++)
        {
            bool coins = n <= 5;
            Assert.NotNull(shop.Find((coins ? "Charges" : "Items") + "/ListItem_" + n));
            Assert.Equal(coins, products[n - 1].Type == ProductType.GOLD);
            if (!coins)
            {
                int j = n - 5;
                Assert.Equal(granted[products[n - 1].Type], (j + 1) / 2);
            }
        }
        // Six item products follow the five coin products.
        Assert.Equal(6, products.Length - 5);
    }
}
