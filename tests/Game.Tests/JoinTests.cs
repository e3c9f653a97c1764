/*
 * Tests the GARRILIX menu, dialog and button classes working together, plus the EL_ id table, XML
 * import and purchase manager. Every test except the id-table one starts from Play.Fresh, so
 * engine state and prefs come from a new file. Dialog and menu tests send their transition
 * messages to a Resume component, button tests route taps to a Pressed controller, and both log
 * what arrives in order. Frames are stepped with Engine.Frame or Engine.Frames before each log is
 * compared, and the table and purchase tests check rules on return values directly.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The framework jobs that needed the two parts joined: menus, dialogs, routing, tables, import, billing gate.</summary>
public class JoinTests
{
    /// <summary>
    /// Logs each menu and dialog callback it receives, in arrival order; the methods are private
    /// and no shown code calls them, so they are reached by message name.
    /// </summary>
    private class Resume : MonoBehaviour
    {
        /// <summary>
        /// Tests compare the whole list with Assert.Equal, so an extra, missing or reordered
        /// callback fails the test.
        /// </summary>
        public readonly List<string> Got = new List<string>();
        private void OnBringIn(GARRILIX_Menu m) { Got.Add("OnBringIn"); }
        private void OnBringInFinish(GARRILIX_Menu m) { Got.Add("OnBringInFinish"); }
        private void OnDismiss(GARRILIX_Menu m) { Got.Add("OnDismiss"); }
        private void OnDismissFinish(GARRILIX_Menu m) { Got.Add("OnDismissFinish"); }
        /// <summary>
        /// Appends GetResult so the log also shows the value the dialog held when it finished, for
        /// example "OnDialogFinish 3" after No is tapped in the two-button setup below.
        /// </summary>
        private void OnDialogFinish(GARRILIX_Dialog d) { Got.Add("OnDialogFinish " + d.GetResult()); }
    }

    /// <summary>
    /// A controller that logs each button press handed to it instead of acting on it.
    /// </summary>
    private class Pressed : GARRILIX_Controller
    {
        public readonly List<string> Got = new List<string>();
        public override void OnButtonPressed(GARRILIX_ButtonAction iButton)
        {
            GARRILIX_ButtonGroup group = iButton as GARRILIX_ButtonGroup;
            // A ButtonGroup is logged with the caller that forwarded the press, a plain button by
            // its name only, so "Group via Inner" proves a tap on Inner reached the controller
            // through its parent group.
            Got.Add(iButton.name + (group != null ? " via " + group.GetCaller().name : ""));
        }
    }

    [Fact]
    public void DialogBringsInItsButtonsAndReportsTheTappedOne()
    {
        Play.Fresh();
        // The prefab is loaded as a Transform and instantiated, then the dialog component is taken
        // from the copy.
        Transform prefab = (Transform)Resources.Load("Menus/CommonDialog", typeof(Transform));
        GARRILIX_Dialog dialog = ((Transform)Object.Instantiate(prefab)).GetComponent<GARRILIX_Dialog>();
        Resume resume = new GameObject("Resume").AddComponent<Resume>();
        // One frame lets the new instance run its start-up; until Boot is called the dialog stays
        // inactive.
        Engine.Frame();
        Assert.False(dialog.gameObject.active);
        // With 2 as the second argument, Locator_2b/No is shown and Buttons/OK hidden; the third
        // argument, 3, is what GetResult returns after No is tapped.
        Assert.True(dialog.SetUp("Quit?", 2, 3));
        // Boot names the object that receives the bring-in, dismiss and finish messages; ten
        // frames let the bring-in transition complete.
        dialog.Boot(resume.gameObject);
        Engine.Frames(10);
        Assert.Equal("Quit?", dialog.Message.Text);
        Assert.True(dialog.transform.Find("Locator_2b/No").gameObject.active);
        Assert.False(dialog.transform.Find("Buttons/OK").gameObject.active);
        // SetUp with a zero argument on the dialog that is already up returns false and does not
        // replace the message.
        Assert.False(dialog.SetUp("Again?", 0));
        // Tap returns false for OK because that button is inactive in this layout, and true for
        // the visible No.
        Assert.False(GuiDriver.Tap("OK"));
        Assert.True(GuiDriver.Tap("No"));
        Engine.Frames(10);
        // OnDialogFinish comes only after both dismiss messages, and it carries result 3.
        Assert.Equal(new[] { "OnBringIn", "OnBringInFinish", "OnDismiss", "OnDismissFinish", "OnDialogFinish 3" }, resume.Got);
        Assert.Equal(3, dialog.GetResult());
        // After finishing, the dialog is inactive again and no longer reports itself booted.
        Assert.False(dialog.gameObject.active);
        Assert.False(dialog.IsBoot());
    }

    [Fact]
    public void ButtonsReachTheNearestControllerAndGroupsPassTheirCaller()
    {
        Play.Fresh();
        // Every object is created inactive and parented first, and SetActiveRecursively at the end
        // wakes the whole tree at once, so each component starts with its parent chain already in
        // place.
        GameObject root = new GameObject("Root");
        root.active = false;
        Pressed controller = root.AddComponent<Pressed>();
        GameObject group = new GameObject("Group");
        group.active = false;
        // The group has its own collider and is Inner's parent; the press on Inner is expected to
        // arrive at the controller as the group, with Inner as caller.
        group.AddComponent<GARRILIX_ButtonGroup>();
        group.AddComponent<BoxCollider>();
        group.transform.parent = root.transform;
        GameObject inner = new GameObject("Inner");
        inner.active = false;
        inner.AddComponent<GARRILIX_Button>();
        inner.AddComponent<BoxCollider>();
        inner.transform.parent = group.transform;
        GameObject plain = new GameObject("Plain");
        plain.active = false;
        plain.AddComponent<GARRILIX_Button>();
        plain.AddComponent<BoxCollider>();
        plain.transform.parent = root.transform;
        root.SetActiveRecursively(true);
        Assert.True(GuiDriver.Tap("Inner"));
        Assert.True(GuiDriver.Tap("Plain"));
        // SetControl(false) disables the button: the next tap on it returns false and adds nothing
        // to the log.
        plain.GetComponent<GARRILIX_Button>().SetControl(false);
        Assert.False(GuiDriver.Tap("Plain"));
        Engine.Frame();
        // Only two entries: the tap on the disabled button logged nothing, even after a frame.
        Assert.Equal(new[] { "Group via Inner", "Plain" }, controller.Got);
    }

    [Fact]
    public void BackButtonTerminatesItsMenu()
    {
        Play.Fresh();
        GameObject menuObject = new GameObject("Menu");
        menuObject.active = false;
        GARRILIX_Menu menu = menuObject.AddComponent<GARRILIX_Menu>();
        GameObject back = new GameObject("Back");
        back.active = false;
        // Type BACK makes tapping this button terminate the menu that contains it.
        back.AddComponent<GARRILIX_Button>().Type = GARRILIX_ButtonAction.SystemType.BACK;
        back.AddComponent<BoxCollider>();
        back.transform.parent = menuObject.transform;
        menuObject.SetActiveRecursively(true);
        Resume resume = new GameObject("Resume").AddComponent<Resume>();
        // A menu active from the start reports IsBoot after two frames without an explicit Boot
        // call.
        Engine.Frames(2);
        Assert.True(menu.IsBoot());
        // Terminate sends OnDismiss and OnDismissFinish to the given object; the later Boot sends
        // the bring-in pair to it.
        menu.Terminate(resume.gameObject);
        Engine.Frames(10);
        Assert.False(menu.IsBoot());
        menu.Boot(resume.gameObject);
        Engine.Frames(10);
        // The tap on the BACK button ends the menu the same way Terminate did, adding the second
        // dismiss pair to the log.
        Assert.True(GuiDriver.Tap("Back"));
        Engine.Frames(10);
        Assert.False(menu.IsBoot());
        Assert.Equal(new[] { "OnDismiss", "OnDismissFinish", "OnBringIn", "OnBringInFinish", "OnDismiss", "OnDismissFinish" }, resume.Got);
    }

    [Fact]
    public void IdTableDropsInvalidAndDuplicateIds()
    {
        // Entries are id 1, id 0, a repeat of id 1, and id 2.
        Item[] items =
        {
            new Item { ID = 1, Name = "first" }, new Item { ID = 0, Name = "invalid" },
            new Item { ID = 1, Name = "again" }, new Item { ID = 2, Name = "second" },
        };
        // The map drops id 0 and keeps only the first item for a repeated id, so 2 entries remain,
        // id 1 still gives "first", and ids 0 and 7 give null.
        EL_IDMap<int, Item> map = new EL_IDMap<int, Item>(items);
        Assert.Equal(2, map.Count);
        Assert.Equal("first", map.Get(1).Name);
        Assert.Null(map.Get(0));
        Assert.Null(map.Get(7));
    }

    [Fact]
    public void XmlImportFillsATableAndItsRows()
    {
        Play.Fresh();
        GameObject go = new GameObject("Drafts");
        // Import runs while the object is inactive; the static getters are queried only after it
        // is activated.
        go.active = false;
        DraftPackageTable table = go.AddComponent<DraftPackageTable>();
        EL_XMLImportUtility.Import(table, "<DraftPackageTable><DraftPackageList>" +
            "<DraftPackage><ID>1</ID><DraftPairList><DraftPair><DraftID>5</DraftID><Incidence>1</Incidence></DraftPair></DraftPairList></DraftPackage>" +
            "<DraftPackage><ID>2</ID><DraftPairList><DraftPair><DraftID>6</DraftID><Incidence>0</Incidence></DraftPair>" +
            "<DraftPair><DraftID>7</DraftID><Incidence>3</Incidence></DraftPair></DraftPairList></DraftPackage>" +
            "</DraftPackageList></DraftPackageTable>");
        go.active = true;
        Assert.Equal(2, DraftPackageTable.GetDraftPackageCount());
        // Package 1 has only DraftID 5; in package 2 DraftID 6 has Incidence 0, so 7, the only
        // pair with a nonzero Incidence, is the draft returned.
        Assert.Equal(5, DraftPackageTable.GetDraftPackage(1).GetDraft());
        Assert.Equal(7, DraftPackageTable.GetDraftPackage(2).GetDraft());
        // An id absent from the XML gives null.
        Assert.Null(DraftPackageTable.GetDraftPackage(3));
    }

    [Fact]
    public void PurchaseManagerRefusesUntilEnabledAndSupportedAndARequestEndsCancelled()
    {
        Play.Fresh();
        EL_PurchaseManager manager = new GameObject("EL_PurchaseManager").AddComponent<EL_PurchaseManager>();
        // Before SetEnable(true), any request is refused.
        Assert.False(manager.RequestPurchase("coin_01"));
        manager.SetEnable(true);
        Assert.True(manager.Is());
        // Registration starts at once, but IsPurchase stays false until the next frame and a
        // request in between is refused.
        Assert.True(manager.RegisterProductBegin());
        Assert.False(manager.IsPurchase());
        Assert.False(manager.RequestPurchase("coin_01"));
        Engine.Frame();
        Assert.True(manager.IsPurchase());
        // A request sets the purchasing flag; one frame later the process has ended and purchasing
        // is still possible.
        Assert.True(manager.RequestPurchase("coin_01"));
        Assert.True(manager.IsPurchasingProcess());
        Engine.Frame();
        Assert.False(manager.IsPurchasingProcess());
        Assert.True(manager.IsPurchase());
        // Disabling turns Is and IsPurchase false and refuses requests again.
        manager.SetEnable(false);
        Assert.False(manager.Is());
        Assert.False(manager.IsPurchase());
        Assert.False(manager.RequestPurchase("coin_01"));
        // None of these steps may log to Engine.Errors.
        Assert.Empty(Engine.Errors);
    }
}
