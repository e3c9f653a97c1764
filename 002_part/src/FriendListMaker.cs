using UnityEngine;

/// <summary>
/// Builds a friend list under this object: one row ListItem_NN per friend, copied from
/// FriendListItemResource, with the friend's name in its FriendName child. A row holds a button
/// group per tab, Buttons_0 to Buttons_3 (list, requesting, requests to me, Facebook); only the
/// group of the tab asked for stays active. Buttons sit two levels under the row, as
/// Menu_FriendList reads them, and a button named "Request" carries its Friend as parameter, as
/// Menu_FriendList_Facebook reads it.
/// </summary>
public class FriendListMaker : MonoBehaviour
{
	private const string BUTTON_GROUP_FORMAT = "Buttons_{0}";
	private const int TAB_COUNT = 4;

	public Transform FriendListItemResource;

	public int PositionYInterval = 100;

	Transform[] mListItems;

	/// <summary>Replaces the rows with one per friend; a null list leaves it empty.</summary>
	public void Generate(Friend[] iFriends, int iTab)
	{
		Trash();

		if(iFriends == null) return;
		mListItems = new Transform[iFriends.Length];

		for(int i = 0; i < iFriends.Length; ++i)
		{
			Transform aListItem = (Transform)Instantiate(FriendListItemResource);
			aListItem.parent = transform;
			aListItem.localScale = FriendListItemResource.localScale;
			aListItem.localRotation = Quaternion.identity;
			aListItem.localPosition = new Vector3(0, -i * PositionYInterval, -10f);
			aListItem.name = string.Format("ListItem_{0:00}", i);

			aListItem.FindChild("FriendName").GetComponent<SpriteText>().Text = iFriends[i].FriendName;

			for(int aTab = 0; aTab < TAB_COUNT; ++aTab)
			{
				Transform aGroup = aListItem.FindChild(string.Format(BUTTON_GROUP_FORMAT, aTab));
				if(aGroup != null)
				{
					aGroup.gameObject.SetActiveRecursively(aTab == iTab);
				}
			}

			// The buttons looked for their controller before the row had a parent, so they look again.
			foreach(GARRILIX_ButtonAction aButton in aListItem.GetComponentsInChildren<GARRILIX_ButtonAction>())
			{
				aButton.Setup();
				if(aButton.name == "Request")
				{
					aButton.SetParameter<Friend>(iFriends[i]);
				}
			}

			mListItems[i] = aListItem;
		}
	}

	public void Trash()
	{
		if(mListItems == null) return;
		foreach(Transform aListItem in mListItems)
		{
			Destroy(aListItem.gameObject);
		}
		mListItems = null;
	}
}
