/*
 * Runs the game's CommunicationManager against a GameServer on a free loopback port, with one
 * temporary prefs file for each of two players. Become switches player by restarting the Engine on
 * a prefs file and pointing a new manager at the server. Anything that must outlive a switch
 * therefore has to come from the prefs or the server. Each request goes through Call, which pumps
 * frames until the manager is idle. Call then checks that no error was recorded and returns the
 * integer result the menus branch on.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's server client (CommunicationManager, driven by the frame loop) against the server
/// stand-in on a free loopback port. Each player is a prefs file: switching player restarts the
/// engine on that file, as a second phone would.
/// </summary>
public class ServerTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each fact, so every test gets its own server and port,
    /// started in the constructor and stopped in Dispose.
    /// </summary>
    private readonly GameServer mServer = new GameServer(GameServer.FreePort());
    /// <summary>
    /// Two distinct paths; the GUID keeps concurrent or leftover runs from sharing a save.
    /// </summary>
    private readonly string mA = Prefs(), mB = Prefs();

    public ServerTests() { mServer.Start(); }

    public void Dispose()
    {
        mServer.Dispose();
        // File.Delete does not throw for a file that was never written, so a test that used only
        // one player still cleans up.
        File.Delete(mA);
        File.Delete(mB);
    }

    private static string Prefs() { return Path.Combine(Path.GetTempPath(), "server-test-" + Guid.NewGuid().ToString("N") + ".prefs"); }

    /// <summary>Starts the engine as the player of this prefs file, with the manager and the player's purse.</summary>
    private void Become(string prefs)
    {
        // The scene folder under Play.Root is the same for every player; only the prefs path
        // differs.
        Engine.Start(Path.Combine(Play.Root, "002_part"), prefs);
        // The manager is spawned from its Resources prefab, and only its ServerURL is redirected
        // to the local server.
        Transform prefab = (Transform)Resources.Load("Systems/CommunicationManager", typeof(Transform));
        ((Transform)UnityEngine.Object.Instantiate(prefab)).GetComponent<CommunicationManager>().ServerURL = mServer.Address;
        // A Player is added so PayInviteReward and PayAccessReward have a purse to credit, which
        // Money reads back.
        new GameObject("Player").AddComponent<Player>();
    }

    /// <summary>Starts a request, runs frames until its answer is read, and returns the result.</summary>
    private static int Call(Func<bool> request)
    {
        // A request method returns false when it cannot start, for example while another request
        // is running, so asserting true catches a silently refused call.
        Assert.True(request());
        Assert.True(CommunicationManager.IsDuringCommunication());
        // The ten-frame bound keeps a request that never finishes from looping forever; the next
        // assert then reports it.
        for (int i = 0; i < 10 && CommunicationManager.IsDuringCommunication(); i++) Engine.Frame();
        Assert.False(CommunicationManager.IsDuringCommunication());
        // With both the manager's error and the engine log empty, a nonzero result is the server's
        // answer code, not a transport failure.
        Assert.Null(CommunicationManager.GetError());
        Assert.Empty(Engine.Errors);
        return CommunicationManager.GetResult();
    }

    /// <summary>
    /// Registers as the player of this prefs file and returns the code the server assigned; result
    /// 0 is success, and the engine stays on that player.
    /// </summary>
    private string Register(string prefs, string nickname)
    {
        Become(prefs);
        Assert.Equal(0, Call(() => CommunicationManager.Regist(nickname)));
        return CommunicationManager.GetUserCode();
    }

    /// <summary>
    /// mA always requests and mB always approves; a and b are the user codes each side addresses.
    /// </summary>
    private void Befriend(string a, string b)
    {
        Become(mA);
        Assert.Equal(0, Call(() => CommunicationManager.RequestFriend(b)));
        Become(mB);
        Assert.Equal(0, Call(() => CommunicationManager.ApproveFriend(a)));
    }

    private static int Money() { return Player.GetInstance().GetMoney(); }

    [Fact]
    public void RegisteringKeepsTheAccountAndRefusesATakenNickname()
    {
        Become(mA);
        Assert.True(CommunicationManager.IsInitialize());
        // Before registering, CheckRegist succeeds but reports no account, and GetFriendList
        // refuses to start at all.
        Assert.Equal(0, Call(CommunicationManager.CheckRegist));
        Assert.False(CommunicationManager.IsRegister());
        Assert.Null(CommunicationManager.GetNickname());
        Assert.False(CommunicationManager.GetFriendList());
        string a = Register(mA, "Alice");
        // 0 means the server-assigned code passes the local format check; a fresh account's
        // introducer is an empty string, not null.
        Assert.Equal(0, CommunicationManager.IsValidUserCode(a));
        Assert.Equal("", CommunicationManager.GetIntroducer());

        // Restarting on the same prefs brings back code and nickname without any server call.
        Become(mA);
        Assert.True(CommunicationManager.IsRegister());
        Assert.Equal(a, CommunicationManager.GetUserCode());
        Assert.Equal("Alice", CommunicationManager.GetNickname());

        Become(mB);
        // 2 answers a taken nickname; the refused attempt leaves B unregistered, so another name
        // then succeeds with a different code.
        Assert.Equal(2, Call(() => CommunicationManager.Regist("Alice")));
        Assert.False(CommunicationManager.IsRegister());
        Assert.Equal(0, Call(() => CommunicationManager.Regist("Bob")));
        Assert.NotEqual(a, CommunicationManager.GetUserCode());
    }

    [Fact]
    public void TwoPlayersRequestApproveAndRemoveFriendship()
    {
        // The second Register leaves the engine on mB, hence the explicit switch back.
        string a = Register(mA, "Alice"), b = Register(mB, "Bob");
        Become(mA);
        Assert.Equal(0, Call(() => CommunicationManager.RequestFriend(b)));
        // A repeated request gives 3 and a request to oneself gives 2.
        Assert.Equal(3, Call(() => CommunicationManager.RequestFriend(b)));
        Assert.Equal(2, Call(() => CommunicationManager.RequestFriend(a)));
        Assert.Equal(0, Call(CommunicationManager.GetFriendList));
        // From the requester's side the pair shows as REQUESTING; B's side below sees the same
        // pair as PENDING.
        Friend seen = Assert.Single(CommunicationManager.GetFriends());
        Assert.Equal((b, "Bob", FriendState.REQUESTING), (seen.UserCode, seen.FriendName, seen.State));
        // A second GetFriends hands back the same object, so the list is held by the manager
        // rather than rebuilt per call.
        Assert.Same(seen, CommunicationManager.GetFriends()[0]);

        Become(mB);
        Assert.Equal(0, Call(CommunicationManager.GetFriendList));
        Assert.Equal(FriendState.PENDING, Assert.Single(CommunicationManager.GetFriends()).State);
        // The side already asked gets 4 and must approve instead; once they are friends a request
        // gives 5.
        Assert.Equal(4, Call(() => CommunicationManager.RequestFriend(a)));
        Assert.Equal(0, Call(() => CommunicationManager.ApproveFriend(a)));
        Assert.Equal(5, Call(() => CommunicationManager.RequestFriend(a)));
        Assert.Equal(0, Call(CommunicationManager.GetFriendList));
        Assert.Equal(FriendState.FRIEND, Assert.Single(CommunicationManager.GetFriends()).State);

        Become(mA);
        // After A removes B the list is empty and a fresh request succeeds; B then removes that
        // request and A's next one gets 6.
        Assert.Equal(0, Call(() => CommunicationManager.RemoveFriend(b)));
        Assert.Equal(0, Call(CommunicationManager.GetFriendList));
        Assert.Empty(CommunicationManager.GetFriends());
        Assert.Equal(0, Call(() => CommunicationManager.RequestFriend(b)));
        Become(mB);
        Assert.Equal(0, Call(() => CommunicationManager.RemoveFriend(a)));
        Become(mA);
        Assert.Equal(6, Call(() => CommunicationManager.RequestFriend(b)));
    }

    [Fact]
    public void APresentToAFriendIsReceivedOnce()
    {
        string a = Register(mA, "Alice"), b = Register(mB, "Bob");
        Befriend(a, b);
        Become(mA);
        // The arguments come back below as item type BUILDING_DRAFT, item 12, quantity 1; without
        // a one-time password the send is refused with 1.
        Assert.Equal(1, Call(() => CommunicationManager.SendPresent(b, 3, 12, 1)));
        Assert.Equal(0, Call(CommunicationManager.GetOneTimePassword));
        Assert.Equal(0, Call(() => CommunicationManager.SendPresent(b, 3, 12, 1)));

        Become(mB);
        Assert.Equal(0, Call(CommunicationManager.GetPresentList));
        Present present = Assert.Single(CommunicationManager.GetPresents());
        Assert.Equal((a, "Alice", InviteItem.BUILDING_DRAFT, 12, 1, false), (present.UserCode, present.FriendName, present.ItemType, present.ItemID, present.Quantity, present.IsReceived));
        // A present is received once: the first call exposes it through GetReceivedPresent, a
        // second gives 1, and it drops out of the list.
        Assert.Equal(0, Call(() => CommunicationManager.ReceivePresent(present.ID)));
        Assert.Equal(12, CommunicationManager.GetReceivedPresent().ItemID);
        Assert.Equal(1, Call(() => CommunicationManager.ReceivePresent(present.ID)));
        Assert.Equal(0, Call(CommunicationManager.GetPresentList));
        Assert.Empty(CommunicationManager.GetPresents());
    }

    [Fact]
    public void TheInviterClaimsTheInviteRewardOnce()
    {
        string a = Register(mA, "Alice"), b = Register(mB, "Bob");
        // The engine is still on mB, so B enters A's code; SetIntroducer records it, and entering
        // a code again is refused.
        Assert.Equal(0, Call(() => CommunicationManager.InputInviteCode(a)));
        CommunicationManager.SetIntroducer(a);
        Assert.NotEqual(0, Call(() => CommunicationManager.InputInviteCode(a)));

        Become(mA);
        // The notice poll is not counted as a communication; one frame later its count shows B's
        // invite.
        CommunicationManager.AsyncGetNoticeCount();
        Assert.False(CommunicationManager.IsDuringCommunication());
        Engine.Frame();
        Assert.Equal(1, CommunicationManager.GetNoticeCount());
        Assert.Equal(0, Call(CommunicationManager.GetInviteList));
        Invite invite = Assert.Single(CommunicationManager.GetInvites());
        Assert.Equal((b, "Bob"), (invite.UserCode, invite.FriendName));
        // The purse starts at zero, so paying the claimed reward leaves exactly 500, matching
        // GetInviteReward's string; a second claim for B gives 1.
        Assert.Equal(0, Call(() => CommunicationManager.InviteReward(b)));
        CommunicationManager.PayInviteReward();
        Assert.Equal(500, Money());
        Assert.Equal("500", CommunicationManager.GetInviteReward());
        Assert.Equal(1, Call(() => CommunicationManager.InviteReward(b)));

        Become(mB);
        // B's introducer survived the restart on B's prefs.
        Assert.Equal(a, CommunicationManager.GetIntroducer());
    }

    [Fact]
    public void AnUploadedCityIsLoadedByAnotherPlayer()
    {
        string a = Register(mA, "Alice");
        CityData city = new CityData();
        // A few cells are set and the rest left at defaults, so the round trip is checked on both:
        // area 2 on, area 1 off, one building's ID and direction, one AI slot.
        city.GetAreaStatus()[2] = true;
        city.GetBuildingStatus()[2][5].mBuildingID = 7;
        city.GetBuildingStatus()[2][5].mDirection = Direction.WEST;
        city.GetAIObjectStatus()[1] = 3;
        Assert.Equal(0, Call(() => CommunicationManager.UploadCity(city)));

        Register(mB, "Bob");
        // The city is fetched by nickname and user code, and GetLoadedUserCode names whose city is
        // loaded.
        Assert.Equal(0, Call(() => CommunicationManager.GetFriendCity("Alice", a)));
        Assert.Equal(a, CommunicationManager.GetLoadedUserCode());
        CityData loaded = CommunicationManager.GetCityData();
        Assert.True(loaded.GetAreaStatus()[2]);
        Assert.False(loaded.GetAreaStatus()[1]);
        Assert.Equal((7, Direction.WEST), (loaded.GetBuildingStatus()[2][5].mBuildingID, loaded.GetBuildingStatus()[2][5].mDirection));
        Assert.Equal(3, loaded.GetAIObjectStatus()[1]);
        // With only one uploaded city, the popular city is A's.
        Assert.Equal(0, Call(CommunicationManager.GetPopularCity));
        Assert.Equal(a, CommunicationManager.GetLoadedUserCode());
    }

    [Fact]
    public void AVisitLeavesAnActivityThatPaysTheAccessReward()
    {
        string a = Register(mA, "Alice"), b = Register(mB, "Bob");
        // B records a visit of quantity 4 on A's city; paying 4 takes B's purse from 0 to 20.
        Assert.Equal(0, Call(() => CommunicationManager.AddActivity(a, 4)));
        CommunicationManager.PayAccessReward(4);
        Assert.Equal(20, Money());

        Become(mA);
        Assert.Equal(0, Call(CommunicationManager.GetActivityList));
        Activity visit = Assert.Single(CommunicationManager.GetActivities());
        Assert.Equal((b, "Bob", 4, false), (visit.UserCode, visit.FriendName, visit.Quantity, visit.IsReceived));
        // Created comes as a numeric string.
        Assert.True(int.Parse(visit.Created) > 0);
        Assert.Equal(0, Call(() => CommunicationManager.UpdateActivity(visit.ID, true)));
        CommunicationManager.PayAccessReward(visit.Quantity);
        // The expected amount is read from GetAccessReward(4) rather than fixed; once marked
        // received, the activity leaves the list.
        Assert.Equal(CommunicationManager.GetAccessReward(4), Money());
        Assert.Equal(0, Call(CommunicationManager.GetActivityList));
        Assert.Empty(CommunicationManager.GetActivities());
    }

    [Fact]
    public void LocalChecksAndTheCodesTheMenusBranchOn()
    {
        // Nicknames: 1 for null, empty or blank, 2 for characters such as "!" or "<", 3 for
        // thirteen letters, 0 for letters, digit and underscore.
        Assert.Equal(new[] { 1, 1, 1, 2, 2, 3, 0 }, Array.ConvertAll(new[] { null, "", "  ", "Bob!", "a<b", "ABCDEFGHIJKLM", "Bob_2" }, CommunicationManager.IsValidNickname));
        // User codes: 1 for null, empty or four digits, 2 for a letter, 3 for nine digits, 0 for
        // eight digits.
        Assert.Equal(new[] { 1, 1, 1, 2, 3, 0 }, Array.ConvertAll(new[] { null, "", "1234", "12a45678", "123456789", "12345678" }, CommunicationManager.IsValidUserCode));
        Assert.Equal((0, 40), ((int)CommunicationResult.SUCCESS, (int)CommunicationResult.SKIP));

        string a = Register(mA, "Alice");
        Assert.Equal(0, Call(() => CommunicationManager.SetFacebookID("fb-a")));
        // Setting the same Facebook ID again is skipped with 40 rather than failing.
        Assert.Equal(40, Call(() => CommunicationManager.SetFacebookID("fb-a")));
        Register(mB, "Bob");
        // Of the two IDs only A's is linked, and it comes back with state NONE since the two are
        // not friends.
        Assert.Equal(0, Call(() => CommunicationManager.GetFacebookFriends(new[] { "fb-x", "fb-a" })));
        Friend found = Assert.Single(CommunicationManager.GetFacebookFriends());
        Assert.Equal((a, "fb-a", FriendState.NONE), (found.UserCode, found.FacebookID, found.State));

        // One request at a time; the background poll gives way and leaves the result alone.
        Assert.True(CommunicationManager.GetFriendList());
        // GetInviteList is refused while GetFriendList is still running.
        Assert.False(CommunicationManager.GetInviteList());
        // One frame is enough here, since Call next asserts that its own request starts.
        Engine.Frame();
        CommunicationManager.AsyncGetNoticeCount();
        Assert.Equal(0, Call(CommunicationManager.GetPresentList));

        // With the server stopped a request still starts, and one frame later there is an error
        // and a nonzero result.
        mServer.Stop();
        Assert.True(CommunicationManager.GetFriendList());
        Engine.Frame();
        Assert.NotNull(CommunicationManager.GetError());
        Assert.NotEqual(0, CommunicationManager.GetResult());
    }
}
