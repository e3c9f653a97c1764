/*
 * Shows one set of friends as a scroll list and turns a row button press into a confirmed request
 * that Menu_FriendRoot then starts. SaveAndSynthFriendList stores the friend and Facebook lists
 * and cross-fills them by user code, UpdateListState rebuilds the rows, and OnButtonPressed takes
 * a single selection lock and asks for confirmation. On YES, OnDialogFinish sets the operation on
 * the root, queues the matching CommunicationManager request and asks the root to start it. The
 * selected friend and row stay readable through the getters, and ReleaseFriendSelectState clears
 * the lock.
 */
using UnityEngine;

public class Menu_FriendListSection : MonoBehaviour, GARRILIX_IController
{
    public UI_ScrollList FriendList;

    public ListItem_Friend FriendListResource;

    private bool mIsSelected;
    private Menu_FriendRoot.Operation mOperation;

    private Friend mDisplayFriends;
    private Friend mSelectedFriend;
    private Friend[] mFriendLists;
    private Friend[] mFacebookFriendLists;
    private ListItem_Friend mSelectedFriendListItem;

    /// <summary>
    /// Null inputs become empty arrays, so once this has run the list getters do not return null.
    /// </summary>
    public void SaveAndSynthFriendList(Friend[] iFriends, Friend[] iFacebookFriends)
    {
        if (iFriends == null)
        {
            iFriends = new Friend[0];
        }

        if (iFacebookFriends == null)
        {
            iFacebookFriends = new Friend[0];
        }

        mFriendLists = iFriends;
        mFacebookFriendLists = iFacebookFriends;

        // Every pair is compared by user code; on a match the friend entry takes the Facebook ID
        // and the Facebook entry takes the friend's state, e.g. a Facebook entry sharing a code
        // with an accepted friend now reads FRIEND. The Friend objects are changed in place, so
        // the caller's arrays see the change.
        foreach (Friend facebookfriend in mFacebookFriendLists)
        {
            foreach (Friend friend in mFriendLists)
            {
                if (friend.UserCode == facebookfriend.UserCode)
                {
                    friend.FacebookID = facebookfriend.FacebookID;
                    facebookfriend.State = friend.State;
                }
            }
        }
    }

    public void UpdateListState(Friend[] iFriends)
    {
        // The list is cleared before the null check, so a null array leaves an empty, disabled
        // list and the selection fields untouched.
        FriendList.SetEnabled(true);
        FriendList.ClearItems(true);

        if (iFriends == null)
        {
            FriendList.SetEnabled(false);
            return;
        }

        // Rebuilding drops any selection, since the old rows are gone.
        mIsSelected = false;
        mSelectedFriendListItem = null;
        mSelectedFriend = null;

        for (int i = 0; i < iFriends.Length; ++i)
        {
            ListItem_Friend listItem = (ListItem_Friend)Instantiate(FriendListResource);
            listItem.Setup(iFriends[i]);
            FriendList.AddItem(listItem.gameObject.GetComponent<UI_ScrollListItem>());

            listItem.GetComponent<GARRILIX_ButtonGroup>().Setup();
        }

        // After the rows are added, every button under this section is set up again, the new rows'
        // buttons included.
        GARRILIX_Button[] buttons = GetComponentsInChildren<GARRILIX_Button>();
        foreach (GARRILIX_Button button in buttons)
        {
            button.Setup();
        }

        mOperation = Menu_FriendRoot.Operation.NONE;
    }

    public void OnButtonPressed(GARRILIX_ButtonAction iButton)
    {
        if (FacebookTutorialManager.IsBoot())
        {
            return;
        }

        // Only one selection at a time: the lock stays until NO, a request that cannot be queued or
        // started, or ReleaseFriendSelectState.
        if (mIsSelected)
        {
            return;
        }
        mIsSelected = true;
        
        // Row presses arrive through the row's button group; GetCaller tells which child button
        // was pressed.
        GARRILIX_ButtonGroup buttonGroup = iButton as GARRILIX_ButtonGroup;
        mSelectedFriendListItem = buttonGroup.GetComponent<ListItem_Friend>();

        mSelectedFriend = mSelectedFriendListItem.GetFriendData();
        // A row without friend data releases the lock and does nothing.
        if (mSelectedFriend == null)
        {
            mIsSelected = false;
            return;
        }
        GARRILIX_Button caller = buttonGroup.GetCaller() as GARRILIX_Button;
        
        string dialogText = string.Empty;
        string friendName = mSelectedFriend.FriendName;

        if (caller.name == "DeleteButton")
        {
            mOperation = Menu_FriendRoot.Operation.REMOVE;
            // Accepted and pending friends get the dissolve confirmation and requesting ones the
            // remove confirmation; all three queue the same remove request.
            if (mSelectedFriend.State == FriendState.FRIEND)
            {
                dialogText = string.Format(GameStrings.GetString("Menu_FriendSection_DissolveConfirm"), friendName);
            }
            else if (mSelectedFriend.State == FriendState.REQUESTING)
            {
                dialogText = string.Format(GameStrings.GetString("Menu_FriendSection_RemoveConfirm"), friendName);
            }
            else if (mSelectedFriend.State == FriendState.PENDING)
            {
                dialogText = string.Format(GameStrings.GetString("Menu_FriendSection_DissolveConfirm"), friendName);
            }
        }
        else if (caller.name == "TownButton")
        {
            mOperation = Menu_FriendRoot.Operation.VISIT;
            dialogText = string.Format(GameStrings.GetString("Menu_FriendSection_MoveTownConfirm"), friendName);
        }
        else if (caller.name == "AcceptButton")
        {
            mOperation = Menu_FriendRoot.Operation.APPROVE;
            dialogText = string.Format(GameStrings.GetString("Communication_FriendList_ApproveQuestion"), friendName);
        }
        else if (caller.name == "RequestButton")
        {
            mOperation = Menu_FriendRoot.Operation.REQUEST;
            dialogText = string.Format(GameStrings.GetString("Communication_FriendRequest_Question"), friendName);
        }
        GUIManager.BootCommonDialog(gameObject, dialogText, new int[] { GUIManager.DIALOG_BUTTON_YES, GUIManager.DIALOG_BUTTON_NO });
    }

    private void OnDialogFinish(GARRILIX_Dialog iDialog)
    {
        if (iDialog.GetResult() == GUIManager.DIALOG_BUTTON_YES)
        {
            // Each branch sets the operation on the root before queuing; a request that is refused
            // or not started releases the lock at once, while a started one keeps it.
            Menu_FriendRoot menuRoot = GUIManager.GetMenu<Menu_FriendRoot>("Menu_FriendRoot");
            
            //Communication系のリクエストを投げる必要がある場合のみ、Root側でCommunicationを実行。
            if (mOperation == Menu_FriendRoot.Operation.REMOVE)
            {
                menuRoot.SetOperation(Menu_FriendRoot.Operation.REMOVE);
                if(CommunicationManager.RemoveFriend(mSelectedFriend.UserCode))
                {
                    if(!menuRoot.StartCommunicationRequest(true))
                    {
                        mIsSelected = false;
                    }
                }
                else
                {
                    mIsSelected = false;
                }
            }
            else if (mOperation == Menu_FriendRoot.Operation.VISIT)
            {
                menuRoot.SetOperation(Menu_FriendRoot.Operation.VISIT);
                if(CommunicationManager.GetFriendCity(mSelectedFriend.FriendName, mSelectedFriend.UserCode))
                {
                    // Only the visit passes false to StartCommunicationRequest; the other three
                    // pass true.
                    if(!menuRoot.StartCommunicationRequest(false))
                    {
                        mIsSelected = false;
                    }
                }
                else
                {
                    mIsSelected = false;
                }
            }
            else if (mOperation == Menu_FriendRoot.Operation.REQUEST)
            {
                menuRoot.SetOperation(Menu_FriendRoot.Operation.REQUEST);
                if (CommunicationManager.RequestFriend(mSelectedFriend.UserCode))
                {
                    if (!menuRoot.StartCommunicationRequest(true))
                    {
                        mIsSelected = false;
                    }
                }
                else
                {
                    mIsSelected = false;
                }
            }
            else if (mOperation == Menu_FriendRoot.Operation.APPROVE)
            {
                menuRoot.SetOperation(Menu_FriendRoot.Operation.APPROVE);
                if (CommunicationManager.ApproveFriend(mSelectedFriend.UserCode))
                {
                    if (!menuRoot.StartCommunicationRequest(true))
                    {
                        mIsSelected = false;
                    }
                }
                else
                {
                    mIsSelected = false;
                }
            }
        }
        else
        {
            // NO drops the selected friend and row as well as the lock.
            mIsSelected = false;
            mSelectedFriendListItem = null;
            mSelectedFriend = null;
        }
    }

    /// <summary>
    /// Clears only the lock held by a started request; the selected friend and row stay readable
    /// afterwards.
    /// </summary>
    public void ReleaseFriendSelectState()
    {
        mIsSelected = false;
    }

    public Friend GetSelectedFriend()
    {
        return mSelectedFriend;
    }

    public Friend[] GetStoredFriendList()
    {
        return mFriendLists;
    }

    public Friend[] GetStoredFacebookFriendList()
    {
        return mFacebookFriendLists;
    }

    public ListItem_Friend GetSelectedFriendListItem()
    {
        return mSelectedFriendListItem;
    }
}
