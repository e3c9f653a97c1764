/*
 * Lists friends who can be sent a present and asks for confirmation before sending.
 * UpdateListState rebuilds the rows, OnButtonPressed locks the choice and disables the list, and a
 * yes in OnDialogFinish hands off to Menu_FriendList_Present.RequestPresent, which can read the
 * choice through GetSelectedFriend.
 */
using UnityEngine;

public class Menu_PresentListSection : MonoBehaviour, GARRILIX_IController
{
	public UI_ScrollList FriendList;
	public ListItem_Present PresentListResource;

	private bool mIsSelected;
	private Friend mSelectedFriend;

	public void UpdateListState( Friend[] iFriends )
	{
		FriendList.SetEnabled( true );
		FriendList.ClearItems( true );

		if( iFriends == null )
		{
			FriendList.SetEnabled( false );
			return;
		}

		mIsSelected = false;
		mSelectedFriend = null;

		for( int i = 0; i < iFriends.Length; i++ )
		{
			ListItem_Present listItem = ( ListItem_Present )Instantiate( PresentListResource );
			listItem.Setup( iFriends[ i ] );
			FriendList.AddItem( listItem.gameObject.GetComponent<UI_ScrollListItem>() );

			( listItem.GetComponent<GARRILIX_ButtonGroup>() ).Setup();
		}

		GARRILIX_Button[] buttons = GetComponentsInChildren<GARRILIX_Button>();
		foreach( GARRILIX_Button button in buttons )
		{
			button.Setup();
		}
	}

	public void OnButtonPressed( GARRILIX_ButtonAction iButton )
	{
		if( mIsSelected )
		{
			return;
		}

		// The list is disabled along with the lock so no other row responds while the dialog is
		// up; both are undone if the row holds no friend.
		mIsSelected = true;
		FriendList.SetEnabled( false );

		GARRILIX_ButtonGroup group = iButton as GARRILIX_ButtonGroup;
		mSelectedFriend = group.GetComponent<ListItem_Present>().GetFriendData();
		if( mSelectedFriend == null )
		{
			mIsSelected = false;
			FriendList.SetEnabled( true );
			return;
		}

		// 「(friend_name)にプレゼントを送りますか？」
		string message = string.Format( GameStrings.GetString( "PresentConfirmFormat" ), mSelectedFriend.FriendName );
		GUIManager.BootCommonDialog( gameObject, message, new int[]{ GUIManager.DIALOG_BUTTON_YES, GUIManager.DIALOG_BUTTON_NO } );
	}

	private void OnDialogFinish( GARRILIX_Dialog iDialog )
	{
		if( iDialog.GetResult() == GUIManager.DIALOG_BUTTON_YES )
		{
			// After yes the lock and disabled list are kept; here only UpdateListState or a no
			// answer resets them.
			GUIManager.GetMenu<Menu_FriendList_Present>( "Menu_FriendList_Present" ).RequestPresent();
		}
		else
		{
			mIsSelected = false;
			mSelectedFriend = null;
			FriendList.SetEnabled( true );
		}
	}

	public Friend GetSelectedFriend()
	{
		return( mSelectedFriend );
	}
}
