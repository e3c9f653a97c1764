/*
 * Drives the social menus end to end. Each test starts a GameServer on a free port, creates
 * players as temporary prefs files and starts the game as one of them with Become. It then issues
 * host commands through Do and checks the rendered screen with Sees and Misses, and the managers'
 * state directly. Players who only need to exist on the server are made by posting forms straight
 * to it with Ask; the uuid field names the sending phone, and the JSON answer is read for result
 * or other fields. Become quits any running game first, so a switch of player sees the server
 * state the previous one left.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// The social jobs as the host runs them: the friend hub booted after the title (as the quest map's
/// Friend button boots it), the older friend menus, the present menu and the friend city's menu,
/// against the server stand-in. Each player is a prefs file; other players that only need to be on
/// the server are another phone's requests, sent straight to it.
/// </summary>
public class FriendTests : IDisposable
{
    /// <summary>
    /// One client serves every test instance, and Ask blocks on its tasks with .Result.
    /// </summary>
    private static readonly HttpClient sHttp = new HttpClient();
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own server on a free port
    /// and its own list of player files.
    /// </summary>
    private readonly GameServer mServer = new GameServer(GameServer.FreePort());
    private readonly List<string> mFiles = new List<string>();
    /// <summary>
    /// The running game; it stays null until the first Become.
    /// </summary>
    private Session mSession;

    public FriendTests() { mServer.Start(); }

    public void Dispose()
    {
        // Engine settings are cleared before the server stops, and afterwards every prefs file
        // NewPlayer created is deleted.
        Engine.Settings.Clear();
        mServer.Dispose();
        foreach (string f in mFiles) File.Delete(f);
    }

    /// <summary>A new player's prefs file, past the tutorial so that every button answers.</summary>
    private string NewPlayer()
    {
        // A GUID in the name keeps each player's file apart from those of every other test.
        string prefs = Path.Combine(Path.GetTempPath(), "friend-test-" + Guid.NewGuid().ToString("N") + ".prefs");
        File.WriteAllText(prefs, "{\"IsTutorialFinish\":1}");
        mFiles.Add(prefs);
        return prefs;
    }

    /// <summary>Starts the game as this player (signed in to Facebook when given an ID), up to the title.</summary>
    private void Become(string prefs, string facebookID = null, string facebookFriends = null)
    {
        Dictionary<string, string> settings = new Dictionary<string, string>();
        if (facebookID != null) settings["facebook-id"] = facebookID;
        if (facebookFriends != null) settings["facebook-friends"] = facebookFriends;
        // Only one game runs at a time: the previous one is quit before the next player starts,
        // and whatever it sent stays on the server.
        if (mSession != null) Engine.Quit();
        mSession = new Session(prefs, settings);
        // Points the manager at this test's server before the 14 seconds of play are run.
        CommunicationManager.GetInstance().ServerURL = mServer.Address;
        Do("wait 14");
    }

    /// <summary>A player registered through the manager (the dialog is the registration job's).</summary>
    private string Registered(string prefs, string nickname)
    {
        Become(prefs);
        Assert.True(CommunicationManager.Regist(nickname));
        // The two frames let the registration's answer arrive before the user code is read.
        Do("frames 2");
        return CommunicationManager.GetUserCode();
    }

    /// <summary>Host commands; a tap or a keyboard entry is followed by two seconds of play.</summary>
    private void Do(params string[] commands)
    {
        foreach (string c in commands)
        {
            // Run answers null when a command succeeds and a message when it cannot be carried
            // out, which the invite-code test relies on when it expects a refused tap.
            Assert.Null(mSession.Run(c));
            if (c.StartsWith("tap ") || c.StartsWith("type ")) mSession.Run("wait 2");
        }
        // Engine.Errors must still be empty after the whole batch, so any error logged along the
        // way fails the test.
        Assert.Empty(Engine.Errors);
    }

    private void Hub()
    {
        Assert.True(GUIManager.BootMenu(null, "Menu_FriendRoot"));
        Do("wait 2");
    }

    /// <summary>
    /// Expected texts are built from the game's own string table, so the checks follow whatever
    /// each key's text and its format slots hold.
    /// </summary>
    private static string T(string key, params object[] args) { return string.Format(GameStrings.GetString(key), args); }

    private static void Sees(params string[] texts)
    {
        // Checks for substrings in the whole rendered screen text, which the tests read in the
        // form "Name: text".
        string screen = Session.Show();
        foreach (string t in texts) Assert.Contains(t, screen);
    }

    /// <summary>Keeps a request of its own in the manager's line every frame, as a busy line would.</summary>
    private class BusyLine : MonoBehaviour
    {
        private void Update() { CommunicationManager.GetFriendList(); }
    }

    private static void Misses(string text) { Assert.DoesNotContain(text, Session.Show()); }

    private static int Money() { return Player.GetInstance().GetMoney(); }

    /// <summary>Another phone's request, straight to the server; uuid names that phone.</summary>
    private JsonElement Ask(string request, string uuid, params string[] fields)
    {
        Dictionary<string, string> form = new Dictionary<string, string> { { "uuid", uuid } };
        // Fields come in name and value pairs; a trailing name without a value is dropped by the i
        // + 1 bound.
        for (int i = 0; i + 1 < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
        HttpResponseMessage answer = sHttp.PostAsync(mServer.Address + request, new FormUrlEncodedContent(form)).Result;
        return JsonDocument.Parse(answer.Content.ReadAsStringAsync().Result).RootElement;
    }

    /// <summary>
    /// The nickname also serves as that phone's uuid, so later Ask and Result calls name a player
    /// by nickname.
    /// </summary>
    private string Other(string nickname) { return Ask("Regist", nickname, "nickname", nickname).GetProperty("userCode").GetString(); }

    /// <summary>Another phone's new player, who asks this user code for friendship.</summary>
    private void NewAsker(string nickname, string userCode)
    {
        Other(nickname);
        // Throughout these tests, 0 is the server's result for an accepted request.
        Assert.Equal(0, Result("RequestFriend", nickname, userCode));
    }

    private int Result(string request, string uuid, string userCode) { return Ask(request, uuid, "userCode", userCode).GetProperty("result").GetInt32(); }

    /// <summary>Two game players who are friends: a asked, b approved.</summary>
    private void Befriend(string a, string aCode, string b, string bCode)
    {
        // Order matters: a's request must reach the server before b can approve it, and the game
        // is left running as b.
        Become(a);
        Assert.True(CommunicationManager.RequestFriend(bCode));
        Do("frames 2");
        Become(b);
        Assert.True(CommunicationManager.ApproveFriend(aCode));
        Do("frames 2");
    }

    /// <summary>
    /// The Friend scene's part, which is not in these views: a bare stage (the city not built) and
    /// the scene's root menu as SceneManager boots it; then the cars crashed, as UserController
    /// reports each tapped car.
    /// </summary>
    private void FriendCity(int crashes)
    {
        Do("wait 10");
        Assert.Equal("Friend", Application.loadedLevelName);
        Assert.True(GUIManager.GetMenu<Menu_FriendCity>("Menu_FriendCity").IsBoot());
        for (int i = 0; i < crashes; i++)
        {
            // Picks the first object that is both tagged and layered as an AI object, so each pass
            // taps the first such car found.
            GameObject car = Array.Find(GameObject.FindGameObjectsWithTag(Game.TAG_AIOBJECT), c => c.layer == Game.LAYER_AIOBJECT);
            Vector2 p = OnScreen(car.transform.Find("Model").position);
            Do(FormattableString.Invariant($"touch {p.x} {p.y}"), "release", "frames 2");
        }
        Do("wait 2");
    }

    /// <summary>Where the city camera shows a point, in screen pixels.</summary>
    private static Vector2 OnScreen(Vector3 world)
    {
        Transform cam = Camera.main.transform;
        Vector3 d = world - cam.position;
        // h is the tangent of half the vertical field of view, since fieldOfView degrees times pi
        // / 360 is half the angle in radians.
        float h = (float)Math.Tan(Camera.main.fieldOfView * Math.PI / 360.0);
        float z = Vector3.Dot(d, cam.forward);
        // Projects onto a 480 by 800 screen, with 0.6 as the width-to-height ratio. A point
        // straight ahead of the camera has zero right and up parts, so it lands at (240, 400), the
        // centre.
        return new Vector2((Vector3.Dot(d, cam.right) / z / (h * 0.6f) + 1f) * 240f, (Vector3.Dot(d, cam.up) / z / h + 1f) * 400f);
    }

    [Fact]
    public void RegisteringRefusesEmptyBadLongAndTakenNicknames()
    {
        // Bob is registered first, so the later attempt with that name is refused as taken.
        Other("Bob");
        string a = NewPlayer();
        Become(a);
        Hub();
        Sees(T("Menu_RegistDialog_RegisterUserMessage"));
        Do("tap Button_Regist");
        Sees(T("Communication_RegisterUser_NicknameNoInput"));
        Do("tap OK", "tap NickNameWindow", "type Bob!");
        Sees(T("Communication_RegisterUser_NicknameInvalidCharacter"));
        // ThirteenChars has 13 characters and draws the over-count refusal, while the exclamation
        // mark in Bob! draws the invalid-character one.
        Do("tap OK", "tap NickNameWindow", "type ThirteenChars");
        Sees(T("Communication_RegisterUser_NicknameOverCount"));
        Do("tap OK", "tap NickNameWindow", "type Bob", "tap Button_Regist");
        // The refused name stays in the field, and the player is still unregistered.
        Sees("NickName: Bob", T("Communication_RegisterUser_NicknameOverlap"));
        Assert.False(CommunicationManager.IsRegister());
        Do("tap OK", "tap NickNameWindow", "type Alice", "tap Button_Regist");
        Sees(T("Communication_RegisterUser_Succeeded"));
        Do("tap OK");
        Assert.Equal("Alice", CommunicationManager.GetNickname());
        Assert.Equal(0, CommunicationManager.IsValidUserCode(CommunicationManager.GetUserCode()));
        Sees("Notices: Notices");
        Assert.False(GUIManager.GetMenu<Menu_RegistDialog>("Menu_RegistDialog").IsBoot());

        // Started again from the same prefs file, the hub never loads the registration dialog at
        // all, so GetMenu finds nothing.
        Become(a);
        Hub();
        Assert.Null(GUIManager.GetMenu<Menu_RegistDialog>("Menu_RegistDialog"));
    }

    [Fact]
    public void TheFriendListShowsFriendsWithTheCount()
    {
        string a = NewPlayer(), b = NewPlayer();
        string aCode = Registered(a, "Alice"), bCode = Registered(b, "Bob");
        // Befriend leaves the game running as Bob, so the hub below is Bob's, and its one friend
        // is Alice.
        Befriend(a, aCode, b, bCode);
        Hub();
        // The list fetched after the notices is the one kept.
        Assert.Equal(aCode, Assert.Single(GUIManager.GetMenu<Menu_FriendRoot>("Menu_FriendRoot").FriendListSection.GetStoredFriendList()).UserCode);
        Do("tap FriendList");
        Sees("Friends: Friends", "Information: Alice", "Current: 1", "Max: 80");
        Assert.Contains("TownButton", Session.Show());
        // An accepted friend offers a visit but no accept button.
        Misses("AcceptButton");

        // A removal that cannot be sent while another request holds the line leaves the list usable.
        GameObject busy = new GameObject("BusyLine");
        busy.AddComponent<BusyLine>();
        Do("tap DeleteButton", "tap Yes");
        UnityEngine.Object.Destroy(busy);
        // With the BusyLine gone, the same button asks again and the removal goes through.
        Do("tap DeleteButton");
        Sees(T("Menu_FriendSection_DissolveConfirm", "Alice"));
        Do("tap Yes");
        Sees(T("Communication_FriendList_RemoveSucceeded", "Alice"), "Current: 0");
    }

    [Fact]
    public void RequestsInAndOutShowUnderRequests()
    {
        string a = NewPlayer();
        string aCode = Registered(a, "Alice");
        string bCode = Other("Bob");
        // Bob asks Alice and Alice asks Carol: one incoming and one outgoing request, and neither
        // is a friend yet, hence the count of 0.
        Assert.Equal(0, Result("RequestFriend", "Bob", aCode));
        Assert.True(CommunicationManager.RequestFriend(Other("Carol")));
        Do("frames 2");
        Hub();
        Do("tap Invite");
        Sees("Requests: Friend requests", "Information: Bob", "Information: Carol", "Current: 0");
        // Filtering on PENDING keeps only Bob's request, so PENDING is the state of a request made
        // to this player.
        Friend[] shown = Menu_FriendRoot.FilteringFriendList(GUIManager.GetMenu<Menu_FriendRoot>("Menu_FriendRoot").FriendListSection.GetStoredFriendList(), FriendState.PENDING);
        Assert.Equal(bCode, Assert.Single(shown).UserCode);
        Assert.Contains("AcceptButton", Session.Show());
    }

    [Fact]
    public void ApproveDenyAndRemove()
    {
        string a = NewPlayer();
        string aCode = Registered(a, "Alice");
        Other("Bob");
        Other("Carol");
        Assert.Equal(0, Result("RequestFriend", "Bob", aCode));
        Assert.Equal(0, Result("RequestFriend", "Carol", aCode));
        Hub();
        // The first accept button tapped belongs to Carol, the later of the two askers.
        Do("tap Invite", "tap AcceptButton");
        Sees(T("Communication_FriendList_ApproveQuestion", "Carol"));
        Do("tap Yes");
        Sees(T("Communication_FriendList_ApproveSucceeded", "Carol"), "Current: 1");
        // On the requests tab DeleteButton turns down Bob's request. After that the server answers
        // 6, not 0, when Bob asks again.
        Do("tap OK", "tap DeleteButton", "tap Yes");
        Sees(T("Communication_FriendList_RemoveSucceeded", "Bob"));
        Do("tap OK");
        Misses("Information: Bob");
        Assert.Equal(6, Result("RequestFriend", "Bob", aCode));

        Do("tap FriendList");
        Sees("Information: Carol");
        Do("tap DeleteButton");
        Sees(T("Menu_FriendSection_DissolveConfirm", "Carol"));
        Do("tap Yes");
        Sees(T("Communication_FriendList_RemoveSucceeded", "Carol"), "Current: 0");
        Do("tap OK");
        Misses("Information: Carol");
        Assert.Empty(CommunicationManager.GetFriends());
    }

    [Fact]
    public void ARequestByUserCodeNamesEachRefusal()
    {
        string d = NewPlayer();
        string dCode = Registered(d, "Dave");
        // Dave's relations are set up so that each refusal below has its own cause: Bob asked
        // Dave, Carol is his friend, Erin removed the request Dave sent her, and Full receives
        // FRIENDS_MAX requests.
        string aCode = Other("Alice"), bCode = Other("Bob"), cCode = Other("Carol"), eCode = Other("Erin"), fullCode = Other("Full");
        Assert.Equal(0, Result("RequestFriend", "Bob", dCode));
        Assert.Equal(0, Result("RequestFriend", "Carol", dCode));
        Assert.True(CommunicationManager.ApproveFriend(cCode));
        Do("frames 2");
        Assert.True(CommunicationManager.RequestFriend(eCode));
        Do("frames 2");
        Assert.Equal(0, Result("RemoveFriend", "Erin", dCode));
        for (int i = 0; i < ServerState.FRIENDS_MAX; i++) NewAsker("Filler" + i, fullCode);

        Hub();
        Do("tap Information", "tap Button_FriendCodeInput", "tap Button_Apply");
        Sees(T("Communication_InvalidUserCode"));
        Do("tap OK");
        // Seven digits are refused as an invalid code; a letter brings the nickname check's
        // invalid-character message, and nine digits its over-count message.
        foreach ((string typed, string key) in new[] {
            ("1234567", "Communication_InvalidUserCode"),
            ("1234567a", "Communication_RegisterUser_NicknameInvalidCharacter"),
            ("123456789", "Communication_RegisterUser_NicknameOverCount") })
        {
            Do("tap UserCodeWindow", "type " + typed);
            Sees(T(key));
            Do("tap OK");
        }
        // Dave's own code is refused as invalid. Alice appears twice because the second request to
        // her meets the one just sent.
        foreach ((string code, string key) in new[] {
            (dCode, "Communication_InvalidUserCode"),
            (bCode, "Communication_FriendRequest_RequestedUser"),
            (cCode, "Communication_FriendRequest_AlreadyApproved"),
            (eCode, "Communication_FriendRequest_NotApproved"),
            (fullCode, "Communication_FriendRequest_FriendsMaxTarget"),
            (aCode, "Communication_FriendRequest_Succeeded"),
            (aCode, "Communication_FriendRequest_RequestingUser") })
        {
            // The dialog is reopened only when the previous outcome closed it; otherwise the code
            // is typed into the dialog that is still up.
            if (!GUIManager.GetMenu<Menu_ApplyDialog>("Menu_ApplyDialog").IsBoot()) Do("tap Button_FriendCodeInput");
            Do("tap UserCodeWindow", "type " + code, "tap Button_Apply");
            Sees(T(key));
            Do("tap OK");
        }

        // My list full: 80 entries (Bob asked me, Carol is a friend, I asked Alice), whatever their state.
        for (int i = 0; i < ServerState.FRIENDS_MAX - 3; i++) NewAsker("Fan" + i, dCode);
        // Gina is registered as the code is typed. The dialog left up by the last refusal takes
        // her code and reports Dave's own list as full.
        Do("tap UserCodeWindow", "type " + Other("Gina"), "tap Button_Apply");
        Sees(T("Communication_FriendRequest_FriendsMaxSelf"));
    }

    [Fact]
    public void ThePopularTownIsTheMostVisitedUploadedTown()
    {
        string a = NewPlayer();
        Registered(a, "Alice");
        Hub();
        Do("tap PopulerTown");
        // With no town uploaded the request fails, and after OK the hub itself is closed.
        Sees(T("Communication_CommunicationFailed"));
        Do("tap OK");
        Assert.False(GUIManager.GetMenu<Menu_FriendRoot>("Menu_FriendRoot").IsBoot());

        CityData town = new CityData();
        town.GetAreaStatus()[1] = true;
        Other("Bob");
        string cCode = Other("Carol");
        Other("Erin");
        // Carol's town has area 1 set and Bob's is empty; Erin fetching Carol's town once gives it
        // the most visits.
        Assert.Equal(0, Ask("UploadCity", "Carol", "city", town.Encode()).GetProperty("result").GetInt32());
        Assert.Equal(0, Ask("UploadCity", "Bob", "city", new CityData().Encode()).GetProperty("result").GetInt32());
        Assert.Equal(0, Result("GetFriendCity", "Erin", cCode));
        Hub();
        Do("tap PopulerTown");
        Assert.Equal("Friend", SceneManager.GetLoadSceneName());
        Assert.Equal((cCode, "Carol"), (CommunicationManager.GetLoadedUserCode(), CommunicationManager.GetLoadedNickname()));
        // The loaded city data is Carol's, as the set area 1 shows, and the hub is unloaded while
        // the Friend scene loads.
        Assert.True(CommunicationManager.GetCityData().GetAreaStatus()[1]);
        Assert.Null(GUIManager.GetMenu<Menu_FriendRoot>("Menu_FriendRoot"));
    }

    [Fact]
    public void TheFacebookTabListsFacebookFriendsWhoPlay()
    {
        string a = NewPlayer();
        string aCode = Registered(a, "Alice");
        Other("Bob");
        string cCode = Other("Carol");
        Ask("SetFacebookID", "Bob", "facebookID", "2002");
        Ask("SetFacebookID", "Carol", "facebookID", "2003");
        Assert.Equal(0, Result("RequestFriend", "Carol", aCode));
        Assert.True(CommunicationManager.ApproveFriend(cCode));
        Do("frames 2");

        // Alice is signed in as 2001 with friends 2002, 2003 and 2009. Bob and Carol play and are
        // listed; 2009 belongs to no server account and is not.
        Become(a, "2001", "2002,2003,2009");
        Hub();
        Do("tap Facebook");
        Sees("FacebookFriends: Facebook friends", "Information: Bob", "Information: Carol", T("Menu_FriendSection_Request"));
        Assert.True(SaveLoadManager.IsFacebookLinked);
        // The friend record for Carol carries the Facebook ID she set on the server.
        Assert.Equal("2003", Array.Find(CommunicationManager.GetFriends(), f => f.UserCode == cCode).FacebookID);
        Do("tap RequestButton");
        Sees(T("Communication_FriendRequest_Question", "Bob"));
        Do("tap Yes");
        Sees(T("Communication_FriendRequest_Succeeded"));
        Do("tap OK");
        Misses("RequestButton");
        // Once the tab's request is sent, the server answers 4, not 0, to Bob asking Alice.
        Assert.Equal(4, Result("RequestFriend", "Bob", aCode));

        // Started again without the Facebook settings, the same player's friend list shows the
        // Facebook error.
        Become(a);
        Hub();
        Do("tap FriendList");
        Sees(T("Communication_FriendList_Facebook_FacebookError"));
    }

    [Fact]
    public void InvitingByFacebookMailLineAndTheCopiedCode()
    {
        string a = NewPlayer();
        string aCode = Registered(a, "Alice");
        // The host writes what the phone would do as "Phone:" lines on standard error. That stream
        // is captured here and restored in finally, so a failing step does not leave the redirect
        // in place.
        TextWriter stderr = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetError(log);
        try
        {
            Hub();
            Do("tap Information");
            Sees("UserName: Alice", "UserCode: " + aCode, T("Description_InviteReward", 500));
            Do("tap Button_Facebook");
            Sees(T("Facebook_InviteQuestion"));
            Do("tap Yes");
            Sees(T("Facebook_Invite_Complete"));
            Do("tap OK", "tap Button_Mail", "tap Button_Line", "tap Button_UserNameWindow");
            Sees(T("UsercodeCopyed", aCode));
        }
        finally
        {
            Console.SetError(stderr);
        }
        string invite = T("InviteMessage", aCode);
        Assert.Contains("Phone: Facebook wall: " + invite, log.ToString());
        Assert.Contains("Phone: mail to '': " + T("Mail_InviteTitle"), log.ToString());
        // The LINE text has its spaces written as %20, while the Facebook text keeps them and the
        // mail goes to an empty address.
        Assert.Contains("Phone: LINE: " + invite.Replace(" ", "%20"), log.ToString());
        Assert.Contains("Phone: clipboard: " + aCode, log.ToString());
    }

    [Fact]
    public void AnInviteCodeEnteredOnceRewardsTheInviter()
    {
        string a = NewPlayer(), b = NewPlayer();
        string aCode = Registered(a, "Alice");
        Registered(b, "Bob");
        Hub();
        // Bob, the running player, first taps Reward with nothing typed and is refused.
        Do("tap Information", "tap Button_InviteCodeInput", "tap Button_Reward");
        Sees(T("Communication_InvalidUserCode"));
        Do("tap OK", "tap Button_RewardWindow", "type " + aCode, "tap Button_Reward");
        Sees("IntroducerCode: " + aCode, T("Communication_InviteCode_Succeeded"));
        Do("tap OK");
        Assert.Equal(aCode, CommunicationManager.GetIntroducer());
        Do("tap FriendList", "tap Information");
        // A second entry is not allowed: the host cannot carry out the tap on the input button.
        Assert.NotNull(mSession.Run("tap Button_InviteCodeInput"));

        Become(a);
        Hub();
        ReceivedItem invite = Assert.Single(GUIManager.GetMenu<Menu_FriendRoot>("Menu_FriendRoot").NoticeSection.GetStoredNoticeList());
        // Alice's one notice is the invite from Bob, worth 500 coins to a player who starts with
        // none.
        Assert.Equal((ReceivedItemType.INVITE, "Bob"), (invite.Type, invite.FriendName));
        Assert.Equal(1, CommunicationManager.GetNoticeCount());
        Do("tap ReceiveButton");
        Sees(T("Menu_NoticeSection_ReceiveConfirm", "Bob", T("RewardCoinFormat", 500)));
        Do("tap Yes");
        Sees(T("Menu_NoticeSection_ReceiveDone", "Bob", T("RewardCoinFormat", 500)));
        Assert.Equal(500, Money());
        Do("tap OK");
        Misses("Information: Bob");
        Assert.Equal(0, CommunicationManager.GetNoticeCount());
    }

    [Fact]
    public void NoticesPayTheVisitRewardAndGiveThePresent()
    {
        string a = NewPlayer(), b = NewPlayer();
        string aCode = Registered(a, "Alice"), bCode = Registered(b, "Bob");
        Befriend(a, aCode, b, bCode);
        // Bob, still the running player after Befriend, records an activity of 3 for Alice.
        Assert.True(CommunicationManager.AddActivity(aCode, 3));
        Do("frames 2");
        // A blueprint won in battle, offered as PuzzleSystem offers it.
        GUIManager.PreLoadMenu<Menu_FriendList_Present>("Menu_FriendList_Present").Setup(5);
        Assert.True(GUIManager.BootMenu(null, "Menu_FriendList_Present"));
        Do("wait 2");
        // Before the present list the game asks about linking Facebook, and No goes on without it.
        Sees(T("Facebook_TitleLinkCheckConfirm"));
        Do("tap No");
        Sees(T("Message_PresentDraftToFriend", "Tower"));
        Do("tap Yes");
        Sees("FriendName: Alice");
        Do("tap SendButton");
        Sees(T("PresentConfirmFormat", "Alice"));
        Do("tap Yes");
        Sees(T("Present_Send_Success"));
        Do("tap OK");
        Assert.False(GUIManager.GetMenu<Menu_FriendList_Present>("Menu_FriendList_Present").IsBoot());

        Become(a);
        Hub();
        // Alice has two notices: the present and the activity.
        Assert.Equal(2, CommunicationManager.GetNoticeCount());
        int drafts = Buildings.GetBuilding(5).GetDraftCount();
        // Receiving the present adds one draft to building 5, the Tower.
        Do("tap Present/ReceiveButton");
        Sees(T("Menu_NoticeSection_ReceiveConfirm", "Bob", T("PresentType_BuildingDraft", "Tower")));
        Do("tap Yes");
        Sees(T("Menu_NoticeSection_ReceiveDone", "Bob", T("PresentType_BuildingDraft", "Tower")));
        Assert.Equal(drafts + 1, Buildings.GetBuilding(5).GetDraftCount());
        Do("tap OK", "tap Activity/ReceiveButton");
        // The activity of 3 pays 3 x 5 = 15 coins, using the per-car prize of 5 that
        // GetAccessReward(7) = 35 implies.
        Sees(T("Menu_NoticeSection_ReceiveConfirm", "Bob", T("Menu_NoticeSectionActivityReward", 15)));
        Do("tap Yes");
        Assert.Equal(15, Money());
        Do("tap OK");
        Assert.Equal(0, CommunicationManager.GetNoticeCount());
        Misses("ReceiveButton");
    }

    [Fact]
    public void AVisitAsksForTheFriendsTownAndBackForTheOwnTown()
    {
        string a = NewPlayer(), b = NewPlayer();
        string aCode = Registered(a, "Alice"), bCode = Registered(b, "Bob");
        Befriend(a, aCode, b, bCode);
        Hub();
        Do("tap FriendList", "tap TownButton");
        Sees(T("Menu_FriendSection_MoveTownConfirm", "Alice"));
        Do("tap Yes");
        Assert.Equal("Friend", SceneManager.GetLoadSceneName());
        Assert.Equal((aCode, "Alice"), (CommunicationManager.GetLoadedUserCode(), CommunicationManager.GetLoadedNickname()));
        Assert.Null(GUIManager.GetMenu<Menu_FriendRoot>("Menu_FriendRoot"));
        // Alice has no access time before the visit, which DateTime.MinValue marks.
        Assert.Equal(DateTime.MinValue, AccessTimeManager.GetAccessTime(aCode));

        FriendCity(3);
        Sees("CityMayorName: " + T("FriendCityNameFormat", "Alice"), "CrashCountDisplay: x3", T("TryEliminateLecklessDrivers"));
        Do("tap OK", "tap Back");
        // Three crashes pay 3 x 5 = 15 coins, and the visit sets Alice's access time to its
        // moment.
        Sees(T("FriendCityRewardGet", "Alice", 15));
        Do("tap OK");
        Assert.Equal(15, Money());
        Assert.Equal("Main_FromFriend", SceneManager.GetLoadSceneName());
        Assert.True(DateTime.Now - AccessTimeManager.GetAccessTime(aCode) < TimeSpan.FromMinutes(1));

        // No car crashed: nothing is reported, and the visit still counts.
        Hub();
        Do("tap FriendList", "tap TownButton", "tap Yes");
        FriendCity(0);
        Misses(T("TryEliminateLecklessDrivers"));
        Do("tap Back");
        Sees(T("FriendCityExit", "Alice"));
        Do("tap OK");
        // The crash-free visit pays nothing, leaving the money at 15.
        Assert.Equal(("Main_FromFriend", 15), (SceneManager.GetLoadSceneName(), Money()));

        // The visited player sees the visit and can visit back from it.
        Become(a);
        Hub();
        // Only the first visit, with 3 crashes, reached Alice as a notice; the crash-free one did
        // not.
        ReceivedItem visit = Assert.Single(GUIManager.GetMenu<Menu_FriendRoot>("Menu_FriendRoot").NoticeSection.GetStoredNoticeList());
        Assert.Equal((ReceivedItemType.ACTIVITY, 3, bCode), (visit.Type, visit.Quantity, visit.UserCode));
        Do("tap Activity/TownButton");
        Sees(T("Menu_FriendTownMoveConfirm", "Bob"));
        Do("tap Yes");
        Assert.Equal(("Friend", bCode), (SceneManager.GetLoadSceneName(), CommunicationManager.GetLoadedUserCode()));
    }

    [Fact]
    public void TheOldInboxReceivesAPresentAVisitAndAnInvite()
    {
        string a = NewPlayer();
        string aCode = Registered(a, "Alice");
        string bCode = Other("Bob");
        Assert.Equal(0, Result("RequestFriend", "Bob", aCode));
        Assert.True(CommunicationManager.ApproveFriend(bCode));
        Do("frames 2");
        // Bob, a friend who exists only on the server, sends an invite, an activity of 2 and two
        // drafts of building 5. The drafts are guarded by a one-time password he fetched first.
        Ask("InputInviteCode", "Bob", "userCode", aCode);
        Ask("AddActivity", "Bob", "userCode", aCode, "quantity", "2");
        string password = Ask("GetOneTimePassword", "Bob").GetProperty("password").GetString();
        Ask("SendPresent", "Bob", "userCode", aCode, "itemType", "3", "itemID", "5", "quantity", "2", "password", password);
        int drafts = Buildings.GetBuilding(5).GetDraftCount();
        Assert.True(GUIManager.BootMenu(null, "Menu_MessageBox"));
        Do("wait 3");
        Sees("Title: Bob");
        Do("tap Button_Receive");
        Sees(T("MessageBox_GetPresentSucceeded", T("PresentType_BuildingDraft", "Tower")));
        Assert.Equal(drafts + 2, Buildings.GetBuilding(5).GetDraftCount());
        Do("tap OK");
        Misses("Button_Receive");
        Do("tap TabButton_1/Tab_InActive", "tap Button_Receive");
        // The activity of 2 pays $10 at 5 a car; the invite then adds 500, making 510.
        Sees(T("MessageBox_GetActivitySucceeded", "$10"));
        Do("tap OK", "tap TabButton_2/Tab_InActive", "tap Button_Receive");
        Sees(T("MessageBox_GetRewardSucceeded", 500));
        Assert.Equal(510, Money());
        // Back on the first tab the present has been received, and its button is gone.
        Do("tap OK", "tap TabButton_0/Tab_InActive");
        Sees("Title: Bob");
        Misses("Button_Receive");
        Do("tap Button_Back");
        Assert.False(GUIManager.GetMenu<Menu_MessageBox>("Menu_MessageBox").IsBoot());
    }

    [Fact]
    public void TheOlderFriendListFacebookSearchAndInviteScreen()
    {
        string a = NewPlayer();
        string aCode = Registered(a, "Alice");
        Other("Bob");
        string cCode = Other("Carol");
        Ask("SetFacebookID", "Carol", "facebookID", "2003");
        Assert.Equal(0, Result("RequestFriend", "Bob", aCode));
        Assert.True(CommunicationManager.RequestFriend(cCode));
        Do("frames 2");

        Become(a, "2001", "2003");
        Assert.True(GUIManager.BootMenu(null, "Menu_FriendList"));
        Do("wait 2");
        // This older list shows 2 while Bob's request and Alice's request to Carol are both open,
        // and 1 after Bob is approved.
        Sees("CurrentFriendCount: 2", "MaxFriendCount: 80");
        Do("tap TabButton_2/Tab_InActive");
        Sees("FriendName: Bob");
        Do("tap Button_Accept");
        Sees(T("Communication_Confirm_Approve", "Bob"));
        Do("tap Yes");
        Sees(T("Communication_FriendList_ApproveSucceeded", "Bob"));
        Do("tap OK", "tap TabButton_0/Tab_InActive");
        Sees("FriendName: Bob");
        Do("tap Button_SearchInFacebook");
        Sees("FriendName: Carol", "CurrentFriendCount: 1");
        Do("tap Request", "tap Yes");
        // Alice has already asked Carol, so requesting her from the Facebook search is refused.
        Sees(T("Communication_FriendRequest_RequestingUser"));
        Do("tap OK", "tap Button_Back", "tap Button_Back");
        Assert.False(GUIManager.GetMenu<Menu_FriendList>("Menu_FriendList").IsBoot());

        Assert.True(GUIManager.BootMenu(null, "Menu_Invite"));
        Do("wait 2");
        Sees("UserCode: " + aCode, "RewardLabel: " + T("ButtonLabel_InputRewardCode"));
        Do("tap Button_Twitter", "tap Yes");
        Sees(T("Twitter_Invite_Complete"));
    }

    [Fact]
    public void FriendCountsAgainstTheLimit()
    {
        string a = NewPlayer();
        string aCode = Registered(a, "Alice");
        string cCode = Other("Carol");
        // Bob asks Alice, Carol becomes her friend and Alice asks Dan: one entry in each state.
        NewAsker("Bob", aCode);
        Assert.Equal(0, Result("RequestFriend", "Carol", aCode));
        Assert.True(CommunicationManager.ApproveFriend(cCode));
        Do("frames 2");
        Assert.True(CommunicationManager.RequestFriend(Other("Dan")));
        Do("frames 2");
        Hub();
        Do("tap FriendList");
        Sees("Current: 1", "Max: 80");
        Do("tap Information");
        // The same three entries give three counts: 1 friend on the list, 77 on the information
        // page (80 less the three) and 3/80 on the present menu.
        Sees("CurrentFriendCount: 77", "MaxFriendCount: 80");
        GUIManager.PreLoadMenu<Menu_FriendList_Present>("Menu_FriendList_Present").Setup(5);
        Assert.True(GUIManager.BootMenu(null, "Menu_FriendList_Present"));
        Do("wait 2");
        Sees("FriendCount: 3/80");
    }

    [Fact]
    public void RewardsFiltersAndNoticeOrder()
    {
        // The access reward is linear in the count: 7 x 5 = 35, so PRIZE_PER_POLICECAR is 5 here.
        Assert.Equal(Menu_FriendCity.PRIZE_PER_POLICECAR * 7, CommunicationManager.GetAccessReward(7));
        Assert.Equal(35, CommunicationManager.GetAccessReward(7));
        Assert.Equal("500", CommunicationManager.GetInviteReward());

        Friend[] friends = Array.ConvertAll(new[] { FriendState.FRIEND, FriendState.PENDING, FriendState.NONE, FriendState.REQUESTING, FriendState.FRIEND },
            s => new Friend { State = s });
        // Each friend in any of the given states appears once, in list order, however often a
        // state is repeated.
        Assert.Equal(new[] { friends[1], friends[3] }, Menu_FriendRoot.FilteringFriendList(friends, FriendState.PENDING, FriendState.REQUESTING, FriendState.PENDING));
        Assert.Equal(new[] { friends[0], friends[4] }, Menu_FriendRoot.FilteringFriendList(friends, FriendState.FRIEND));

        ReceivedItem[] notices = {
            ReceivedItem.Translate(new Invite { Created = "100" }, ""),
            ReceivedItem.Translate(new Present { Created = "300" }, ""),
            ReceivedItem.Translate(new Activity { Created = "200" }, "") };
        // Sorting puts the newest Created first, so 300, 200 and 100 give present, activity,
        // invite.
        Array.Sort(notices);
        Assert.Equal(new[] { ReceivedItemType.PRESENT, ReceivedItemType.ACTIVITY, ReceivedItemType.INVITE }, Array.ConvertAll(notices, n => n.Type));
        // The translated invite carries no ID.
        Assert.Null(notices[2].ID);
    }
}
