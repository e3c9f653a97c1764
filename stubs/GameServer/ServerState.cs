/*
 * What the game server stand-in keeps and how it answers. Players are known by their device ID
 * ("uuid", sent with every request) and shown to each other by an 8-digit user code. Results:
 * 0 success; 1 refused (unknown player, wrong ID or token, nothing to claim, not registered);
 * Regist 2 nickname taken; RequestFriend 2 no such user (or oneself), 3 already requesting,
 * 4 they already asked me, 5 already friends, 6 they turned me down, 7 my list is full, 8 theirs
 * is full; SetFacebookID 40 when that ID was already mine. Notice lists hold unclaimed items only.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;

/// <summary>
/// Handle holds one lock for each request, so only one request at a time reads or changes the
/// dictionaries and lists. CheckRegist and Regist work without an account; every other known
/// request name answers REFUSED for an unknown uuid, and an unknown name gives null. Between finds
/// a relation in either direction, and RequestFriend checks it before adding one, so a pair has at
/// most one record; Count skips refused ones when applying the friend limits. Notices are never
/// removed: claiming one sets Received, and the lists leave those out. mSerial numbers both notice
/// IDs and uploads, so GetPopularCity breaks ties by upload order.
/// </summary>
public sealed class ServerState
{
    public const int FRIENDS_MAX = 80;
    private const int OK = 0, REFUSED = 1, SKIP = 40;
    // FriendState as the game numbers it, seen from the asking player.
    private const int REQUESTING = 0, PENDING = 1, FRIEND = 2, NONE = 3;
    private const int COIN = 0;

    private sealed class Player
    {
        public string Uuid, Code, Nickname, FacebookID, Introducer = "", City, Password;
        public int Loads;
        public long Uploaded;
    }

    /// <summary>From asked To; Friend once approved; Refused once To turned From down.</summary>
    private sealed class Relation
    {
        public Player From, To;
        public bool Friend, Refused;
    }

    /// <summary>An invite (no ID), a visit (activity) or a present, to the player To.</summary>
    private sealed class Notice
    {
        public string ID, Created;
        public Player To, From;
        public int ItemType, ItemID, Quantity;
        public bool Received;
    }

    private readonly object mLock = new object();
    private readonly Random mRandom = new Random();
    private readonly Dictionary<string, Player> mByUuid = new Dictionary<string, Player>();
    private readonly Dictionary<string, Player> mByCode = new Dictionary<string, Player>();
    private readonly List<Relation> mRelations = new List<Relation>();
    private readonly List<Notice> mInvites = new List<Notice>();
    private readonly List<Notice> mActivities = new List<Notice>();
    private readonly List<Notice> mPresents = new List<Notice>();
    private int mSerial;

    /// <summary>The answer to one request, or null for an unknown request name.</summary>
    public Dictionary<string, object> Handle(string name, Dictionary<string, string> form)
    {
        lock (mLock)
        {
            string uuid = Field(form, "uuid");
            if (name == "CheckRegist") return CheckRegist(uuid);
            if (name == "Regist") return Regist(uuid, Field(form, "nickname"));
            Player me;
            mByUuid.TryGetValue(uuid, out me);
            string code = Field(form, "userCode");
            switch (name)
            {
                case "InputInviteCode": return me == null ? Result(REFUSED) : InputInviteCode(me, code);
                case "SetFacebookID": return me == null ? Result(REFUSED) : SetFacebookID(me, Field(form, "facebookID"));
                case "GetFriendList": return me == null ? Result(REFUSED) : GetFriendList(me);
                case "GetFacebookFriends": return me == null ? Result(REFUSED) : GetFacebookFriends(me, Field(form, "facebookIDs"));
                case "RequestFriend": return me == null ? Result(REFUSED) : RequestFriend(me, code);
                case "ApproveFriend": return me == null ? Result(REFUSED) : ApproveFriend(me, code);
                case "RemoveFriend": return me == null ? Result(REFUSED) : RemoveFriend(me, code);
                case "GetFriendCity": return me == null ? Result(REFUSED) : GetFriendCity(me, code);
                case "GetPopularCity": return me == null ? Result(REFUSED) : GetPopularCity(me);
                case "UploadCity": return me == null ? Result(REFUSED) : UploadCity(me, Field(form, "city"));
                case "AddActivity": return me == null ? Result(REFUSED) : AddActivity(me, code, Number(form, "quantity"));
                case "GetInviteList": return me == null ? Result(REFUSED) : List(me, "invites", mInvites);
                case "GetActivityList": return me == null ? Result(REFUSED) : List(me, "activities", mActivities);
                case "GetPresentList": return me == null ? Result(REFUSED) : List(me, "presents", mPresents);
                case "GetNoticeCount": return me == null ? Result(REFUSED) : GetNoticeCount(me);
                case "InviteReward": return me == null ? Result(REFUSED) : InviteReward(me, code);
                case "UpdateActivity": return me == null ? Result(REFUSED) : UpdateActivity(me, Field(form, "id"), Number(form, "received") != 0);
                case "ReceivePresent": return me == null ? Result(REFUSED) : ReceivePresent(me, Field(form, "id"));
                case "GetOneTimePassword": return me == null ? Result(REFUSED) : GetOneTimePassword(me);
                case "SendPresent": return me == null ? Result(REFUSED) : SendPresent(me, form);
                default: return null;
            }
        }
    }

    // ---- account ----

    private Dictionary<string, object> CheckRegist(string uuid)
    {
        Player me;
        if (!mByUuid.TryGetValue(uuid, out me)) return Result(OK, "registered", false);
        return Account(me);
    }

    /// <summary>A device registers once; asking again returns the account it has.</summary>
    private Dictionary<string, object> Regist(string uuid, string nickname)
    {
        Player me;
        if (mByUuid.TryGetValue(uuid, out me)) return Account(me);
        if (uuid.Length == 0 || nickname.Trim().Length == 0) return Result(REFUSED);
        foreach (Player p in mByUuid.Values) if (p.Nickname == nickname) return Result(2);
        string code;
        do code = mRandom.Next(10000000, 100000000).ToString(); while (mByCode.ContainsKey(code));
        me = new Player { Uuid = uuid, Code = code, Nickname = nickname };
        mByUuid[uuid] = me;
        mByCode[code] = me;
        return Account(me);
    }

    /// <summary>The invited player names who invited them, once; the inviter gets an invite to claim.</summary>
    private Dictionary<string, object> InputInviteCode(Player me, string code)
    {
        if (me.Introducer.Length > 0) return Result(REFUSED);
        Player inviter = Find(code);
        if (inviter == null || inviter == me) return Result(REFUSED);
        me.Introducer = code;
        mInvites.Add(new Notice { To = inviter, From = me, ItemType = COIN, Quantity = 1, Created = Now() });
        return Result(OK);
    }

    /// <summary>Binds a Facebook ID to the player, taking it from whoever had it.</summary>
    private Dictionary<string, object> SetFacebookID(Player me, string facebookID)
    {
        if (facebookID.Length == 0) return Result(REFUSED);
        if (me.FacebookID == facebookID) return Result(SKIP);
        foreach (Player p in mByUuid.Values) if (p.FacebookID == facebookID) p.FacebookID = null;
        me.FacebookID = facebookID;
        return Result(OK);
    }

    // ---- friends ----

    private Dictionary<string, object> GetFriendList(Player me)
    {
        List<object> friends = new List<object>();
        foreach (Relation r in mRelations)
        {
            if (r.Refused || (r.From != me && r.To != me)) continue;
            Player other = r.From == me ? r.To : r.From;
            friends.Add(FriendItem(other, StateOf(me, r), null));
        }
        return Result(OK, "friends", friends);
    }

    /// <summary>The players among these Facebook IDs (comma-separated), with how they stand to me.</summary>
    private Dictionary<string, object> GetFacebookFriends(Player me, string facebookIDs)
    {
        List<object> friends = new List<object>();
        foreach (string id in facebookIDs.Split(',', StringSplitOptions.RemoveEmptyEntries))
        {
            foreach (Player p in mByUuid.Values)
            {
                if (p != me && p.FacebookID == id) friends.Add(FriendItem(p, StateOf(me, Between(me, p)), id));
            }
        }
        return Result(OK, "friends", friends);
    }

    private Dictionary<string, object> RequestFriend(Player me, string code)
    {
        Player target = Find(code);
        if (target == null || target == me) return Result(2);
        Relation r = Between(me, target);
        if (r != null)
        {
            if (r.Friend) return Result(5);
            if (r.Refused && r.From == me) return Result(6);
            if (!r.Refused) return Result(r.From == me ? 3 : 4);
            mRelations.Remove(r);    // I had turned them down; now I ask them myself
        }
        if (Count(me) >= FRIENDS_MAX) return Result(7);
        if (Count(target) >= FRIENDS_MAX) return Result(8);
        mRelations.Add(new Relation { From = me, To = target });
        return Result(OK);
    }

    private Dictionary<string, object> ApproveFriend(Player me, string code)
    {
        Relation r = Between(me, Find(code));
        if (r == null || r.Friend || r.Refused || r.To != me) return Result(REFUSED);
        r.Friend = true;
        return Result(OK);
    }

    /// <summary>Ends a friendship, withdraws my request, or turns down theirs.</summary>
    private Dictionary<string, object> RemoveFriend(Player me, string code)
    {
        Relation r = Between(me, Find(code));
        if (r == null || r.Refused) return Result(REFUSED);
        if (r.Friend || r.From == me) mRelations.Remove(r);
        else r.Refused = true;
        return Result(OK);
    }

    // ---- cities and visits ----

    private Dictionary<string, object> UploadCity(Player me, string city)
    {
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(city))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) return Result(REFUSED);
            }
        }
        catch (JsonException)
        {
            return Result(REFUSED);
        }
        me.City = city;
        me.Uploaded = ++mSerial;
        return Result(OK);
    }

    /// <summary>A player's city (null when they uploaded none); a load by another counts as a visit.</summary>
    private Dictionary<string, object> GetFriendCity(Player me, string code)
    {
        Player owner = Find(code);
        if (owner == null) return Result(REFUSED);
        return City(me, owner);
    }

    /// <summary>The uploaded city of another player loaded most often (the newest upload on a tie).</summary>
    private Dictionary<string, object> GetPopularCity(Player me)
    {
        Player best = null;
        foreach (Player p in mByUuid.Values)
        {
            if (p == me || p.City == null) continue;
            if (best == null || p.Loads > best.Loads || (p.Loads == best.Loads && p.Uploaded > best.Uploaded)) best = p;
        }
        if (best == null) return Result(REFUSED);
        return City(me, best);
    }

    /// <summary>A visitor crashed some cars in the city of the player with this code.</summary>
    private Dictionary<string, object> AddActivity(Player me, string code, int quantity)
    {
        Player visited = Find(code);
        if (visited == null || visited == me || quantity < 0) return Result(REFUSED);
        mActivities.Add(new Notice { ID = NextID(), To = visited, From = me, ItemType = COIN, Quantity = quantity, Created = Now() });
        return Result(OK);
    }

    // ---- notices ----

    private Dictionary<string, object> GetNoticeCount(Player me)
    {
        Dictionary<string, object> answer = Result(OK);
        int count = 0;
        foreach (KeyValuePair<string, List<Notice>> list in new[] {
            new KeyValuePair<string, List<Notice>>("invites", mInvites),
            new KeyValuePair<string, List<Notice>>("activities", mActivities),
            new KeyValuePair<string, List<Notice>>("presents", mPresents) })
        {
            List<object> items = Items(me, list.Value);
            answer[list.Key] = items;
            count += items.Count;
        }
        answer["count"] = count;
        return answer;
    }

    /// <summary>Claims the invite of the player with this code.</summary>
    private Dictionary<string, object> InviteReward(Player me, string code)
    {
        foreach (Notice n in mInvites)
        {
            if (n.To == me && !n.Received && n.From.Code == code) { n.Received = true; return Result(OK); }
        }
        return Result(REFUSED);
    }

    private Dictionary<string, object> UpdateActivity(Player me, string id, bool received)
    {
        foreach (Notice n in mActivities)
        {
            if (n.To == me && n.ID == id) { n.Received = received; return Result(OK); }
        }
        return Result(REFUSED);
    }

    private Dictionary<string, object> ReceivePresent(Player me, string id)
    {
        foreach (Notice n in mPresents)
        {
            if (n.To == me && n.ID == id && !n.Received)
            {
                n.Received = true;
                return Result(OK, "present", Item(n, "IsReceived"));
            }
        }
        return Result(REFUSED);
    }

    private Dictionary<string, object> GetOneTimePassword(Player me)
    {
        me.Password = Guid.NewGuid().ToString("N");
        return Result(OK, "password", me.Password);
    }

    /// <summary>A present to a friend; it needs the token of GetOneTimePassword, good once.</summary>
    private Dictionary<string, object> SendPresent(Player me, Dictionary<string, string> form)
    {
        if (me.Password == null || Field(form, "password") != me.Password) return Result(REFUSED);
        me.Password = null;
        Player target = Find(Field(form, "userCode"));
        Relation r = Between(me, target);
        int quantity = Number(form, "quantity");
        if (r == null || !r.Friend || quantity <= 0) return Result(REFUSED);
        mPresents.Add(new Notice {
            ID = NextID(), To = target, From = me, Created = Now(),
            ItemType = Number(form, "itemType"), ItemID = Number(form, "itemID"), Quantity = quantity });
        return Result(OK);
    }

    // ---- helpers ----

    private Dictionary<string, object> Account(Player me)
    {
        Dictionary<string, object> answer = Result(OK, "registered", true);
        answer["userCode"] = me.Code;
        answer["nickname"] = me.Nickname;
        answer["introducer"] = me.Introducer;
        return answer;
    }

    private Dictionary<string, object> City(Player me, Player owner)
    {
        if (owner != me) owner.Loads++;
        Dictionary<string, object> answer = Result(OK, "userCode", owner.Code);
        answer["nickname"] = owner.Nickname;
        answer["city"] = owner.City;
        return answer;
    }

    private Dictionary<string, object> List(Player me, string key, List<Notice> notices)
    {
        return Result(OK, key, Items(me, notices));
    }

    private List<object> Items(Player me, List<Notice> notices)
    {
        List<object> items = new List<object>();
        foreach (Notice n in notices)
        {
            if (n.To == me && !n.Received) items.Add(Item(n, notices == mInvites ? "ItemReceived" : "IsReceived"));
        }
        return items;
    }

    /// <summary>A notice as the game's Invite, Activity and Present classes name their fields.</summary>
    private static Dictionary<string, object> Item(Notice n, string receivedKey)
    {
        Dictionary<string, object> item = new Dictionary<string, object>();
        if (n.ID != null) item["ID"] = n.ID;
        item["UserCode"] = n.From.Code;
        item["FriendName"] = n.From.Nickname;
        item["ItemType"] = n.ItemType;
        item["ItemID"] = n.ItemID;
        item["Quantity"] = n.Quantity;
        item[receivedKey] = n.Received;
        item["Created"] = n.Created;
        return item;
    }

    private static Dictionary<string, object> FriendItem(Player p, int state, string facebookID)
    {
        Dictionary<string, object> item = new Dictionary<string, object>();
        item["UserCode"] = p.Code;
        item["FriendName"] = p.Nickname;
        item["FacebookID"] = facebookID;
        item["State"] = state;
        return item;
    }

    private static int StateOf(Player me, Relation r)
    {
        if (r == null || r.Refused) return NONE;
        if (r.Friend) return FRIEND;
        return r.From == me ? REQUESTING : PENDING;
    }

    private Relation Between(Player a, Player b)
    {
        if (a == null || b == null) return null;
        foreach (Relation r in mRelations)
        {
            if ((r.From == a && r.To == b) || (r.From == b && r.To == a)) return r;
        }
        return null;
    }

    /// <summary>Entries in a player's friend list: friends and requests either way.</summary>
    private int Count(Player p)
    {
        int count = 0;
        foreach (Relation r in mRelations) if (!r.Refused && (r.From == p || r.To == p)) count++;
        return count;
    }

    private Player Find(string code)
    {
        Player p;
        return mByCode.TryGetValue(code ?? "", out p) ? p : null;
    }

    private string NextID() { return (++mSerial).ToString(); }

    private static string Now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(); }

    private static string Field(Dictionary<string, string> form, string key)
    {
        string value;
        return form.TryGetValue(key, out value) ? value : "";
    }

    private static int Number(Dictionary<string, string> form, string key)
    {
        int value;
        return int.TryParse(Field(form, key), out value) ? value : 0;
    }

    private static Dictionary<string, object> Result(int result)
    {
        Dictionary<string, object> answer = new Dictionary<string, object>();
        answer["result"] = result;
        return answer;
    }

    private static Dictionary<string, object> Result(int result, string key, object value)
    {
        Dictionary<string, object> answer = Result(result);
        answer[key] = value;
        return answer;
    }
}
