/*
 * ReceivedItem flattens three record types (invite, present and activity) into one shape tagged
 * with its source type, and sorts newest first by its Created timestamp. ListItem_Notice fills one
 * notice row from it. It shows the button group matching the type, builds an information string
 * from a per-type template, the friend name and a relative age in seconds, minutes, hours or days,
 * sets the button labels, and starts an icon download when an icon ID is present.
 */
using System;
using System.Text;
using UnityEngine;

public class ReceivedItem : IComparable {
	public string			ID;
	public string 			UserCode;
	public string 			FriendName;
	public InviteItem 		ItemType;
	public int 				ItemID;
	public int 				Quantity;
	public bool 			IsReceived;
	/// <summary>
	/// Holds seconds since 1970-01-01 as a decimal string; CompareTo and the age text both read it
	/// with int.Parse.
	/// </summary>
	public string 			Created;
	public string			FacebookID;
	public ReceivedItemType Type;
	
	public int CompareTo(object obj) {
		// Other minus this reverses numeric order, so sorting puts larger, newer timestamps first.
		// For example, this "100" against other "200" gives 100, which places this after the other
		// item.
		return int.Parse(((ReceivedItem)obj).Created) - int.Parse(this.Created);
	}
	
	public static ReceivedItem Translate(Invite iInvite, string iFacebookID) {
		ReceivedItem lItem = new ReceivedItem();
		// Invites carry no ID of their own, so invite items keep ID null.
		lItem.ID			= null;
		lItem.UserCode		= iInvite.UserCode;
		lItem.FriendName	= iInvite.FriendName;
		lItem.ItemType		= iInvite.ItemType;
		lItem.ItemID		= iInvite.ItemID;
		lItem.Quantity		= iInvite.Quantity;
		lItem.IsReceived	= iInvite.ItemReceived;
		lItem.Created		= iInvite.Created;
		lItem.FacebookID	= iFacebookID;
		lItem.Type			= ReceivedItemType.INVITE;
		return lItem;
	}
	public static ReceivedItem Translate(Present iPresent, string iFacebookID) {
		ReceivedItem lItem = new ReceivedItem();
		lItem.ID			= iPresent.ID;
		lItem.UserCode		= iPresent.UserCode;
		lItem.FriendName	= iPresent.FriendName;
		lItem.ItemType		= iPresent.ItemType;
		lItem.ItemID		= iPresent.ItemID;
		lItem.Quantity		= iPresent.Quantity;
		lItem.IsReceived	= iPresent.IsReceived;
		lItem.Created		= iPresent.Created;
		lItem.FacebookID	= iFacebookID;
		lItem.Type			= ReceivedItemType.PRESENT;
		return lItem;
	}
	public static ReceivedItem Translate(Activity iActivity, string iFacebookID) {
		ReceivedItem lItem = new ReceivedItem();
		lItem.ID			= iActivity.ID;
		lItem.UserCode		= iActivity.UserCode;
		lItem.FriendName	= iActivity.FriendName;
		lItem.ItemType		= iActivity.ItemType;
		lItem.ItemID		= iActivity.ItemID;
		lItem.Quantity		= iActivity.Quantity;
		lItem.IsReceived	= iActivity.IsReceived;
		lItem.Created		= iActivity.Created;
		lItem.FacebookID	= iFacebookID;
		lItem.Type			= ReceivedItemType.ACTIVITY;
		return lItem;
	}
}

public class ListItem_Notice : MonoBehaviour {
	/// <summary>
	/// The age thresholds in seconds are 60, 3600 and 86400.
	/// </summary>
	private const int MINUTE = 60;
	private const int HOUR = MINUTE * 60;
	private const int DAY = HOUR * 24;
	
	public GameObject[] ButtonGroups;
	public SpriteText InfomationText;
	public SpriteText REWARD_ReceiveLabel;
	public SpriteText PRESENT_ReceiveLabel;
	public SpriteText ACTIVITY_ReceiveLabel;
	public SpriteText ACTIVITY_TownLabel;

	private ReceivedItem mItem;
	
	private string GetPastString(string aCreated) {
		System.DateTime lOrigin = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
		// The epoch is shifted to local time so that it can be subtracted from the local
		// DateTime.Now.
		lOrigin = TimeZone.CurrentTimeZone.ToLocalTime(lOrigin);

		System.TimeSpan lDiff = System.DateTime.Now - lOrigin;
		
		// Example: if now is 1,000,000 seconds and Created is "996300", lElapsed is 3700. That is
		// at least HOUR but less than DAY, so the hours format receives 3700 / 3600 = 1 by integer
		// division.
		int lElapsed = (int)lDiff.TotalSeconds - int.Parse(aCreated);
		
		string lPastString = string.Empty;
		if(lElapsed < MINUTE) {
			lPastString = string.Format(GameStrings.GetString("PastMessageFormat_Seconds"),	(lElapsed));
		}
		else if(lElapsed < HOUR) {
			lPastString = string.Format(GameStrings.GetString("PastMessageFormat_Minutes"), (lElapsed/MINUTE));
		}
		else if(lElapsed < DAY) {
			lPastString = string.Format(GameStrings.GetString("PastMessageFormat_Hours"), (lElapsed/HOUR));
		}
		else {
			lPastString = string.Format(GameStrings.GetString("PastMessageFormat_Days"), (lElapsed/DAY));
		}
		return lPastString;
	}
	
	public void Setup(ReceivedItem iReceivedItem) {
		mItem = iReceivedItem;
		for(int i=0; i<ButtonGroups.Length; i++) {
			// ButtonGroups are indexed by ReceivedItemType value, so their order must follow that
			// enum.
			ButtonGroups[i].SetActiveRecursively(i == (int)mItem.Type);
		} 
		
		string lPast = GetPastString(mItem.Created);
			
		string lInformation = string.Empty;
	
		string lTemplate = string.Empty;
		
		switch(mItem.Type) {
		case(ReceivedItemType.INVITE):
			lTemplate = GameStrings.GetString("Menu_NoticeSection_InviteInformation");
			lInformation = string.Format(lTemplate, mItem.FriendName, lPast);
			REWARD_ReceiveLabel.Text = GameStrings.GetString("Menu_NoticeSection_ReceiveButtonLabel");
		break;
		case(ReceivedItemType.ACTIVITY):
			lTemplate = GameStrings.GetString("Menu_NoticeSection_ActivityInformation");
			lInformation = string.Format(lTemplate, mItem.FriendName, lPast);
			ACTIVITY_ReceiveLabel.Text = GameStrings.GetString("Menu_NoticeSection_ReceiveButtonLabel");
			ACTIVITY_TownLabel.Text = GameStrings.GetString("Menu_NoticeSection_VisitButtonLabel");
		break;
		case(ReceivedItemType.PRESENT):
			lTemplate = GameStrings.GetString("Menu_NoticeSection_PresentInformation");
			// Every present is described with the building-draft text, and ItemID must name a
			// known building, because its Name is read directly.
			string lPresentMessage = string.Format(GameStrings.GetString("PresentType_BuildingDraft"), Buildings.GetBuilding(mItem.ItemID).Name);
			// The present template takes three arguments (friend, present text and age), while the
			// invite and activity templates take two.
			lInformation = string.Format(lTemplate, mItem.FriendName, lPresentMessage, lPast);
			PRESENT_ReceiveLabel.Text = GameStrings.GetString("Menu_NoticeSection_ReceiveButtonLabel");
		break;
		}
		
		// A type not covered by the switch leaves the text empty.
		InfomationText.Text = lInformation;
		
		if(mItem.FacebookID != null) {
			FacebookIcon lFacebookIcon = GetComponentInChildren< FacebookIcon >();
			lFacebookIcon.Download(mItem.FacebookID);
		}
	}
	
	public ReceivedItem GetReceivedItem() {
		return mItem;
	}
}
