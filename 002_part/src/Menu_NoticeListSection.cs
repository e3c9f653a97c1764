/*
 * Shows received notices as a scroll list and turns a tap on one into a confirmed server action.
 * UpdateListState rebuilds the rows and clears any selection, OnButtonPressed locks a selection
 * and opens a yes/no dialog worded for the tapped button and notice type, and OnDialogFinish runs
 * the chosen visit or receive request through CommunicationManager and Menu_FriendRoot. The lock,
 * chosen operation and selected notice are shared across these steps, and the getters expose them
 * to other code.
 */
using UnityEngine;
using System;

public class Menu_NoticeListSection : MonoBehaviour, GARRILIX_IController
{
	public UI_ScrollList NoticeList;
	public ListItem_Notice NoticeListResource;

	/// <summary>
	/// Set while a notice is being handled; further presses are ignored until it is cleared.
	/// </summary>
	private bool mIsSelected;
	private Menu_FriendRoot.Operation mOperation;
	private ReceivedItem mSelectedNotice;
	private ReceivedItem[] mNoticeLists;
	private ListItem_Notice mSelectedNoticeListItem;

	public void UpdateListState( ReceivedItem[] iItems )
	{
		NoticeList.SetEnabled( true );
		// The list is re-enabled and emptied first, so a null array leaves it empty and disabled.
		NoticeList.ClearItems( true );

		if( iItems == null )
		{
			NoticeList.SetEnabled( false );
			return;
		}

		mNoticeLists = iItems;

		mIsSelected = false;
		mSelectedNoticeListItem = null;
		mSelectedNotice = null;

		// The reported count is the array length, so an empty array reports zero and builds no
		// rows.
		CommunicationManager.SetNoticeCount( iItems.Length );

		for( int i = 0; i < iItems.Length; i++ )
		{
			ListItem_Notice listItem = ( ListItem_Notice )Instantiate( NoticeListResource );
			listItem.Setup( iItems[ i ] );
			NoticeList.AddItem( listItem.gameObject.GetComponent<UI_ScrollListItem>() );

			( listItem.GetComponent<GARRILIX_ButtonGroup>() ).Setup();
		}

		GARRILIX_Button[] buttons = GetComponentsInChildren<GARRILIX_Button>();
		foreach( GARRILIX_Button button in buttons )
		{
			button.Setup();
		}

		mOperation = Menu_FriendRoot.Operation.NONE;
	}

	public void OnButtonPressed( GARRILIX_ButtonAction iButton )
	{
		// Presses are dropped while FacebookTutorialManager reports it is booted or while another
		// notice is still selected.
		if( FacebookTutorialManager.IsBoot() )
		{
			return;
		}

		if( mIsSelected )
		{
			return;
		}

		mIsSelected = true;

		GARRILIX_ButtonGroup group = iButton as GARRILIX_ButtonGroup;
		mSelectedNoticeListItem = group.GetComponent<ListItem_Notice>();
		mSelectedNotice = mSelectedNoticeListItem.GetReceivedItem();
		// A row with no data releases the lock so another row can be tapped.
		if( mSelectedNotice == null )
		{
			mIsSelected = false;
			return;
		}

		GARRILIX_Button button = group.GetCaller() as GARRILIX_Button;
		string message = string.Empty;
		// The caller button's name picks the operation; any other name leaves the message empty
		// and the operation unchanged.
		if( button.name == "TownButton" )
		{
			mOperation = Menu_FriendRoot.Operation.VISIT;
			message = string.Format( GameStrings.GetString( "Menu_FriendTownMoveConfirm" ), mSelectedNotice.FriendName );
		}
		else if( button.name == "ReceiveButton" )
		{
			mOperation = Menu_FriendRoot.Operation.RECEIVE;
			string format = GameStrings.GetString( "Menu_NoticeSection_ReceiveConfirm" );
			string item = string.Empty;
			// The reward text depends on the notice type, e.g. an ACTIVITY notice converts its
			// Quantity through GetAccessReward before formatting; an unlisted type leaves the item
			// text empty.
			switch( mSelectedNotice.Type )
			{
			case ReceivedItemType.PRESENT:
				string presentFormat = GameStrings.GetString( "PresentType_BuildingDraft" );
				item = string.Format( presentFormat, Buildings.GetBuilding( mSelectedNotice.ItemID ).Name );
				break;
			case ReceivedItemType.INVITE:
				{// ボーナスコイン送信
					string rewardFormat = GameStrings.GetString( "RewardCoinFormat" );
					item = string.Format( rewardFormat, CommunicationManager.GetInviteReward() );
				}
				break;
			case ReceivedItemType.ACTIVITY:
				int accessReward = CommunicationManager.GetAccessReward( mSelectedNotice.Quantity );
				item = string.Format( GameStrings.GetString( "Menu_NoticeSectionActivityReward" ), accessReward );
				break;
			default:
				break;
			}
			message = string.Format( format, mSelectedNotice.FriendName, item );
		}

		GUIManager.BootCommonDialog( gameObject, message, new int[] { GUIManager.DIALOG_BUTTON_YES, GUIManager.DIALOG_BUTTON_NO } );
	}

	private void OnDialogFinish( GARRILIX_Dialog iDialog )
	{
		// ダイアログで「はい」が押されたら
		if( iDialog.GetResult() == GUIManager.DIALOG_BUTTON_YES )
		{
			Menu_FriendRoot menu = GUIManager.GetMenu<Menu_FriendRoot>( "Menu_FriendRoot" );

			// The operation is passed to Menu_FriendRoot and the matching CommunicationManager
			// call is made; the lock is cleared here only if that call returns true but
			// StartCommunicationRequest returns false, otherwise it stays set until
			// ReleaseNoticeSelectState or UpdateListState clears it.
			if( mOperation == Menu_FriendRoot.Operation.RECEIVE )
			{
				menu.SetOperation( Menu_FriendRoot.Operation.RECEIVE );

				bool isSucceeded = false;
				switch( mSelectedNotice.Type )
				{
				case ReceivedItemType.ACTIVITY:
					isSucceeded = CommunicationManager.UpdateActivity( mSelectedNotice.ID, true );
					break;
				case ReceivedItemType.INVITE:
					isSucceeded = CommunicationManager.InviteReward( mSelectedNotice.UserCode );
					break;
				case ReceivedItemType.PRESENT:
					isSucceeded = CommunicationManager.ReceivePresent( mSelectedNotice.ID );
					break;
				default:
					break;
				}

				if( isSucceeded )
				{
					if( menu.StartCommunicationRequest( false ) == false )
					{
						mIsSelected = false;
					}
				}
			}
			else if( mOperation == Menu_FriendRoot.Operation.VISIT )
			{
				menu.SetOperation( Menu_FriendRoot.Operation.VISIT );

				bool isVisit = CommunicationManager.GetFriendCity( mSelectedNotice.FriendName, mSelectedNotice.UserCode );
				if( isVisit )
				{
					if( menu.StartCommunicationRequest( false ) == false )
					{
						mIsSelected = false;
					}
				}
			}
		}
		else
		{
			// Answering no drops the selection entirely so any row can be tapped again.
			mIsSelected = false;
			mSelectedNoticeListItem = null;
			mSelectedNotice = null;
		}
	}

	public void ReleaseNoticeSelectState()
	{
		mIsSelected = false;
	}

	public ReceivedItem GetSelectedNotice()
	{
		return( mSelectedNotice );
	}

	public ReceivedItem[] GetStoredNoticeList()
	{
		return( mNoticeLists );
	}

	public ListItem_Notice GetSelectedNoticeListItem()
	{
		return( mSelectedNoticeListItem );
	}
}
