/*
 * Checks the city's classes one at a time, outside any scene flow. Each test resets the game with
 * Play.Fresh and builds the GameObjects or loads the Buildings prefab it needs. It then drives
 * them through direct calls, SendMessage, and Engine touches, frames and seconds. The tests cover
 * the building table and per-building counts, the buildable flags, the construction countdown and
 * teardown, and a save and load done by hand with PlayerPrefs keys. They also cover the list maker
 * and the scroll, pinch and camera behaviours.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The rules of the city's building table, placed buildings, construction, lists, scroll, pinch and camera.</summary>
public class CityClassTests
{
    /// <summary>
    /// Placed on the same GameObject as the scroller, it records every OnScroll message, since
    /// SendMessage reaches any component there with that method name.
    /// </summary>
    private class ScrollReceiver : MonoBehaviour
    {
        public readonly List<Vector2> Got = new List<Vector2>();
        private void OnScroll(Vector2 v) { Got.Add(v); }
    }

    private static void LoadBuildings()
    {
        // The Buildings prefab is instantiated so the static Buildings lookups have the table to
        // read.
        Transform prefab = (Transform)Resources.Load("Systems/Buildings", typeof(Transform));
        Object.Instantiate(prefab);
    }

    [Fact]
    public void TableFromItsViewHasTheTutorialBuildingAndEveryType()
    {
        Play.Fresh();
        LoadBuildings();
        Building first = Buildings.GetBuilding(1);
        // The tutorial unlocks and builds building 1 with the 800 coins it gives, from the first tab.
        Assert.Equal(BuildingType.SMALL, first.Type);
        Assert.Equal(800, first.UnlockPrice + first.BulidPrice);
        Assert.Equal(1, first.Width * first.Length);
        // IDs 0 and 99 are not in the table, so the lookup gives null instead of throwing.
        Assert.Null(Buildings.GetBuilding(0));
        Assert.Null(Buildings.GetBuilding(99));
        foreach (BuildingType type in new[] { BuildingType.SMALL, BuildingType.MEDIUM, BuildingType.LARGE, BuildingType.SPECIAL })
        {
            Building[] ofType = Buildings.GetBuildingsByType(type);
            Assert.NotEmpty(ofType);
            Assert.All(ofType, b => Assert.Equal(type, b.Type));
        }
        Assert.Contains(Buildings.GetBuildings(), b => b.IsSendable());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void UnlockAndCountsStartEmptyAndStayInRange()
    {
        Play.Fresh();
        LoadBuildings();
        Building b = Buildings.GetBuilding(3);
        Assert.False(b.IsUnlocked());
        Assert.Equal(0, b.GetDraftCount());
        Assert.Equal(0, b.GetHaveCount());
        b.SetUnlocked(true);
        Assert.True(b.IsUnlocked());
        b.AddDraftCount(3);
        b.SubDraftCount(2);
        Assert.Equal(1, b.GetDraftCount());
        // Taking away more than is held stops at 0 rather than going negative.
        b.SubDraftCount(5);
        Assert.Equal(0, b.GetDraftCount());
        b.AddDraftCount(999);
        // Adding past the cap stops at DRAFT_COUNT_MAX.
        b.AddDraftCount(1);
        Assert.Equal(Building.DRAFT_COUNT_MAX, b.GetDraftCount());
        b.SetHaveCount(2);
        Assert.Equal(2, b.GetHaveCount());
    }

    [Fact]
    public void NewlyBuildableIsTheFirstThatReachedItsPapersDuringThePuzzle()
    {
        Play.Fresh();
        LoadBuildings();
        Building already = Buildings.GetBuilding(2);
        already.AddDraftCount(already.Papers);
        // Building 2 already has its papers before the puzzle check, so it is not counted as new.
        Buildings.UpdateBuildableFlags(false);
        Building reached = Buildings.GetBuilding(5);
        reached.AddDraftCount(reached.Papers);
        // Building 6 gets a single draft, which is short of its papers.
        Buildings.GetBuilding(6).AddDraftCount(1);
        Buildings.UpdateBuildableFlags(true);
        Assert.Equal(5, Buildings.GetNewBuildableID());
        Assert.True(Buildings.IsNewBuildableUnlock());
        // Unlocking the new building clears the unlock flag, while its ID stays until the refresh.
        reached.SetUnlocked(true);
        Assert.False(Buildings.IsNewBuildableUnlock());
        Buildings.RefreshBuildableID();
        Assert.Equal(0, Buildings.GetNewBuildableID());
        // Nothing new since the last check.
        Buildings.UpdateBuildableFlags(true);
        Assert.Equal(0, Buildings.GetNewBuildableID());
    }

    [Fact]
    public void ConstructionCountsDownOnTheGameClockAndFinishes()
    {
        Play.Fresh();
        BuildingState state = new BuildingState(1, 4, 5, Direction.SOUTH);
        BuildingUnderConstruction site = new GameObject("Site").AddComponent<BuildingUnderConstruction>();
        site.Setup(3, state, BuildingType.SMALL);
        Assert.True(state.GetIsBuilding());
        Assert.Equal(3, state.GetLastSeconds());
        Assert.Same(site, state.GetUnderConstruction());
        Engine.Seconds(1);
        Assert.Equal(2, state.GetLastSeconds());
        Assert.True(state.GetIsBuilding());
        Engine.Seconds(2.1f);
        Assert.False(state.GetIsBuilding());
        Assert.Equal(0, state.GetLastSeconds());
        // Assert.True with == is used because Unity's overloaded == reports a destroyed object as
        // null, while Assert.Null only checks the reference.
        Assert.True(state.GetUnderConstruction() == null);
        Assert.True(site == null);

        // Finished at once by the tutorial or the editor's "finish now".
        BuildingState other = new BuildingState(3, 0, 0, Direction.NORTH);
        BuildingUnderConstruction otherSite = new GameObject("Site2").AddComponent<BuildingUnderConstruction>();
        otherSite.Setup(600, other, BuildingType.MEDIUM);
        otherSite.SetForcedBuildingEnd();
        Assert.False(other.GetIsBuilding());
        // The forced end marks the state finished at once, but the site object only goes after a
        // frame.
        Engine.Frame();
        Assert.True(otherSite == null);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// SaveLoadManager does not compile on this branch yet, so the save and load are done here with
    /// its keys and arithmetic (SaveLoadManager.cs:258-267 and 353-372): the placement and the time
    /// left, less the time the game was away.
    /// </summary>
    [Fact]
    public void PlacementAndTimeLeftSurviveSaveAndLoad()
    {
        string prefs = Play.Fresh();
        BuildingState placed = new BuildingState(4, 6, 2, Direction.EAST);
        placed.SetIsBuilding(true);
        // 300 seconds left, minus the 20 that pass next, leaves 280 to save.
        placed.SetLastSeconds(300);
        Engine.Seconds(20);
        // With 2 and 0 the key is "AreaBuildingState_02_00".
        string key = string.Format("AreaBuildingState_{0:00}_{1:00}", 2, 0);
        PlayerPrefs.SetInt(key + "_BuildingID", placed.mBuildingID);
        PlayerPrefs.SetInt(key + "_PositionW", placed.mPositionW);
        PlayerPrefs.SetInt(key + "_PositionL", placed.mPositionL);
        PlayerPrefs.SetInt(key + "_Direction", (int)placed.mDirection);
        PlayerPrefs.SetInt(key + "_IsBuilding", placed.GetIsBuilding() ? 1 : 0);
        PlayerPrefs.SetInt(key + "_BuildingLastTime", placed.GetLastSeconds());
        PlayerPrefs.Save();

        Engine.Start(System.IO.Path.Combine(Play.Root, "002_part"), prefs);
        int awaySeconds = 120;
        BuildingState loaded = new BuildingState(PlayerPrefs.GetInt(key + "_BuildingID", 0),
            PlayerPrefs.GetInt(key + "_PositionW", 0), PlayerPrefs.GetInt(key + "_PositionL", 0),
            (Direction)PlayerPrefs.GetInt(key + "_Direction"));
        loaded.SetIsBuilding(PlayerPrefs.GetInt(key + "_IsBuilding") == 1);
        // The 120 seconds away come off the saved 280, leaving 160.
        loaded.SetLastSeconds(PlayerPrefs.GetInt(key + "_BuildingLastTime", 0) - awaySeconds);

        Assert.Equal(new[] { 4, 6, 2 }, new[] { loaded.mBuildingID, loaded.mPositionW, loaded.mPositionL });
        Assert.Equal(Direction.EAST, loaded.mDirection);
        Assert.True(loaded.GetIsBuilding());
        Assert.Equal(280 - 120, loaded.GetLastSeconds());
        Assert.False(loaded.IsMoving());
        // Changing the clone must not touch the loaded state, so Clone makes an independent copy.
        BuildingState copy = loaded.Clone();
        copy.mPositionW = 9;
        Assert.Equal(6, loaded.mPositionW);
    }

    [Fact]
    public void TrashingAStateRemovesItsModelAndSite()
    {
        Play.Fresh();
        BuildingState state = new BuildingState(1, 0, 0, Direction.NORTH);
        GameObject model = new GameObject("Model");
        state.mBuilding = model;
        BuildingUnderConstruction site = new GameObject("Site").AddComponent<BuildingUnderConstruction>();
        site.Setup(60, state, BuildingType.SMALL);
        state.SetMoving(true);
        // Trashing must also clear the moving flag and drop the model reference; the objects go
        // after the next frame.
        state.TrashBuildingState();
        Engine.Frame();
        Assert.True(model == null);
        Assert.True(site == null);
        Assert.Null(state.mBuilding);
        Assert.False(state.IsMoving());
    }

    [Fact]
    public void ListMakerMakesOneItemAtATimeAndScrollsWithinItsItems()
    {
        Play.Fresh();
        GameObject itemPrefab = new GameObject("Item");
        itemPrefab.active = false;
        GameObject listObject = new GameObject("List");
        // The list is kept inactive while its fields are set, since Unity holds Awake back on an
        // inactive object until it is activated.
        listObject.active = false;
        BuildingListMaker list = listObject.AddComponent<BuildingListMaker>();
        list.ListItemResource = itemPrefab.transform;
        list.PositionXInterval = 100;
        list.DisplayCount = 2;
        listObject.active = true;

        list.Initialize(4);
        List<Transform> made = new List<Transform>();
        // Each CreateListItem makes one item, and the generate count tracks how many have been
        // made.
        while (list.IsGenerating())
        {
            Assert.Equal(made.Count, list.GetCurrentGenerateCount());
            made.Add(list.CreateListItem());
        }
        Assert.Equal(4, made.Count);
        // Items are spaced PositionXInterval apart: item 3 sits at 3 x 100 = 300.
        Assert.Equal(300f, made[3].localPosition.x);
        Assert.Same(listObject.transform, made[3].parent);

        listObject.SendMessage("OnScroll", new Vector2(-500, 0));
        // Scrolling stops at the last page: 4 items with 2 shown give (4 - 2) x 100 = 200.
        Assert.Equal(-200f, listObject.transform.localPosition.x);
        listObject.SendMessage("OnScroll", new Vector2(900, 0));
        Assert.Equal(0f, listObject.transform.localPosition.x);

        list.Initialize(2);
        list.CreateListItem();
        // Terminate(true) stops generating and removes the items after the next frame.
        list.Terminate(true);
        Assert.False(list.IsGenerating());
        Engine.Frame();
        Assert.True(made[0] == null);
        Assert.Equal(0, listObject.transform.childCount);
    }

    [Fact]
    public void ScreenScrollSendsTheFlickAsAVectorUntilTheFingerBelongsElsewhere()
    {
        Play.Fresh();
        // Touches reach ScreenScroll through this input manager.
        new GameObject("Input").AddComponent<EL_InputManager>();
        GameObject map = new GameObject("Map");
        ScreenScroll scroll = map.AddComponent<ScreenScroll>();
        ScrollReceiver got = map.AddComponent<ScrollReceiver>();
        Engine.Touch(new Vector2(200, 100)); Engine.Flush();
        Engine.Move(new Vector2(230, 90)); Engine.Flush();
        Engine.Release(); Engine.Frames(3);
        Assert.NotEmpty(got.Got);
        Assert.True(got.Got[got.Got.Count - 1].x > 0f);
        // The flick moved +30 in x and -10 in y, and the sent vector keeps those signs.
        Assert.True(got.Got[got.Got.Count - 1].y < 0f);

        // With the scroll inactive, neither idle frames nor a new flick send anything.
        scroll.ScrollActive(false);
        got.Got.Clear();
        Engine.Frames(3);
        Assert.Empty(got.Got);
        Engine.Touch(new Vector2(200, 100)); Engine.Flush();
        Engine.Move(new Vector2(260, 100)); Engine.Flush();
        Engine.Release(); Engine.Frames(3);
        Assert.Empty(got.Got);

        scroll.ScrollActive(true);
        // Setting Enable to false also blocks the flick, even while the scroll is active.
        scroll.Enable = false;
        Engine.Touch(new Vector2(200, 100)); Engine.Flush();
        Engine.Move(new Vector2(260, 100)); Engine.Flush();
        Engine.Release(); Engine.Frames(3);
        Assert.Empty(got.Got);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PinchZoomsTheCityCameraUnlessDisabled()
    {
        Play.Fresh();
        GameObject cameraObject = new GameObject("Main Camera");
        cameraObject.tag = "MainCamera";
        Camera camera = cameraObject.AddComponent<Camera>();
        ScreenPinch pinch = new GameObject("ScreenPinch").AddComponent<ScreenPinch>();
        pinch.ScaleMax = 2f;
        Engine.Touch(new Vector2(100, 100), new Vector2(120, 100)); Engine.Flush();
        // The two fingers spread from 20 apart to 400 apart.
        Engine.Move(new Vector2(0, 100), new Vector2(400, 100)); Engine.Flush();
        Engine.Frames(60);
        // No city camera axis in this scene: the camera is left alone.
        Assert.Equal(60f, camera.fieldOfView);

        new GameObject("CameraLocatorAxis").tag = "CameraAxis";
        // Once the CameraAxis object exists, the held pinch zooms to ScaleMax: 60 / 2 = 30.
        Engine.Frame();
        Assert.Equal(30f, camera.fieldOfView, 1);
        // While disabled, pinching in leaves the field of view at 30.
        pinch.Enable = false;
        Engine.Move(new Vector2(190, 100), new Vector2(210, 100)); Engine.Flush();
        Engine.Frames(60);
        Assert.Equal(30f, camera.fieldOfView, 1);
        pinch.Enable = true;
        Engine.Move(new Vector2(150, 100), new Vector2(250, 100)); Engine.Flush();
        Engine.Move(new Vector2(190, 100), new Vector2(210, 100)); Engine.Flush();
        // Pinching in from 100 apart to 20 apart returns the field of view to 60.
        Engine.Frames(60);
        Assert.Equal(60f, camera.fieldOfView, 1);
    }

    [Fact]
    public void TransporterIsEnabledWhileMovingAndThenFollowsItsTarget()
    {
        Play.Fresh();
        GameObject cameraObject = new GameObject("Main Camera");
        CameraTransporter transporter = cameraObject.AddComponent<CameraTransporter>();
        // The transporter stays disabled until Transporting is called.
        Assert.False(transporter.enabled);
        GameObject axis = new GameObject("Axis");
        GameObject locator = new GameObject("Locator");
        locator.transform.parent = axis.transform;
        locator.transform.localPosition = new Vector3(0, 21, -30.5f);

        transporter.Transporting(locator.transform);
        Assert.True(transporter.enabled);
        Engine.Frames(5);
        Assert.True(transporter.enabled);
        Engine.Seconds(transporter.TransportSeconds);
        Assert.False(transporter.enabled);
        // When the move ends, the camera is made a child of the locator at its world position, so
        // it follows the axis.
        Assert.Same(locator.transform, cameraObject.transform.parent);
        Assert.True(cameraObject.transform.position == new Vector3(0, 21, -30.5f));
        axis.transform.localPosition = new Vector3(10, 0, 0);
        Assert.True(cameraObject.transform.position == new Vector3(10, 21, -30.5f));
    }

    [Fact]
    public void CameraManagerTurnsTheAxisWithTheFlickUntilDisabled()
    {
        Play.Fresh();
        GameObject axis = new GameObject("CameraLocatorAxis");
        axis.tag = "CameraAxis";
        GameObject user = new GameObject("UserController");
        CameraManager manager = user.AddComponent<CameraManager>();
        manager.RotateMagnification = 0.5f;
        Engine.Frame();
        user.SendMessage("OnScroll", new Vector2(20, 0));
        // The scroll's x times RotateMagnification gives the turn: 20 x 0.5 = 10 degrees.
        Assert.Equal(10f, axis.transform.localRotation.eulerAngles.y, 2);
        manager.SetEnable(false);
        user.SendMessage("OnScroll", new Vector2(20, 0));
        Assert.Equal(10f, axis.transform.localRotation.eulerAngles.y, 2);
        manager.SetEnable(true);
        user.SendMessage("OnScroll", new Vector2(-40, 0));
        // -40 x 0.5 = -20 takes 10 degrees to -10, which reads as 350.
        Assert.Equal(350f, axis.transform.localRotation.eulerAngles.y, 2);
    }
}
