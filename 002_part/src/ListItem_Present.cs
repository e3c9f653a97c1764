/*
 * Fills one row of the present-sending list with the friend's name and a localized send label,
 * downloads the friend's icon when its icon ID is set, and keeps the friend for GetFriendData.
 */
using UnityEngine;

public class ListItem_Present : MonoBehaviour {
	public SpriteText FriendNameText;
	public SpriteText SendButtonText;
	
	private Friend mFriendData;
	
	public void Setup(Friend iFriendData) {
		mFriendData = iFriendData;
		FriendNameText.Text = mFriendData.FriendName;
		SendButtonText.Text = GameStrings.GetString("LabelPresentListItemText");
		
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
