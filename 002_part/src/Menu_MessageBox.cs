/*
 * Runs a message box with three tabs: presents, activities and invites. After boot it fetches the
 * three lists in a chain: StepInitialize advances mCommunicationState and starts one request, and
 * OnCommunicationFinish turns each answer into MessageInner rows, then calls StepInitialize for
 * the next list. Pressing Receive on an active row starts a request for that row. Its result marks
 * the row inactive, grants the item or reward, saves and reports in a dialog. mCurrentTab picks
 * the list UpdateTabState shows, and mSelectItemIndex carries the pressed row from the button to
 * the result handler.
 */
using System;
using UnityEngine;

public class Menu_MessageBox : Menu_CommunicationBase2
{
	public const int TAB_PRESENT = 0;
	public const int TAB_ACTIVITY = 1;
	public const int TAB_INVITE = 2;
	public SpriteTextManager TextManager;
	public SpriteText Message;
	public MessageListMaker MessageList;
	public Transform[] StateTabButtons;
	/// <summary>
	/// INITIALIZE while the fetch chain runs, and NONE once it ends or fails.
	/// </summary>
	private Menu_MessageBox.State mState;
	/// <summary>
	/// Names the request in flight, which tells OnCommunicationFinish how to read the result; NONE
	/// when no request is running.
	/// </summary>
	private Menu_MessageBox.CommunicationState mCommunicationState;
	private int mCurrentTab;
	/// <summary>
	/// Row of the last Receive press, read again when that request's result arrives.
	/// </summary>
	private int mSelectItemIndex;
	/// <summary>
	/// Each list is kept twice at the same indices: the server records and the rows built from
	/// them.
	/// </summary>
	private Present[] mPresents;
	private MessageInner[] mPresentMessage;
	private Activity[] mActivities;
	private MessageInner[] mActivityMessage;
	private Invite[] mInvites;
	private MessageInner[] mInviteMessage;

	protected override void BringIn(GameObject iResumeObject)
	{
		base.BringIn(iResumeObject);
		// Each boot restarts the fetch chain from the first list with the present tab selected,
		// and shows whatever rows are already stored.
		this.mState = Menu_MessageBox.State.INITIALIZE;
		this.mCommunicationState = Menu_MessageBox.CommunicationState.NONE;
		this.mCurrentTab = TAB_PRESENT;
		this.mSelectItemIndex = 0;
		this.UpdateTabState();
	}

	protected override void OnBootFinish()
	{
		base.OnBootFinish();
		// Without an initialized connection only an error dialog is shown and no request is made.
		// If no list request can be started at all, the menu ends.
		if (!CommunicationManager.IsInitialize())
		{
			string message = GameStrings.GetString("Communication_InitializeFailed");
			GUIManager.BootCommonDialog(base.gameObject, message, new int[] { GUIManager.DIALOG_BUTTON_OK });
		}
		else if (!this.StepInitialize())
		{
			this.Terminate();
		}
	}

	/// <summary>
	/// Starts the next list request and returns true, or sets mState to NONE and returns false when
	/// none is left. A stage whose request the manager refuses is skipped and the next stage is
	/// tried in the same call. For example, from NONE, if GetPresentList returns false, the state
	/// moves to GET_ACTIVITY_LIST and GetActivityList is tried. Called in GET_INVITE_LIST, no
	/// branch matches, so the chain ends.
	/// </summary>
	private bool StepInitialize()
	{
		if (this.mState != Menu_MessageBox.State.INITIALIZE)
		{
			return false;
		}
		if (this.mCommunicationState == Menu_MessageBox.CommunicationState.NONE)
		{
			this.mCommunicationState = Menu_MessageBox.CommunicationState.GET_PRESENT_LIST;
			if (CommunicationManager.GetPresentList())
			{
				this.StartCommunication();
				return true;
			}
		}
		if (this.mCommunicationState == Menu_MessageBox.CommunicationState.GET_PRESENT_LIST)
		{
			this.mCommunicationState = Menu_MessageBox.CommunicationState.GET_ACTIVITY_LIST;
			if (CommunicationManager.GetActivityList())
			{
				this.StartCommunication();
				return true;
			}
		}
		if (this.mCommunicationState == Menu_MessageBox.CommunicationState.GET_ACTIVITY_LIST)
		{
			this.mCommunicationState = Menu_MessageBox.CommunicationState.GET_INVITE_LIST;
			if (CommunicationManager.GetInviteList())
			{
				this.StartCommunication();
				return true;
			}
		}
		this.mState = Menu_MessageBox.State.NONE;
		return false;
	}

	protected override void OnCommunicationFinish()
	{
		// Any error stops the whole chain, including lists not yet fetched, and leaves both states
		// idle.
		if (CommunicationManager.GetError() != null)
		{
			string message = GameStrings.GetString("Communication_CommunicationFailed");
			GUIManager.BootCommonDialog(base.gameObject, message, new int[] { GUIManager.DIALOG_BUTTON_OK });
			this.mState = Menu_MessageBox.State.NONE;
			this.mCommunicationState = Menu_MessageBox.CommunicationState.NONE;
			return;
		}
		switch (this.mCommunicationState)
		{
		case Menu_MessageBox.CommunicationState.GET_PRESENT_LIST:
		{
			// Old data is dropped first, so a failed result leaves this tab empty instead of
			// showing stale rows.
			this.mPresents = null;
			this.mPresentMessage = null;
			int result = CommunicationManager.GetResult();
			if (result == (int)CommunicationResult.SUCCESS)
			{
				this.mPresents = CommunicationManager.GetPresents();
				int count = this.mPresents.Length;
				this.mPresentMessage = new MessageInner[count];
				// Rows match the records one to one, and a row is active only while its present
				// has not been received.
				for (int i = 0; i < count; i++)
				{
					this.mPresentMessage[i] = new MessageInner();
					this.mPresentMessage[i].No = i;
					this.mPresentMessage[i].Title = this.mPresents[i].FriendName;
					this.mPresentMessage[i].IsActive = !this.mPresents[i].IsReceived;
					this.mPresentMessage[i].IsNew = false;
				}
				// The visible list is redrawn only when it belongs to the current tab.
				if (this.mCurrentTab == TAB_PRESENT)
				{
					this.UpdateTabState();
				}
			}
			// Moves on to the next list; once the chain is done, the request state returns to
			// NONE.
			if (!this.StepInitialize())
			{
				this.mCommunicationState = Menu_MessageBox.CommunicationState.NONE;
			}
			break;
		}
		case Menu_MessageBox.CommunicationState.GET_ACTIVITY_LIST:
		{
			this.mActivities = null;
			this.mActivityMessage = null;
			int result = CommunicationManager.GetResult();
			if (result == (int)CommunicationResult.SUCCESS)
			{
				this.mActivities = CommunicationManager.GetActivities();
				int count = this.mActivities.Length;
				this.mActivityMessage = new MessageInner[count];
				for (int j = 0; j < count; j++)
				{
					this.mActivityMessage[j] = new MessageInner();
					this.mActivityMessage[j].No = j;
					this.mActivityMessage[j].Title = this.mActivities[j].FriendName;
					// Received activities start inactive, so Receive ignores them.
					this.mActivityMessage[j].IsActive = !this.mActivities[j].IsReceived;
					this.mActivityMessage[j].IsNew = false;
				}
				if (this.mCurrentTab == TAB_ACTIVITY)
				{
					this.UpdateTabState();
				}
			}
			if (!this.StepInitialize())
			{
				this.mCommunicationState = Menu_MessageBox.CommunicationState.NONE;
			}
			break;
		}
		case Menu_MessageBox.CommunicationState.GET_INVITE_LIST:
		{
			this.mInvites = null;
			this.mInviteMessage = null;
			int result = CommunicationManager.GetResult();
			if (result == (int)CommunicationResult.SUCCESS)
			{
				this.mInvites = CommunicationManager.GetInvites();
				int count = this.mInvites.Length;
				this.mInviteMessage = new MessageInner[count];
				for (int k = 0; k < count; k++)
				{
					this.mInviteMessage[k] = new MessageInner();
					this.mInviteMessage[k].No = k;
					this.mInviteMessage[k].Title = this.mInvites[k].FriendName;
					// Invite rows use ItemReceived rather than IsReceived for the active flag.
					this.mInviteMessage[k].IsActive = !this.mInvites[k].ItemReceived;
					this.mInviteMessage[k].IsNew = false;
				}
				if (this.mCurrentTab == TAB_INVITE)
				{
					this.UpdateTabState();
				}
			}
			// This is the last fetch, so StepInitialize ends the chain here and the state returns
			// to NONE.
			if (!this.StepInitialize())
			{
				this.mCommunicationState = Menu_MessageBox.CommunicationState.NONE;
			}
			break;
		}
		case Menu_MessageBox.CommunicationState.RECEIVE_PRESENT:
		{
			int result = CommunicationManager.GetResult();
			if (result == (int)CommunicationResult.SUCCESS)
			{
				// The row is made inactive before the redraw, so the list shows it as received.
				this.mPresentMessage[this.mSelectItemIndex].IsActive = false;
				Present receivedPresent = CommunicationManager.GetReceivedPresent();
				string buildingName = string.Empty;
				// Only building drafts are applied here, adding Quantity drafts to that building.
				// The dialog always uses the building-draft wording, with an empty name for any
				// other item type.
				if (receivedPresent.ItemType == InviteItem.BUILDING_DRAFT)
				{
					Building building = Buildings.GetBuilding(receivedPresent.ItemID);
					buildingName = building.Name;
					building.AddDraftCount(receivedPresent.Quantity);
				}
				// Progress is saved before the dialog opens.
				SaveLoadManager.Save();
				string succeededFormat = GameStrings.GetString("MessageBox_GetPresentSucceeded");
				string format = GameStrings.GetString("PresentType_BuildingDraft");
				string itemText = string.Format(format, buildingName);
				string message = string.Format(succeededFormat, itemText);
				GUIManager.BootCommonDialog(base.gameObject, message, new int[] { GUIManager.DIALOG_BUTTON_OK });
				this.UpdateTabState();
			}
			else
			{
				GUIManager.BootCommonDialog(base.gameObject, GameStrings.GetString("MessageBox_GetPresentFailed"), new int[] { GUIManager.DIALOG_BUTTON_OK });
			}
			this.mCommunicationState = Menu_MessageBox.CommunicationState.NONE;
			break;
		}
		case Menu_MessageBox.CommunicationState.UPDATE_ACTIVITY:
		{
			int result = CommunicationManager.GetResult();
			if (result == (int)CommunicationResult.SUCCESS)
			{
				this.mActivityMessage[this.mSelectItemIndex].IsActive = false;
				// The activity's Quantity is paid through CommunicationManager, and
				// GetAccessReward gives the amount shown with a dollar sign, so 300 is shown as
				// $300.
				int quantity = this.mActivities[this.mSelectItemIndex].Quantity;
				CommunicationManager.PayAccessReward(quantity);
				int accessReward = CommunicationManager.GetAccessReward(quantity);
				SaveLoadManager.Save();
				string succeededFormat = GameStrings.GetString("MessageBox_GetActivitySucceeded");
				string rewardText = string.Format("${0}", accessReward);
				string message = string.Format(succeededFormat, rewardText);
				GUIManager.BootCommonDialog(base.gameObject, message, new int[] { GUIManager.DIALOG_BUTTON_OK });
				this.UpdateTabState();
			}
			else
			{
				GUIManager.BootCommonDialog(base.gameObject, GameStrings.GetString("MessageBox_GetActivityFailed"), new int[] { GUIManager.DIALOG_BUTTON_OK });
			}
			this.mCommunicationState = Menu_MessageBox.CommunicationState.NONE;
			break;
		}
		case Menu_MessageBox.CommunicationState.INVITE_REWARD:
		{
			int result = CommunicationManager.GetResult();
			if (result == (int)CommunicationResult.SUCCESS)
			{
				this.mInviteMessage[this.mSelectItemIndex].IsActive = false;
				// The invite reward is paid and saved, and the same reward text is then shown in
				// the dialog.
				CommunicationManager.PayInviteReward();
				SaveLoadManager.Save();
				string succeededFormat = GameStrings.GetString("MessageBox_GetRewardSucceeded");
				string inviteReward = CommunicationManager.GetInviteReward();
				string message = string.Format(succeededFormat, inviteReward);
				GUIManager.BootCommonDialog(base.gameObject, message, new int[] { GUIManager.DIALOG_BUTTON_OK });
				this.UpdateTabState();
			}
			else
			{
				GUIManager.BootCommonDialog(base.gameObject, GameStrings.GetString("MessageBox_GetRewardFailed"), new int[] { GUIManager.DIALOG_BUTTON_OK });
			}
			this.mCommunicationState = Menu_MessageBox.CommunicationState.NONE;
			break;
		}
		}
	}

	public override void OnButtonPressed(GARRILIX_ButtonAction iButton)
	{
		if (iButton.name == "Tab_Active" || iButton.name == "Tab_InActive")
		{
			// Tab buttons take their index from the parent name, so TabButton_2 selects the invite
			// tab.
			this.mCurrentTab = int.Parse(iButton.transform.parent.name.Replace("TabButton_", string.Empty));
			this.UpdateTabState();
			return;
		}
		if (iButton.name == "Button_Receive")
		{
			// The row index comes from the parent name, so ListItem_3 is row 3. A press on an
			// inactive row is ignored, and no state is set if the manager refuses to start the
			// request.
			this.mSelectItemIndex = int.Parse(iButton.transform.parent.name.Replace("ListItem_", string.Empty));
			switch (this.mCurrentTab)
			{
			case TAB_PRESENT:
				if (this.mPresentMessage[this.mSelectItemIndex].IsActive)
				{
					string presentID = this.mPresents[this.mSelectItemIndex].ID;
					if (CommunicationManager.ReceivePresent(presentID))
					{
						this.mCommunicationState = Menu_MessageBox.CommunicationState.RECEIVE_PRESENT;
						this.StartCommunication();
					}
				}
				break;
			case TAB_ACTIVITY:
				if (this.mActivityMessage[this.mSelectItemIndex].IsActive)
				{
					string activityID = this.mActivities[this.mSelectItemIndex].ID;
					if (CommunicationManager.UpdateActivity(activityID, true))
					{
						this.mCommunicationState = Menu_MessageBox.CommunicationState.UPDATE_ACTIVITY;
						this.StartCommunication();
					}
				}
				break;
			case TAB_INVITE:
				if (this.mInviteMessage[this.mSelectItemIndex].IsActive)
				{
					string userCode = this.mInvites[this.mSelectItemIndex].UserCode;
					if (CommunicationManager.InviteReward(userCode))
					{
						this.mCommunicationState = Menu_MessageBox.CommunicationState.INVITE_REWARD;
						this.StartCommunication();
					}
				}
				break;
			}
			return;
		}
		if (iButton.name == "Button_Back")
		{
			this.Terminate();
			return;
		}
		// Any other button goes to the base class.
		base.OnButtonPressed(iButton);
	}

	private void UpdateTabState()
	{
		// Each tab button shows its Tab_Active child when selected and its Tab_InActive child
		// otherwise.
		for (int i = 0; i < this.StateTabButtons.Length; i++)
		{
			if (this.mCurrentTab == i)
			{
				this.StateTabButtons[i].FindChild("Tab_Active").localScale = Vector3.one;
				this.StateTabButtons[i].FindChild("Tab_InActive").localScale = Vector3.zero;
			}
			else
			{
				this.StateTabButtons[i].FindChild("Tab_Active").localScale = Vector3.zero;
				this.StateTabButtons[i].FindChild("Tab_InActive").localScale = Vector3.one;
			}
		}
		switch (this.mCurrentTab)
		{
		case TAB_PRESENT:
			// A missing or empty list unhides the empty-list message and clears the list.
			// Otherwise the message is hidden and the rows are drawn.
			if (this.mPresentMessage == null || this.mPresentMessage.Length == 0)
			{
				this.Message.Hide(false);
				this.Message.Text = GameStrings.GetString("MessageBox_PresentListIsEmpty");
				this.MessageList.Generate(null);
			}
			else
			{
				this.Message.Hide(true);
				this.MessageList.Generate(this.mPresentMessage);
			}
			break;
		case TAB_ACTIVITY:
			if (this.mActivityMessage == null || this.mActivityMessage.Length == 0)
			{
				this.Message.Hide(false);
				this.Message.Text = GameStrings.GetString("MessageBox_ActivityListIsEmpty");
				this.MessageList.Generate(null);
			}
			else
			{
				this.Message.Hide(true);
				this.MessageList.Generate(this.mActivityMessage);
			}
			break;
		case TAB_INVITE:
			if (this.mInviteMessage == null || this.mInviteMessage.Length == 0)
			{
				this.Message.Hide(false);
				this.Message.Text = GameStrings.GetString("MessageBox_InviteListIsEmpty");
				this.MessageList.Generate(null);
			}
			else
			{
				this.Message.Hide(true);
				this.MessageList.Generate(this.mInviteMessage);
			}
			break;
		}
	}

	/// <summary>
	/// Values 1 to 3 are the fetch chain in order, and 4 to 6 are the per-row Receive requests.
	/// </summary>
	private enum CommunicationState
	{
		NONE = 0,
		GET_PRESENT_LIST = 1,
		GET_ACTIVITY_LIST = 2,
		GET_INVITE_LIST = 3,
		RECEIVE_PRESENT = 4,
		UPDATE_ACTIVITY = 5,
		INVITE_REWARD = 6
	}

	private enum State
	{
		NONE,
		INITIALIZE
	}
}
