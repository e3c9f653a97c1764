using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// The game's client of its server. A request is a form POST to ServerURL + the request name
/// ("Regist", "GetFriendList", ...) carrying this device's ID, answered by a JSON object whose
/// "result" is 0 on success. One request is in flight at a time: a request method returns false
/// when it cannot start one, and callers poll IsDuringCommunication() and then read GetError(),
/// GetResult() and the getters, which keep the last answer until the next one of their kind.
/// The background notice-count poll shares the slot but gives way to any other request and leaves
/// the result alone. The account (user code, nickname, introducer) is cached in PlayerPrefs.
/// </summary>
public class CommunicationManager : EL_Singleton< CommunicationManager >
{
	// Result codes the callers test besides CommunicationResult.SUCCESS and SKIP.
	public const int RESULT_FAILED				= 1;	// refused: unknown user, wrong ID, ...
	public const int RESULT_NICKNAME_USED		= 2;	// Regist: the nickname is taken
	public const int RESULT_INVALID_USERCODE	= 2;	// RequestFriend: no such user, or oneself
	public const int RESULT_ALREADY_REQUESTING	= 3;	// RequestFriend: already asked them
	public const int RESULT_ALREADY_REQUESTED	= 4;	// RequestFriend: they already asked me
	public const int RESULT_ALREADY_FRIEND		= 5;
	public const int RESULT_NOT_APPROVED		= 6;	// RequestFriend: they turned me down before
	public const int RESULT_FRIENDS_MAX_SELF	= 7;
	public const int RESULT_FRIENDS_MAX_TARGET	= 8;
	/// <summary>The request got no readable answer; GetError() then tells why.</summary>
	public const int RESULT_ERROR				= -1;

	public const int NICKNAME_LENGTH_MAX		= 12;
	/// <summary>User codes are this many digits, given by the server at registration.</summary>
	public const int USERCODE_LENGTH			= 8;
	public const int INVITE_REWARD				= 500;
	/// <summary>Coins per car crashed on a visit; the same rate as Menu_FriendCity's prize.</summary>
	public const int ACCESS_REWARD_PER_COUNT	= 5;

	private const string KEY_UUID			= "Communication_UUID";
	private const string KEY_USERCODE		= "Communication_UserCode";
	private const string KEY_NICKNAME		= "Communication_Nickname";
	private const string KEY_INTRODUCER		= "Communication_Introducer";
	private const string NICKNAME_SYMBOLS	= " _-.";

	/// <summary>Address of the game server, ending with '/'.</summary>
	public string ServerURL = "http://127.0.0.1:8765/";

	// device and account
	private string mUUID;
	private string mUserCode;
	private string mNickname;
	private string mIntroducer;

	// the one request slot
	private WWW mRequest;
	private bool mIsBackground;
	private Action< Dictionary< string, object > > mOnSuccess;
	private string mError;
	private int mResult;

	// answers
	private Friend[] mFriends;
	private Friend[] mFacebookFriends;
	private Invite[] mInvites;
	private Activity[] mActivities;
	private Present[] mPresents;
	private Present mReceivedPresent;
	private string mOneTimePassword;
	private CityData mCityData;
	private string mLoadedUserCode;
	/// <summary>The owner's nickname of the city last loaded, for the friend city's title.</summary>
	private string mLoadedNickname;
	private int mNoticeCount;

	protected override void Initialize()
	{
		// The device ID names this player to the server; it is made once and kept.
		mUUID = PlayerPrefs.GetString(KEY_UUID, string.Empty);
		if (mUUID == string.Empty)
		{
			mUUID = Native.CreateUUID();
			if (string.IsNullOrEmpty(mUUID))
			{
				mUUID = Guid.NewGuid().ToString("N");
			}
			PlayerPrefs.SetString(KEY_UUID, mUUID);
			PlayerPrefs.Save();
		}
		mUserCode	= PlayerPrefs.GetString(KEY_USERCODE, string.Empty);
		mNickname	= PlayerPrefs.GetString(KEY_NICKNAME, null);
		mIntroducer	= PlayerPrefs.GetString(KEY_INTRODUCER, string.Empty);

		mRequest = null;
		mError = null;
		mResult = (int)CommunicationResult.SUCCESS;
		mFriends = new Friend[0];
		mFacebookFriends = new Friend[0];
		mInvites = new Invite[0];
		mActivities = new Activity[0];
		mPresents = new Present[0];
		mLoadedUserCode = string.Empty;
	}

	/// <summary>
	/// Reads the answer once the engine has it. A foreground answer sets the error and the result;
	/// the typed data is taken only from a successful one.
	/// </summary>
	private void Update()
	{
		if (mRequest == null || !mRequest.isDone)
		{
			return;
		}
		WWW lRequest = mRequest;
		bool lIsBackground = mIsBackground;
		Action< Dictionary< string, object > > lOnSuccess = mOnSuccess;
		mRequest = null;
		mOnSuccess = null;

		string lError = lRequest.error;
		int lResult = RESULT_ERROR;
		try
		{
			if (lError == null)
			{
				Dictionary< string, object > lAnswer = Json.Deserialize(lRequest.text) as Dictionary< string, object >;
				if (lAnswer == null || !(lAnswer.ContainsKey("result") && lAnswer["result"] is long))
				{
					lError = "The server's answer is not readable.";
				}
				else
				{
					lResult = (int)(long)lAnswer["result"];
					if (lResult == (int)CommunicationResult.SUCCESS && lOnSuccess != null)
					{
						lOnSuccess(lAnswer);
					}
				}
			}
		}
		catch (Exception e)
		{
			lError = e.Message;
			lResult = RESULT_ERROR;
		}

		if (!lIsBackground)
		{
			mError = lError;
			mResult = lError != null ? RESULT_ERROR : lResult;
		}
	}

	//----------------------------------------------------------------------------
	// state
	//----------------------------------------------------------------------------

	/// <summary>True once the manager is up and has this device's ID.</summary>
	public static bool IsInitialize()
	{
		CommunicationManager lSelf = GetInstance();
		return lSelf != null && !string.IsNullOrEmpty(lSelf.mUUID);
	}

	public static bool IsRegister()
	{
		CommunicationManager lSelf = GetInstance();
		return lSelf != null && lSelf.mUserCode != string.Empty;
	}

	/// <summary>True while a request other than the notice-count poll waits for its answer.</summary>
	public static bool IsDuringCommunication()
	{
		CommunicationManager lSelf = GetInstance();
		return lSelf != null && lSelf.mRequest != null && !lSelf.mIsBackground;
	}

	/// <summary>Result of the last finished request: 0 on success, RESULT_ERROR when GetError() is set.</summary>
	public static int GetResult()
	{
		CommunicationManager lSelf = GetInstance();
		return lSelf == null ? RESULT_ERROR : lSelf.mResult;
	}

	/// <summary>Why the last finished request got no answer, or null when it got one.</summary>
	public static string GetError()
	{
		CommunicationManager lSelf = GetInstance();
		return lSelf == null ? "CommunicationManager is not running." : lSelf.mError;
	}

	//----------------------------------------------------------------------------
	// account (local)
	//----------------------------------------------------------------------------

	/// <summary>My user code, the one friends enter; empty before registration.</summary>
	public static string GetUserCode()
	{
		CommunicationManager lSelf = GetInstance();
		return lSelf == null ? string.Empty : lSelf.mUserCode;
	}

	/// <summary>My nickname, or null before registration.</summary>
	public static string GetNickname()
	{
		CommunicationManager lSelf = GetInstance();
		return lSelf == null ? null : lSelf.mNickname;
	}

	/// <summary>The user code of the player who invited me, empty when none was entered.</summary>
	public static string GetIntroducer()
	{
		CommunicationManager lSelf = GetInstance();
		return lSelf == null ? string.Empty : lSelf.mIntroducer;
	}

	public static void SetIntroducer(string iUserCode)
	{
		CommunicationManager lSelf = GetInstance();
		if (lSelf == null)
		{
			return;
		}
		lSelf.mIntroducer = iUserCode ?? string.Empty;
		PlayerPrefs.SetString(KEY_INTRODUCER, lSelf.mIntroducer);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// 0 valid, 1 empty, 2 a character other than letters, digits and " _-.", 3 longer than
	/// NICKNAME_LENGTH_MAX.
	/// </summary>
	public static int IsValidNickname(string iNickname)
	{
		if (iNickname == null || iNickname.Trim().Length == 0)
		{
			return 1;
		}
		foreach (char c in iNickname)
		{
			if (!char.IsLetterOrDigit(c) && NICKNAME_SYMBOLS.IndexOf(c) < 0)
			{
				return 2;
			}
		}
		if (iNickname.Length > NICKNAME_LENGTH_MAX)
		{
			return 3;
		}
		return 0;
	}

	/// <summary>0 valid, 1 empty or too short, 2 a character other than 0-9, 3 too long.</summary>
	public static int IsValidUserCode(string iUserCode)
	{
		if (string.IsNullOrEmpty(iUserCode))
		{
			return 1;
		}
		foreach (char c in iUserCode)
		{
			if (c < '0' || c > '9')
			{
				return 2;
			}
		}
		if (iUserCode.Length > USERCODE_LENGTH)
		{
			return 3;
		}
		return iUserCode.Length < USERCODE_LENGTH ? 1 : 0;
	}

	//----------------------------------------------------------------------------
	// rewards (local)
	//----------------------------------------------------------------------------

	/// <summary>Coins for a player who entered my code, as text for the messages.</summary>
	public static string GetInviteReward()
	{
		return INVITE_REWARD.ToString();
	}

	public static void PayInviteReward()
	{
		Player.GetInstance().AddMoney(INVITE_REWARD);
	}

	/// <summary>Coins for a visit in which iQuantity cars were crashed.</summary>
	public static int GetAccessReward(int iQuantity)
	{
		return ACCESS_REWARD_PER_COUNT * iQuantity;
	}

	public static void PayAccessReward(int iQuantity)
	{
		Player.GetInstance().AddMoney(GetAccessReward(iQuantity));
	}

	//----------------------------------------------------------------------------
	// requests: each returns true when it was sent
	//----------------------------------------------------------------------------

	/// <summary>Asks whether the server knows this device; IsRegister() then tells.</summary>
	public static bool CheckRegist()
	{
		return Send("CheckRegist", new WWWForm(), false, delegate(Dictionary< string, object > iAnswer) {
			if (GetBool(iAnswer, "registered"))
			{
				GetInstance().SetAccount(GetString(iAnswer, "userCode"), GetString(iAnswer, "nickname"), GetString(iAnswer, "introducer"));
			}
			else
			{
				GetInstance().SetAccount(string.Empty, null, string.Empty);
			}
		});
	}

	/// <summary>Registers this device under a nickname; the result is RESULT_NICKNAME_USED when taken.</summary>
	public static bool Regist(string iNickname)
	{
		WWWForm lForm = new WWWForm();
		lForm.AddField("nickname", iNickname);
		return Send("Regist", lForm, false, delegate(Dictionary< string, object > iAnswer) {
			GetInstance().SetAccount(GetString(iAnswer, "userCode"), GetString(iAnswer, "nickname"), GetString(iAnswer, "introducer"));
		});
	}

	/// <summary>Names the player who invited me; they get an invite to claim.</summary>
	public static bool InputInviteCode(string iInviteCode)
	{
		WWWForm lForm = new WWWForm();
		lForm.AddField("userCode", iInviteCode);
		return Send("InputInviteCode", lForm, true, null);
	}

	/// <summary>Binds a Facebook ID to me; SKIP when it already was.</summary>
	public static bool SetFacebookID(string iFacebookID)
	{
		WWWForm lForm = new WWWForm();
		lForm.AddField("facebookID", iFacebookID);
		return Send("SetFacebookID", lForm, true, null);
	}

	/// <summary>My friends, my requests and the requests to me, for GetFriends().</summary>
	public static bool GetFriendList()
	{
		return Send("GetFriendList", new WWWForm(), true, delegate(Dictionary< string, object > iAnswer) {
			GetInstance().mFriends = ToFriends(iAnswer, "friends");
		});
	}

	/// <summary>The players among these Facebook IDs, for GetFacebookFriends().</summary>
	public static bool GetFacebookFriends(string[] iFacebookIDs)
	{
		WWWForm lForm = new WWWForm();
		lForm.AddField("facebookIDs", iFacebookIDs == null ? string.Empty : string.Join(",", iFacebookIDs));
		return Send("GetFacebookFriends", lForm, true, delegate(Dictionary< string, object > iAnswer) {
			GetInstance().mFacebookFriends = ToFriends(iAnswer, "friends");
		});
	}

	public static bool RequestFriend(string iUserCode)
	{
		return SendUserCode("RequestFriend", iUserCode);
	}

	public static bool ApproveFriend(string iUserCode)
	{
		return SendUserCode("ApproveFriend", iUserCode);
	}

	/// <summary>Ends a friendship, withdraws my request or turns down theirs.</summary>
	public static bool RemoveFriend(string iUserCode)
	{
		return SendUserCode("RemoveFriend", iUserCode);
	}

	/// <summary>Loads a player's uploaded city for GetCityData() (null when they uploaded none).</summary>
	public static bool GetFriendCity(string iFriendName, string iUserCode)
	{
		WWWForm lForm = new WWWForm();
		lForm.AddField("userCode", iUserCode);
		return Send("GetFriendCity", lForm, true, delegate(Dictionary< string, object > iAnswer) {
			GetInstance().SetLoadedCity(iAnswer, iFriendName);
		});
	}

	/// <summary>Loads the most visited city of another player.</summary>
	public static bool GetPopularCity()
	{
		return Send("GetPopularCity", new WWWForm(), true, delegate(Dictionary< string, object > iAnswer) {
			GetInstance().SetLoadedCity(iAnswer, null);
		});
	}

	public static bool UploadCity(CityData iCityData)
	{
		WWWForm lForm = new WWWForm();
		lForm.AddField("city", iCityData.Encode());
		return Send("UploadCity", lForm, true, null);
	}

	/// <summary>Tells a visited player that I crashed iCrashCount of their cars.</summary>
	public static bool AddActivity(string iUserCode, int iCrashCount)
	{
		WWWForm lForm = new WWWForm();
		lForm.AddField("userCode", iUserCode);
		lForm.AddField("quantity", iCrashCount);
		return Send("AddActivity", lForm, true, null);
	}

	/// <summary>The unclaimed invites of players who entered my code.</summary>
	public static bool GetInviteList()
	{
		return Send("GetInviteList", new WWWForm(), true, delegate(Dictionary< string, object > iAnswer) {
			GetInstance().mInvites = ToInvites(iAnswer);
		});
	}

	/// <summary>The visits to my city not yet received.</summary>
	public static bool GetActivityList()
	{
		return Send("GetActivityList", new WWWForm(), true, delegate(Dictionary< string, object > iAnswer) {
			GetInstance().mActivities = ToActivities(iAnswer);
		});
	}

	/// <summary>The presents to me not yet received.</summary>
	public static bool GetPresentList()
	{
		return Send("GetPresentList", new WWWForm(), true, delegate(Dictionary< string, object > iAnswer) {
			GetInstance().mPresents = ToPresents(iAnswer);
		});
	}

	/// <summary>A token that the next SendPresent must carry.</summary>
	public static bool GetOneTimePassword()
	{
		return Send("GetOneTimePassword", new WWWForm(), true, delegate(Dictionary< string, object > iAnswer) {
			GetInstance().mOneTimePassword = GetString(iAnswer, "password");
		});
	}

	public static bool SendPresent(string iUserCode, int iItemType, int iItemID, int iQuantity)
	{
		CommunicationManager lSelf = GetInstance();
		WWWForm lForm = new WWWForm();
		lForm.AddField("userCode", iUserCode);
		lForm.AddField("itemType", iItemType);
		lForm.AddField("itemID", iItemID);
		lForm.AddField("quantity", iQuantity);
		lForm.AddField("password", lSelf == null ? null : lSelf.mOneTimePassword);
		return Send("SendPresent", lForm, true, delegate(Dictionary< string, object > iAnswer) {
			GetInstance().mOneTimePassword = null;
		});
	}

	/// <summary>Claims a present; GetReceivedPresent() then holds it.</summary>
	public static bool ReceivePresent(string iPresentID)
	{
		WWWForm lForm = new WWWForm();
		lForm.AddField("id", iPresentID);
		return Send("ReceivePresent", lForm, true, delegate(Dictionary< string, object > iAnswer) {
			GetInstance().mReceivedPresent = ToPresent(iAnswer["present"] as Dictionary< string, object >);
		});
	}

	public static bool UpdateActivity(string iActivityID, bool iIsReceived)
	{
		WWWForm lForm = new WWWForm();
		lForm.AddField("id", iActivityID);
		lForm.AddField("received", iIsReceived ? 1 : 0);
		return Send("UpdateActivity", lForm, true, null);
	}

	/// <summary>Claims the invite of the player with this code (an invite has no ID of its own).</summary>
	public static bool InviteReward(string iUserCode)
	{
		return SendUserCode("InviteReward", iUserCode);
	}

	/// <summary>
	/// Refreshes the notice count and the three notice lists in the background, when the slot is
	/// free; GetNoticeCount() reads the count later.
	/// </summary>
	public static void AsyncGetNoticeCount()
	{
		CommunicationManager lSelf = GetInstance();
		if (lSelf == null || lSelf.mRequest != null)
		{
			return;
		}
		bool lIsSent = Send("GetNoticeCount", new WWWForm(), true, delegate(Dictionary< string, object > iAnswer) {
			CommunicationManager lManager = GetInstance();
			lManager.mNoticeCount = GetInt(iAnswer, "count");
			lManager.mInvites = ToInvites(iAnswer);
			lManager.mActivities = ToActivities(iAnswer);
			lManager.mPresents = ToPresents(iAnswer);
		});
		lSelf.mIsBackground = lIsSent;
	}

	/// <summary>Drops the notice-count poll, if it is waiting, so its answer is never read.</summary>
	public static void AbortGetNoticeCount()
	{
		CommunicationManager lSelf = GetInstance();
		if (lSelf != null && lSelf.mRequest != null && lSelf.mIsBackground)
		{
			lSelf.mRequest = null;
			lSelf.mOnSuccess = null;
			lSelf.mIsBackground = false;
		}
	}

	//----------------------------------------------------------------------------
	// answers
	//----------------------------------------------------------------------------

	/// <summary>The last friend list: never null, and the same objects until the next one.</summary>
	public static Friend[] GetFriends()
	{
		CommunicationManager lSelf = GetInstance();
		return lSelf == null ? new Friend[0] : lSelf.mFriends;
	}

	public static Friend[] GetFacebookFriends()
	{
		CommunicationManager lSelf = GetInstance();
		return lSelf == null ? new Friend[0] : lSelf.mFacebookFriends;
	}

	public static Invite[] GetInvites()
	{
		CommunicationManager lSelf = GetInstance();
		return lSelf == null ? new Invite[0] : lSelf.mInvites;
	}

	public static Activity[] GetActivities()
	{
		CommunicationManager lSelf = GetInstance();
		return lSelf == null ? new Activity[0] : lSelf.mActivities;
	}

	public static Present[] GetPresents()
	{
		CommunicationManager lSelf = GetInstance();
		return lSelf == null ? new Present[0] : lSelf.mPresents;
	}

	public static Present GetReceivedPresent()
	{
		CommunicationManager lSelf = GetInstance();
		return lSelf == null ? null : lSelf.mReceivedPresent;
	}

	/// <summary>The city last loaded, or null when its owner uploaded none.</summary>
	public static CityData GetCityData()
	{
		CommunicationManager lSelf = GetInstance();
		return lSelf == null ? null : lSelf.mCityData;
	}

	/// <summary>The owner of the city last loaded; empty before any.</summary>
	public static string GetLoadedUserCode()
	{
		CommunicationManager lSelf = GetInstance();
		return lSelf == null ? string.Empty : lSelf.mLoadedUserCode;
	}

	/// <summary>The owner's nickname of the city last loaded, for the friend city's title.</summary>
	public static string GetLoadedNickname()
	{
		CommunicationManager lSelf = GetInstance();
		return lSelf == null ? null : lSelf.mLoadedNickname;
	}

	public static int GetNoticeCount()
	{
		CommunicationManager lSelf = GetInstance();
		return lSelf == null ? 0 : lSelf.mNoticeCount;
	}

	public static void SetNoticeCount(int iCount)
	{
		CommunicationManager lSelf = GetInstance();
		if (lSelf != null)
		{
			lSelf.mNoticeCount = iCount;
		}
	}

	//----------------------------------------------------------------------------
	// inner
	//----------------------------------------------------------------------------

	private static bool SendUserCode(string iName, string iUserCode)
	{
		WWWForm lForm = new WWWForm();
		lForm.AddField("userCode", iUserCode);
		return Send(iName, lForm, true, null);
	}

	/// <summary>
	/// Sends a request in the slot. It fails when the manager is missing, when another request
	/// (not the notice-count poll, which is dropped) is waiting, or when iNeedsAccount and this
	/// device is not registered.
	/// </summary>
	private static bool Send(string iName, WWWForm iForm, bool iNeedsAccount, Action< Dictionary< string, object > > iOnSuccess)
	{
		CommunicationManager lSelf = GetInstance();
		if (!IsInitialize())
		{
			return false;
		}
		if (lSelf.mRequest != null && !lSelf.mIsBackground)
		{
			return false;
		}
		if (iNeedsAccount && !IsRegister())
		{
			return false;
		}
		iForm.AddField("uuid", lSelf.mUUID);
		lSelf.mRequest = new WWW(lSelf.ServerURL + iName, iForm);
		lSelf.mIsBackground = false;
		lSelf.mOnSuccess = iOnSuccess;
		return true;
	}

	private void SetAccount(string iUserCode, string iNickname, string iIntroducer)
	{
		mUserCode = iUserCode ?? string.Empty;
		mNickname = iNickname;
		mIntroducer = iIntroducer ?? string.Empty;
		PlayerPrefs.SetString(KEY_USERCODE, mUserCode);
		if (mNickname == null)
		{
			PlayerPrefs.DeleteKey(KEY_NICKNAME);
		}
		else
		{
			PlayerPrefs.SetString(KEY_NICKNAME, mNickname);
		}
		PlayerPrefs.SetString(KEY_INTRODUCER, mIntroducer);
		PlayerPrefs.Save();
	}

	private void SetLoadedCity(Dictionary< string, object > iAnswer, string iOwnerName)
	{
		mLoadedUserCode = GetString(iAnswer, "userCode") ?? string.Empty;
		mLoadedNickname = GetString(iAnswer, "nickname") ?? iOwnerName;
		string lCity = GetString(iAnswer, "city");
		mCityData = null;
		if (!string.IsNullOrEmpty(lCity))
		{
			mCityData = new CityData();
			mCityData.Decode(lCity);
		}
	}

	private static string GetString(Dictionary< string, object > iData, string iKey)
	{
		object lValue;
		return iData.TryGetValue(iKey, out lValue) ? lValue as string : null;
	}

	private static int GetInt(Dictionary< string, object > iData, string iKey)
	{
		object lValue;
		return iData.TryGetValue(iKey, out lValue) && lValue is long ? (int)(long)lValue : 0;
	}

	private static bool GetBool(Dictionary< string, object > iData, string iKey)
	{
		object lValue;
		return iData.TryGetValue(iKey, out lValue) && lValue is bool && (bool)lValue;
	}

	private static List< Dictionary< string, object > > GetList(Dictionary< string, object > iData, string iKey)
	{
		List< Dictionary< string, object > > lList = new List< Dictionary< string, object > >();
		object lValue;
		if (iData.TryGetValue(iKey, out lValue) && lValue is List< object >)
		{
			foreach (object lItem in (List< object >)lValue)
			{
				lList.Add((Dictionary< string, object >)lItem);
			}
		}
		return lList;
	}

	private static Friend[] ToFriends(Dictionary< string, object > iAnswer, string iKey)
	{
		List< Dictionary< string, object > > lList = GetList(iAnswer, iKey);
		Friend[] lFriends = new Friend[lList.Count];
		for (int i = 0; i < lFriends.Length; ++i)
		{
			lFriends[i] = new Friend();
			lFriends[i].UserCode	= GetString(lList[i], "UserCode");
			lFriends[i].FriendName	= GetString(lList[i], "FriendName");
			lFriends[i].FacebookID	= GetString(lList[i], "FacebookID");
			lFriends[i].State		= (FriendState)GetInt(lList[i], "State");
		}
		return lFriends;
	}

	private static Invite[] ToInvites(Dictionary< string, object > iAnswer)
	{
		List< Dictionary< string, object > > lList = GetList(iAnswer, "invites");
		Invite[] lInvites = new Invite[lList.Count];
		for (int i = 0; i < lInvites.Length; ++i)
		{
			lInvites[i] = new Invite();
			lInvites[i].UserCode		= GetString(lList[i], "UserCode");
			lInvites[i].FriendName		= GetString(lList[i], "FriendName");
			lInvites[i].ItemType		= (InviteItem)GetInt(lList[i], "ItemType");
			lInvites[i].ItemID			= GetInt(lList[i], "ItemID");
			lInvites[i].Quantity		= GetInt(lList[i], "Quantity");
			lInvites[i].ItemReceived	= GetBool(lList[i], "ItemReceived");
			lInvites[i].Created			= GetString(lList[i], "Created");
		}
		return lInvites;
	}

	private static Activity[] ToActivities(Dictionary< string, object > iAnswer)
	{
		List< Dictionary< string, object > > lList = GetList(iAnswer, "activities");
		Activity[] lActivities = new Activity[lList.Count];
		for (int i = 0; i < lActivities.Length; ++i)
		{
			lActivities[i] = new Activity();
			lActivities[i].ID			= GetString(lList[i], "ID");
			lActivities[i].UserCode		= GetString(lList[i], "UserCode");
			lActivities[i].FriendName	= GetString(lList[i], "FriendName");
			lActivities[i].ItemType		= (InviteItem)GetInt(lList[i], "ItemType");
			lActivities[i].ItemID		= GetInt(lList[i], "ItemID");
			lActivities[i].Quantity		= GetInt(lList[i], "Quantity");
			lActivities[i].IsReceived	= GetBool(lList[i], "IsReceived");
			lActivities[i].Created		= GetString(lList[i], "Created");
		}
		return lActivities;
	}

	private static Present[] ToPresents(Dictionary< string, object > iAnswer)
	{
		List< Dictionary< string, object > > lList = GetList(iAnswer, "presents");
		Present[] lPresents = new Present[lList.Count];
		for (int i = 0; i < lPresents.Length; ++i)
		{
			lPresents[i] = ToPresent(lList[i]);
		}
		return lPresents;
	}

	private static Present ToPresent(Dictionary< string, object > iData)
	{
		Present lPresent = new Present();
		lPresent.ID			= GetString(iData, "ID");
		lPresent.UserCode	= GetString(iData, "UserCode");
		lPresent.FriendName	= GetString(iData, "FriendName");
		lPresent.ItemType	= (InviteItem)GetInt(iData, "ItemType");
		lPresent.ItemID		= GetInt(iData, "ItemID");
		lPresent.Quantity	= GetInt(iData, "Quantity");
		lPresent.IsReceived	= GetBool(iData, "IsReceived");
		lPresent.Created	= GetString(iData, "Created");
		return lPresent;
	}
}
