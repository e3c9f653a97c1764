/*
 * Fills one friend row. It shows the button group whose index equals the friend's state, writes
 * the friend's name and that state's localized button labels, and starts an icon download when the
 * friend's icon ID is set. GetFriendData returns the friend stored in Setup.
 */
using System.Text;
using UnityEngine;

public class ListItem_Friend : MonoBehaviour {
	public GameObject[] ButtonGroups;
	public SpriteText InfomationText;
	public SpriteText REQUESTING_TownButtonLabel;
	public SpriteText REQUESTING_RemoveButtonLabel;
	public SpriteText PENDING_TownButtonLabel;
	public SpriteText PENDING_AcceptButtonLabel;
	public SpriteText PENDING_RemoveButtonLabel;
	public SpriteText FRIEND_TownButtonLabel;
	public SpriteText FRIEND_RemoveButtonLabel;
	public SpriteText NONE_RequestButtonLabel;
	
	private Friend mFriendData;
	
	public void Setup(Friend iFriendData) {
		mFriendData = iFriendData;
		for(int i=0; i<ButtonGroups.Length; i++) {
			// ButtonGroups must follow FriendState order; a state with value 2, for example,
			// activates only the third group and deactivates the rest.
			ButtonGroups[i].SetActiveRecursively(i == (int)mFriendData.State);
		} 
		
		InfomationText.Text = mFriendData.FriendName;
		
		switch(mFriendData.State) {
		case(FriendState.REQUESTING):
			REQUESTING_TownButtonLabel.Text = GameStrings.GetString("Menu_FriendSection_MoveTown");
			REQUESTING_RemoveButtonLabel.Text = GameStrings.GetString("Menu_FriendSection_Remove");
			break;
		case(FriendState.PENDING):
			PENDING_TownButtonLabel.Text = GameStrings.GetString("Menu_FriendSection_MoveTown");
			PENDING_RemoveButtonLabel.Text = GameStrings.GetString("Menu_FriendSection_Remove");
			PENDING_AcceptButtonLabel.Text = GameStrings.GetString("Menu_FriendSection_Accept");
			break;
		case(FriendState.FRIEND):
			FRIEND_TownButtonLabel.Text = GameStrings.GetString("Menu_FriendSection_MoveTown");
			FRIEND_RemoveButtonLabel.Text = GameStrings.GetString("Menu_FriendSection_Remove");
			break;
		case(FriendState.NONE):
		// States not listed here are handled like NONE and get only the request label.
		default:
			NONE_RequestButtonLabel.Text = GameStrings.GetString("Menu_FriendSection_Request");
			break;
		}
		
		if(iFriendData.FacebookID != null) {
			// A child with the icon component must exist whenever the icon ID is non-null.
			FacebookIcon lFacebookIcon = GetComponentInChildren< FacebookIcon >();
			lFacebookIcon.Download(iFriendData.FacebookID);
		}
	}
	
	public Friend GetFriendData() {
		return mFriendData;
	}
}
