/*
 * Plays the city end to end through a Session that runs text commands (touch, move, release, tap,
 * frames, wait, quit) against a JSON prefs file, then checks coins, areas, buildings, menus and
 * the engine's error log. Each fact seeds its own save with City, which writes the tutorial flag,
 * 50000 coins and any extra key/value pairs, then starts the game and loads Main. Again restarts
 * on the same file, so a fact can show what survived a quit. Placed builds the saved keys for one
 * Area_00 building, Tap is a short press on a screen point, and Do fails the fact as soon as a
 * command reports a problem. The later facts skip the touches and call the area, editor window and
 * CityData methods directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The city jobs through the Main scene, its menus and the frame loop, then the rules they rest on.</summary>
public class CityTests : IDisposable
{
    // Where a finger goes for a cell of Area_00 once the editor's camera has arrived (the game
    // aims 60 pixels above the finger).
    private const string CELL_1_1 = "121 439", CELL_2_2 = "152 416", CELL_4_4 = "221 364", CELL_6_6 = "301 305", CELL_9_9 = "445 196";
    // The signs of Area_04 and Area_01 from the city's camera.
    private const string SIGN_4 = "240 318", SIGN_1 = "240 529";

    /// <summary>
    /// A fresh random name per instance; xUnit builds a new instance for each fact, so no two facts
    /// share a save.
    /// </summary>
    private readonly string mPrefs = Path.Combine(Path.GetTempPath(), "city-test-" + Guid.NewGuid().ToString("N") + ".prefs");

    public void Dispose()
    {
        // File.Delete does nothing when the file is absent, so a fact that never wrote a save
        // still disposes cleanly.
        File.Delete(mPrefs);
    }

    /// <summary>A player past the tutorial with 50000 coins and these saved values, in the city.</summary>
    private Session City(params object[] saved)
    {
        // Defaults come first, so a later pair with the same key replaces them: passing "Money",
        // 525 leaves the player 525 coins, not 50000.
        Dictionary<string, object> prefs = new Dictionary<string, object> { { "IsTutorialFinish", 1 }, { "Money", 50000 } };
        // Reads the arguments as key, value pairs; an odd trailing element is skipped because i +
        // 1 must stay inside the array, and a key that is not a string throws on the cast.
        for (int i = 0; i + 1 < saved.Length; i += 2) prefs[(string)saved[i]] = saved[i + 1];
        File.WriteAllText(mPrefs, System.Text.Json.JsonSerializer.Serialize(prefs));
        // Everything the session will read is now on disk, so City must write the file before
        // Again builds the session.
        return Again();
    }

    /// <summary>The game started again on the same save, in the city.</summary>
    private Session Again()
    {
        // One frame runs before Main is requested and ten after; the facts assume the city is
        // standing once this returns.
        Session s = new Session(mPrefs);
        s.Run("frames 1");
        SceneManager.LoadScene("Main");
        s.Run("frames 10");
        return s;
    }

    /// <summary>The saved values of building <paramref name="id"/> in slot <paramref name="slot"/> of Area_00.</summary>
    private static object[] Placed(int slot, int id, int w, int l, int secondsLeft)
    {
        // The slot is padded to two digits, so slot 1 gives "AreaBuildingState_00_01_".
        string key = string.Format("AreaBuildingState_00_{0:00}_", slot);
        // The count is slot + 1, so concatenating Placed(0, …) and Placed(1, …) leaves the later
        // count, 2. A positive secondsLeft also marks the building as under construction, as with
        // the flower shop at 600 seconds.
        return new object[] { "AreaBuildingCount_00", slot + 1, key + "BuildingID", id, key + "PositionW", w, key + "PositionL", l,
            key + "IsBuilding", secondsLeft > 0 ? 1 : 0, key + "BuildingLastTime", secondsLeft };
    }

    /// <summary>Runs the commands (separated by ';'); each must find its button.</summary>
    private static void Do(Session s, string commands)
    {
        // Run returns null when a command succeeded. No text is trimmed, so commands must be
        // written without spaces around ';'. Facts that expect a button to be missing assert
        // NotNull on Run instead.
        foreach (string line in commands.Split(';')) Assert.Null(s.Run(line));
    }

    private static void Tap(Session s, string cell)
    {
        // Holds the finger two frames, then gives the game ten frames to react to the release.
        Do(s, "touch " + cell + ";frames 2;release;frames 10");
    }

    private static int Money() { return Player.GetInstance().GetMoney(); }

    private static bool Booted(string menu)
    {
        GARRILIX_Menu m = GUIManager.GetMenu<GARRILIX_Menu>(menu);
        // A menu counts as up only if it exists and reports itself booted.
        return m != null && m.IsBoot();
    }

    /// <summary>
    /// Slots of Area_00 in save order; a removed building leaves a null slot rather than shifting
    /// the rest.
    /// </summary>
    private static BuildingState[] Area0() { return Areas.GetAreaBuildings(0); }

    [Fact]
    public void TheMainMenuShowsTheCoinsSlidesItsSideMenuAndLeadsOn()
    {
        Session s = City();
        // This scene also brings up the map's main menu, which shows the seeded 50000 coins.
        SceneManager.LoadScene("Main_FromFriend");
        s.Run("frames 10");
        Assert.True(Booted("Menu_3DMapMain"));
        Assert.Contains("Coin: 50000", Session.Show());
        Menu_3DMapMain menu = GUIManager.GetMenu<Menu_3DMapMain>("Menu_3DMapMain");
        Transform side = menu.transform.Find("SideMenu");
        Do(s, "tap Button_MenuOpen;frames 10");
        Assert.True(menu.IsScrollButtonOpen());
        // The side menu sits at x 185 when open and goes back to 330 on the second tap.
        Assert.Equal(185f, side.localPosition.x);
        Do(s, "tap Button_MenuOpen;frames 10");
        Assert.Equal(330f, side.localPosition.x);

        // The shop's own view is written elsewhere; the city asks for it.
        Do(s, "tap Button_Shop;frames 10");
        GARRILIX_Menu shop = GUIManager.GetMenu<GARRILIX_Menu>("Menu_Shop");
        // The shop must boot exactly when its menu prefab can be loaded from Resources, and the
        // back tap is only tried when it exists.
        Assert.Equal(Resources.Load("Menus/Menu_Shop") != null, shop != null && shop.IsBoot());
        if (shop != null) Do(s, "tap Back;frames 10");
        Do(s, "tap Button_QuestMap");
        // Checks the name of the scene that was asked for, which changes as soon as the quest map
        // button is tapped.
        Assert.Equal("Quest", SceneManager.GetLoadSceneName());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void OneFingerTurnsTheCityAndTwoZoomIn()
    {
        Session s = City();
        Transform axis = GameObject.FindWithTag("CameraAxis").transform;
        // A 20 pixel drag with one finger turns the camera axis by 40 to 50 degrees around y.
        Do(s, "touch 100 600;move 110 600;move 120 600;release;wait 5");
        float turned = axis.localRotation.eulerAngles.y;
        Assert.InRange(turned, 40f, 50f);
        Assert.Same(Camera.main.transform.parent, axis.Find("MapMainCameraLocator"));

        // Two fingers start 100 pixels apart and spread to 110; after 60 frames the field of view
        // is 30 (checked to one decimal) and the turn is unchanged.
        Do(s, "touch 190 400 290 400;move 185 400 295 400;release;frames 60");
        Assert.Equal(30f, Camera.main.fieldOfView, 1);
        Assert.Equal(turned, axis.localRotation.eulerAngles.y);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ASignBuysItsAreaForThePriceOfTheNextArea()
    {
        Session s = City();
        GameObject sign = GameObject.Find("AreaPurchaseWindow_4");
        Assert.True(sign.active);
        // Area 0 is owned from the start, so its sign is hidden while area 4's sign shows.
        Assert.False(GameObject.Find("PurchaseDialogs").transform.Find("AreaPurchaseWindow_0").gameObject.active);
        // A drag that ends over the sign moves the camera and opens nothing.
        Do(s, "touch 240 300;frames 2;move 240 318;frames 2;release;frames 10");
        // Newlines in the expected message are written as backslash-n to match the text
        // Session.Show returns.
        Assert.DoesNotContain(string.Format(GameStrings.GetString("Message_ConfirmBuyArea"), 20000, "Station Square").Replace("\n", "\\n"), Session.Show());
        Tap(s, SIGN_4);
        // With one area owned the next costs 20000, so the tap on the sign asks 20000 for Station
        // Square.
        Assert.Contains(string.Format(GameStrings.GetString("Message_ConfirmBuyArea"), 20000, "Station Square").Replace("\n", "\\n"), Session.Show());
        Do(s, "tap Yes;frames 20");
        // 50000 − 20000 = 30000.
        Assert.Equal(30000, Money());
        Assert.True(Areas.GetAreaUnLockState(4));
        Assert.False(sign.active);
        Assert.False(GameObject.Find("Environment").transform.Find("Fence_04").gameObject.active);
        Assert.Contains("Message: " + string.Format(GameStrings.GetString("Message_BuyAreaDone"), "Station Square"), Session.Show());
        Do(s, "tap OK;frames 5;quit");

        // Restarting on the same save shows that the purchase and the coins were kept, and the
        // sign stays hidden.
        s = Again();
        Assert.True(Areas.GetAreaUnLockState(4));
        Assert.False(GameObject.Find("PurchaseDialogs").transform.Find("AreaPurchaseWindow_4").gameObject.active);
        Assert.Equal(30000, Money());
        // Two areas owned: the third costs 30000.
        Tap(s, SIGN_1);
        Assert.Contains(string.Format(GameStrings.GetString("Message_ConfirmBuyArea"), 30000, "Old Market").Replace("\n", "\\n"), Session.Show());
        // 30000 − 29000 leaves 1000, below the 30000 price, so Yes is refused and the coins stay
        // at 1000.
        Player.GetInstance().SubMoney(29000);
        Do(s, "tap Yes;frames 20");
        Assert.Contains("Message: " + GameStrings.GetString("Message_NotEnoughMoneyRealtor"), Session.Show());
        Assert.False(Areas.GetAreaUnLockState(1));
        Assert.Equal(1000, Money());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheRealtorUnlocksABuildingAndBuildsItWithCoins()
    {
        Session s = City();
        Do(s, "tap Button_Building;frames 10;tap ListItemButton_001;frames 10");
        Assert.Contains("UnlockPrice: 300", Session.Show());
        // Unlocking costs 300: 50000 − 300 = 49700, and the list then shows the 500 build price.
        Do(s, "tap UnlockMoney;frames 10");
        Assert.True(Buildings.GetBuilding(1).IsUnlocked());
        Assert.Equal(49700, Money());
        Assert.Contains("PriceMoney: 500", Session.Show());

        Do(s, "tap ListItemButton_001;frames 10;tap BuildMoney;frames 20");
        Assert.True(Booted("Menu_BuildingEdit"));
        Tap(s, CELL_2_2);
        Do(s, "tap Button_Yes;frames 2");
        // Building takes the 500: 49700 − 500 = 49200, and construction lasts 60 seconds.
        Assert.Equal(49200, Money());
        BuildingState built = Area0()[0];
        Assert.Equal((1, 2, 2), (built.mBuildingID, built.mPositionW, built.mPositionL));
        Assert.True(built.GetIsBuilding());
        Assert.Equal(60, built.GetLastSeconds());
        Assert.NotNull(built.GetUnderConstruction());
        Do(s, "tap Button_OK;frames 10");
        Assert.False(Booted("Menu_Building"));
        Assert.Contains("Coin: 49200", Session.Show());

        // Waiting 61 seconds passes the 60 second build time.
        Do(s, "wait 61");
        Assert.False(built.GetIsBuilding());
        // Saved by the autosave.
        Assert.Equal(1, PlayerPrefs.GetInt("AreaBuildingState_00_00_BuildingID"));

        // The second build lands on the cell touched too: the realtor, scaled to nothing behind the editor, takes no touch.
        Do(s, "tap Button_Building;frames 10;tap ListItemButton_001;frames 10;tap BuildMoney;frames 20");
        Tap(s, CELL_1_1);
        Do(s, "tap Button_Yes;frames 2");
        Assert.Equal((1, 1, 1), (Area0()[1].mBuildingID, Area0()[1].mPositionW, Area0()[1].mPositionL));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheRealtorUnlocksACarAndItsRowDropsThePrice()
    {
        Session s = City();
        // The car costs 500 to unlock, leaving 49500, and once owned its row shows no price.
        Do(s, "tap Button_Building;frames 10;tap Tab_AIObject;frames 10;tap ListItemButton_001;frames 10;tap UnlockMoney;frames 10");
        Assert.True(AIObjects.GetAIObject(1).IsUnlocked());
        Assert.Equal(49500, Money());
        Assert.Contains("PriceMoney: ----", Session.Show());
        // Owning the car puts a controller for it under the AI object root.
        Assert.NotNull(StageController.GetAIObjectRoot().GetComponentInChildren<AIObjectController>());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ANewlyBuildableBuildingOpensItsDialogAndIsBuiltWithDraftsWhereItFits()
    {
        // The cottage stands at (2,2) and the apartment (building 3) is unlocked.
        Session s = City(Placed(0, 1, 2, 2, 0).Concat(new object[] { "BuildingUnlock_003", 1 }).ToArray());
        // A battle brought the apartment's drafts; the quest map sends the player to the city.
        Buildings.UpdateBuildableFlags(false);
        Buildings.GetBuilding(3).AddDraftCount(5);
        Buildings.UpdateBuildableFlags(true);
        SceneManager.LoadScene("Main");
        s.Run("frames 30");
        Assert.True(Booted("Menu_Building") && Booted("Menu_BuildingDialog"));
        // 5 drafts in hand against 4 needed.
        Assert.Contains("Drafts: 5/4", Session.Show());
        Do(s, "tap BuildDraft;frames 20");
        // A 2x2 building over the cottage at (2,2), or past the edge, does not fit.
        foreach (string cell in new[] { CELL_1_1, CELL_9_9 })
        {
            Tap(s, cell);
            Assert.Contains("CastMessage: " + GameStrings.GetString("BuildMessage_DontPlacement"), Session.Show());
            // The Yes button cannot be found while the placement is refused.
            Assert.NotNull(s.Run("tap Button_Yes"));
        }
        Tap(s, CELL_4_4);
        Do(s, "tap Button_Yes;frames 2");
        // Building with drafts uses 4 of the 5 and no coins.
        Assert.Equal(1, Buildings.GetBuilding(3).GetDraftCount());
        Assert.Equal(50000, Money());
        Assert.Equal((3, 4, 4), (Area0()[1].mBuildingID, Area0()[1].mPositionW, Area0()[1].mPositionL));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheEditorFinishesMovesAndRemovesBuildings()
    {
        // Just the coins for the three edits.
        Session s = City(Placed(0, 1, 2, 2, 0).Concat(Placed(1, 2, 6, 6, 600)).Concat(new object[] { "Money", 525 }).ToArray());
        Do(s, "tap Button_Edit;frames 20");
        Assert.Contains("CastMessage: " + GameStrings.GetString("BuildMessage_SelectBuilding"), Session.Show());

        // Finish the flower shop (being built) at once: a quarter of its 800 coins.
        Tap(s, CELL_6_6);
        Do(s, "tap Button_Immediate;frames 2");
        // A quarter of 800 is 200; 525 − 200 = 325.
        Assert.Contains(string.Format(GameStrings.GetString("BuildMessage_Immediate"), 200), Session.Show());
        Do(s, "tap Button_Yes;frames 2");
        Assert.False(Area0()[1].GetIsBuilding());
        Assert.Equal(325, Money());

        // Move the cottage from (2,2) to (4,4) for a quarter of 500; (6,6) is taken.
        Tap(s, CELL_2_2);
        Do(s, "tap Button_Move;frames 2;tap Button_Yes;frames 2");
        Tap(s, CELL_6_6);
        // (6,6) is held by the flower shop, so no Yes is offered there.
        Assert.NotNull(s.Run("tap Button_Yes"));
        Tap(s, CELL_4_4);
        Do(s, "tap Button_Yes;frames 2");
        // A quarter of 500 is 125; 325 − 125 = 200.
        Assert.Equal(200, Money());
        BuildingState cottage = Area0().First(b => b != null && b.mBuildingID == 1);
        Assert.Equal((4, 4), (cottage.mPositionW, cottage.mPositionL));

        // Remove the flower shop for a quarter of 800.
        Tap(s, CELL_6_6);
        Do(s, "tap Button_Trash;frames 2");
        Assert.Contains(string.Format(GameStrings.GetString("BuildMessage_Delete"), 200), Session.Show());
        Do(s, "tap Button_Yes;frames 2");
        // The last 200 leaves exactly 0, and the shop's slot no longer holds building 2.
        Assert.Equal(0, Money());
        Assert.DoesNotContain(Area0(), b => b != null && b.mBuildingID == 2);
        Do(s, "tap Back;frames 10;quit");
        Assert.False(Booted("Menu_BuildingEdit"));
        // After the removal the saved count of Area_00 is 1.
        Assert.Equal(1, PlayerPrefs.GetInt("AreaBuildingCount_00"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BuildingsPastARemovedOneStandWhenTheCityIsBuiltAgain()
    {
        Session s = City(Placed(0, 1, 2, 2, 0).Concat(Placed(1, 2, 6, 6, 0)).ToArray());
        Do(s, "tap Button_Edit;frames 20");
        Tap(s, CELL_2_2);
        Do(s, "tap Button_Trash;frames 2;tap Button_Yes;frames 2;tap Back;frames 10");
        SceneManager.LoadScene("Main");
        s.Run("frames 10");
        // Slot 0 stays null after the reload while slot 1 still gets its object and its place on
        // the grid at (6,6).
        Assert.Null(Area0()[0]);
        Assert.True(Area0()[1].mBuilding != null);
        Assert.Same(Area0()[1], StageController.Get().GetAreaControllerByIndex(0).GetBuildingStateOnGrid(6, 6));

        // Built one a frame, the same.
        AreaController other = StageController.Get().GetAreaControllerByIndex(1);
        // The async build on another area is given a null first slot too; after three frames the
        // shop stands on (0,0).
        BuildingState shop = new BuildingState(2, 0, 0, Direction.NORTH);
        other.LoadAreaBuildingState(new BuildingState[] { null, shop });
        other.StartCoroutine(other.InstantiateAreaBuildingsAsync());
        s.Run("frames 3");
        Assert.Same(shop, other.GetBuildingStateOnGrid(0, 0));
        Assert.True(shop.mBuilding != null);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AnOwnedCarDrivesTheRoads()
    {
        // Car 01 is both unlocked and owned.
        Session s = City("AIObjectUnlock_01", 1, "AIObjectHave_01", 1);
        AIObjectController car = StageController.GetAIObjectRoot().GetComponentInChildren<AIObjectController>();
        HashSet<Vector3> seen = new HashSet<Vector3>();
        for (int i = 0; i < 60; i++)
        {
            s.Run("wait 1");
            seen.Add(car.transform.position);
            // In each of 60 seconds the car stays within 35 units on x and 20 on z; more than 50
            // distinct positions shows it kept moving.
            Assert.True(Mathf.Abs(car.transform.position.x) <= 35 && Mathf.Abs(car.transform.position.z) <= 20);
        }
        Assert.True(seen.Count > 50);

        // Every path a car can ask for is on the roads.
        int[][] map = (int[][])typeof(AIObjectController).GetField("CONNECT_MAP", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        // Points below 7 are junctions and the rest are ends numbered from 0: point(9, "E") gives
        // "E2" and point(3, "S") gives "J3".
        Func<int, string, string> point = (p, end) => p >= 7 ? end + (p - 7) : "J" + p;
        // The three start paths S0_J0, S1_J1 and S2_J2.
        for (int n = 0; n < 3; n++) Assert.NotNull(iTweenPath.GetPath("S" + n + "_J" + n));
        for (int c = 0; c < 7; c++)
        {
            foreach (int from in map[c])
            {
                // Each junction has a path out to every neighbour, e.g. junction 1 to end 8 is
                // "J1_E1".
                Assert.NotNull(iTweenPath.GetPath("J" + c + "_" + point(from, "E")));
                // Each way through a junction exists: entering junction 0 from junction 3 and
                // leaving to end 8 is "J3J0E1".
                foreach (int to in map[c].Where(t => t != from)) Assert.NotNull(iTweenPath.GetPath(point(from, "S") + "J" + c + point(to, "E")));
            }
        }

        // Refreshed, the owned car is made again under the same root.
        StageController.Get().UpdateAIObjectStatus();
        s.Run("frames 2");
        // Unity's == null is true for a destroyed object, so the old car is gone and a new one is
        // made.
        Assert.True(car == null);
        Assert.NotNull(StageController.GetAIObjectRoot().GetComponentInChildren<AIObjectController>());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AnOwnedHelicopterTurnsHalfRoundAndFliesBack()
    {
        // Helicopter 08 is both unlocked and owned.
        City("AIObjectUnlock_08", 1, "AIObjectHave_08", 1);
        Transform heli = StageController.GetAIObjectRoot().GetComponentInChildren<AIObjectController>().transform;
        Vector3 start = heli.localPosition;
        for (int i = 0; i < 700; i++)
        {
            Vector3 before = heli.localPosition;
            Engine.Frame();
            // While it flies it heads exactly the other way.
            if (heli.localPosition != before) Assert.Equal(180f, heli.localRotation.eulerAngles.y, 2);
        }
        Assert.True(heli.localPosition.z < start.z);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheLoginBonusOfANewDayIsPaidOnce()
    {
        // Last login a day ago with a streak of 1, so the second day's 200 coin bonus is shown.
        Session s = City("TimeStamp", DateTime.Now.AddDays(-1).ToString(CultureInfo.InvariantCulture), "Continuance", 1);
        Assert.True(Booted("Menu_DailyBonus"));
        Assert.Contains("DailyBonus_02: $200", Session.Show());
        // Three touches at the screen centre lead to the payment; a fourth closes the menu.
        for (int i = 0; i < 3; i++) Do(s, "touch 240 400;release;frames 15");
        Assert.Equal(50200, Money());
        Assert.Contains("Message: " + GameStrings.GetString("DailyBonusText_02"), Session.Show());
        Do(s, "touch 240 400;release;frames 15");
        Assert.False(Booted("Menu_DailyBonus"));
        // The bonus cannot boot again the same day, and the coins stay at 50200.
        Assert.False(DailyBonuses.TryBootDailyBonus());
        Assert.Equal(50200, Money());
        Assert.Empty(Engine.Errors);

        // Days missed: the streak starts again at the first day.
        s = City("TimeStamp", DateTime.Now.AddDays(-3).ToString(CultureInfo.InvariantCulture), "Continuance", 3);
        Assert.Contains("PrizeDisplayText: 100", Session.Show());
        for (int i = 0; i < 4; i++) Do(s, "touch 240 400;release;frames 15");
        Assert.Equal(50100, Money());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheCityIsUploadedToTheServer()
    {
        // A local server on a free port, stopped when the using block ends.
        using (GameServer server = new GameServer(GameServer.FreePort()))
        {
            server.Start();
            Session s = City(Placed(0, 4, 3, 1, 0));
            // The client is pointed at the local server and registers as "Mayor" before the upload
            // buttons are tapped.
            CommunicationManager.GetInstance().ServerURL = server.Address;
            CommunicationManager.Regist("Mayor");
            Do(s, "frames 3;tap Button_Upload;frames 10;tap Button_UploadCity;frames 20");
            Assert.Contains("Message: " + GameStrings.GetString("Communication_UploadCity_Succeeded"), Session.Show());

            // Fetches the player's own city back by user code; three frames let the reply arrive.
            CommunicationManager.GetFriendCity("Mayor", CommunicationManager.GetUserCode());
            s.Run("frames 3");
            // Area 0, slot 0 matches the seeded building 4 at (3,1).
            BuildingState got = CommunicationManager.GetCityData().GetBuildingStatus()[0][0];
            Assert.Equal((4, 3, 1), (got.mBuildingID, got.mPositionW, got.mPositionL));
            Assert.Empty(Engine.Errors);
        }
    }

    // ---------------------------------------------------------------- the rules

    [Fact]
    public void ABuildingFitsOnlyOnFreeSitesInsideTheArea()
    {
        City(Placed(0, 1, 2, 2, 0));
        AreaController area = StageController.Get().GetAreaControllerByIndex(0);
        area.SetActive(true);
        // Building 4 is chosen with the cottage at (2,2) in the area.
        area.SetSelectBuilding(4);
        // The office block takes 2x3 cells from the cursor.
        foreach ((int w, int l, bool fits) in new[] { (0, 0, true), (8, 7, true), (9, 0, false), (0, 8, false), (1, 0, false), (2, 3, true), (1, 1, false) })
        {
            area.SetCursorAt(w, l);
            Assert.True(fits == area.CanPutCurrentBuilding(), w + "," + l);
        }
        // Cells of a building being moved count as free.
        Area0()[0].SetMoving(true);
        Assert.True(area.CanPutCurrentBuilding());
        Area0()[0].SetMoving(false);

        area.SetCursorAt(5, 5);
        // At (5,5) the block covers W 5–6 and L 5–7, so (6,7) is inside it and (7,7) is not.
        area.PutCurrentBuilding(false);
        Assert.Same(Area0()[1], area.GetBuildingStateOnGrid(6, 7));
        // Nothing is in hand once it is put down: the building at the cursor can be picked up.
        Assert.Same(Area0()[1].mBuilding, area.GetBuildingOnCursor());
        Assert.Null(area.GetBuildingStateOnGrid(7, 7));
        area.SetSelectBuilding(1);
        // The cottage at (6,7) is blocked by the new building until TrashBuilding removes it and
        // frees the cells.
        area.SetCursorAt(6, 7);
        Assert.False(area.CanPutCurrentBuilding());
        Assert.True(area.TrashBuilding(Area0()[1].mBuilding));
        Assert.True(area.CanPutCurrentBuilding());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EditsCostAQuarterOfTheCoinsOrHalfTheDrafts()
    {
        // The apartment stands at (2,2) with 3 drafts in hand.
        Session s = City(Placed(0, 3, 2, 2, 0).Concat(new object[] { "BuildingDraft_003", 3 }).ToArray());
        Menu_BuildingEdit edit = GUIManager.PreLoadMenu<Menu_BuildingEdit>("Menu_BuildingEdit");
        edit.Setup(0, true);
        GUIManager.BootChildMenu(GUIManager.GetMenu<Menu_3DMapMain>("Menu_3DMapMain"), "Menu_BuildingEdit");
        s.Run("frames 20");
        Tap(s, CELL_2_2);
        Do(s, "tap Button_Trash;frames 2;tap Button_Yes;frames 2");
        // Removing it takes half of its 4 draft cost, 3 − 2 = 1, and no coins.
        Assert.Equal(1, Buildings.GetBuilding(3).GetDraftCount());
        Assert.Equal(50000, Money());
        Assert.Null(Area0()[0]);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheEditorsConfirmWindowChecksTheCostItShowsAndClosesOnYes()
    {
        // 600 coins: enough for the 500 removal, not for the 1500 move.
        Session s = City("Money", 600);
        Menu_BuildingEdit_SubWindow window = GUIManager.PreLoadMenu<Menu_BuildingEdit_SubWindow>("Menu_BuildingEdit_SubWindow");
        Menu_3DMapMain main = GUIManager.GetMenu<Menu_3DMapMain>("Menu_3DMapMain");
        // The flower shop (800 coins to build) is removed for the 500 shown.
        window.Setup(true, 2);
        GUIManager.BootChildMenu(main, "Menu_BuildingEdit_SubWindow");
        Do(s, "frames 10;tap Button_Trash;frames 10");
        Assert.Contains(string.Format(GameStrings.GetString("Message_BuildingTrashConfirm"), 500), Session.Show());
        Do(s, "tap Yes;frames 10");
        Assert.False(Booted("Menu_BuildingEdit_SubWindow"));
        // Yes closes the window and leaves the trash choice as its result.
        Assert.Equal(Menu_BuildingEdit_SubWindow.STATE_TRASH, window.GetControlResult());

        // The cottage (500 to build) is not moved for the 1500 shown.
        window.Setup(true, 1);
        GUIManager.BootChildMenu(main, "Menu_BuildingEdit_SubWindow");
        Do(s, "frames 10;tap Button_Move;frames 10;tap Yes;frames 10");
        Assert.Contains("Message: " + GameStrings.GetString("Message_NotEnoughMoney"), Session.Show());
        Do(s, "tap OK;frames 10");
        Assert.False(Booted("Menu_BuildingEdit_SubWindow"));
        // A refused move closes the window after OK with no choice recorded.
        Assert.Equal(Menu_BuildingEdit_SubWindow.STATE_NONE, window.GetControlResult());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheCityRoundTripsThroughItsJson()
    {
        // Areas 0 and 3 unlocked, two of car 02, and a second building in Area_00.
        City(Placed(0, 1, 2, 2, 0).Concat(Placed(1, 5, 6, 0, 0)).Concat(new object[] { "AreaUnlock_03", 1, "AIObjectHave_02", 2 }).ToArray());
        Area0()[1].mDirection = Direction.WEST;
        CityData mine = new CityData();
        mine.SetMyCityData();
        CityData got = new CityData();
        got.Decode(mine.Encode());
        // Six area flags come back, with only areas 0 and 3 set.
        Assert.Equal(new[] { true, false, false, true, false, false }, got.GetAreaStatus());
        // AI object 02 is read back at index 1.
        Assert.Equal(2, got.GetAIObjectStatus()[1]);
        BuildingState tower = got.GetBuildingStatus()[0][1];
        Assert.Equal((5, 6, 0, Direction.WEST), (tower.mBuildingID, tower.mPositionW, tower.mPositionL, tower.mDirection));
        // A slot past the saved buildings decodes with building ID 0.
        Assert.Equal(0, got.GetBuildingStatus()[0][2].mBuildingID);
    }
}
