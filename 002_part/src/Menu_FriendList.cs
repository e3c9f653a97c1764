/*
 * Shows the friend list in tabs and runs the list's server actions through a small state machine.
 * mState records which request is pending so OnCommunicationFinish knows how to read the shared
 * CommunicationManager result, and FRIEND_CHECK splits the fetched friends into accepted,
 * requesting and pending arrays for the tabs. Row buttons choose a target from the current tab's
 * array and ask for confirmation; YES queues a remove, approve or city load and starts
 * communication. A successful approve or remove marks the list stale so the next dialog close
 * refetches it, and mCityLoadStarted keeps a second city load from starting.
 */
using UnityEngine;
using System;

public class Menu_FriendList : Menu_CommunicationBase
{
    private enum MenuFriendListState
    {
        NONE,
        FRIEND_CHECK,
        FRIEND_REMOVE,
        FRIEND_APPROVE,
        FRIEND_VISIT,
        VISIT_POPULARCITY,
        INPUT_FRIEND_CODE,
        SEARCH_FACEBOOK,
    }

    /// <summary>
    /// Tab indices match the numbers in the TabButton_ parent names and the positions in
    /// StateTabButtons; only the first three have a friend array behind them.
    /// </summary>
    public const int TAB_LIST = 0;
    public const int TAB_REQUESTING = 1;
    public const int TAB_REQUIERMENT = 2;
    public const int TAB_FACEBOOK = 3;
    public const int TAB_PRESENT = 4;

    private const int FRIEND_MAX = 80;

    public SpriteTextManager TextManager;
    
    public FriendListMaker FriendList;

    public Transform[] StateTabButtons;

    private int mCurrentTab;

    private MenuFriendListState mState;

    private Friend mTargetFriend;

    private Friend[] mFriendList;
    private Friend[] mFriendRequestList;
    private Friend[] mFriendRequirementList;

    /// <summary>
    /// Set when an approve or remove succeeds; OnDialogFinish refetches the list when the result
    /// dialog closes and then clears it.
    /// </summary>
    private bool mFriendListUpdateRequest;
    /// <summary>
    /// Set when a visit or popular-city load begins and cleared on NO, on a refused request or on
    /// failure, so the Visit and VisitPopularCity buttons do nothing in the meantime.
    /// </summary>
    private bool mCityLoadStarted;

    protected override void OnBootFinish()
    {
        base.OnBootFinish();

        mCurrentTab = TAB_LIST;
        mFriendListUpdateRequest = false;
        mCityLoadStarted = false;

        // Without an initialized CommunicationManager only the failure dialog shows and the menu
        // stays open; if GetFriendList returns false the menu terminates instead.
        if (!CommunicationManager.IsInitialize())
        {
            string message = GameStrings.GetString("Communication_InitializeFailed");
            GUIManager.BootCommonDialog(gameObject, message, new int[] { GUIManager.DIALOG_BUTTON_OK});
        }
        else if (CommunicationManager.GetFriendList())
        {
            mState = MenuFriendListState.FRIEND_CHECK;
            StartCommunication();
        }
        else
        {
            Terminate();
        }

        // Placeholder until FRIEND_CHECK fills in the real count; the maximum is fixed at
        // FRIEND_MAX.
        TextManager.SetString("CurrentFriendCount", "--");
        TextManager.SetString("MaxFriendCount", FRIEND_MAX.ToString());
    }

    protected override void OnCommunicationFinish()
    {
        // On a failed request mState becomes NONE, so the switch below does nothing and only the
        // failure dialog shows; a failed city load lets Visit be pressed again.
        if(CommunicationManager.GetError() != null)
        {
            string message = GameStrings.GetString("Communication_CommunicationFailed");
            GUIManager.BootCommonDialog(gameObject, message, new int[] { GUIManager.DIALOG_BUTTON_OK });
            mState = MenuFriendListState.NONE;
            mCityLoadStarted = false;
        }

        switch (mState)
        {
            case MenuFriendListState.FRIEND_CHECK:
                // Two passes: the first counts entries per state to size the arrays exactly, the
                // second fills them. An entry in any other state goes into no array.
                Friend[] friendList = CommunicationManager.GetFriends();
                int friendCount = 0;
                int requestingCount = 0;
                int requirementCount = 0;
                foreach (Friend friend in friendList)
                {
                    switch (friend.State)
                    {
                        case FriendState.FRIEND:
                            ++friendCount;
                            break;
                        case FriendState.PENDING:
                            ++requirementCount;
                            break;
                        case FriendState.REQUESTING:
                            ++requestingCount;
                            break;
                    }
                }

                mFriendList = new Friend[friendCount];
                mFriendRequestList = new Friend[requestingCount];
                mFriendRequirementList = new Friend[requirementCount];

                // The counters are reused as write positions for the second pass.
                requirementCount = requestingCount = friendCount = 0;
                foreach (Friend friend in friendList)
                {
                    switch (friend.State)
                    {
                        case FriendState.FRIEND:
                            mFriendList[friendCount] = friend;
                            ++friendCount;
                            break;
                        case FriendState.REQUESTING:
                            mFriendRequestList[requestingCount] = friend;
                            ++requestingCount;
                            break;
                        case FriendState.PENDING:
                            mFriendRequirementList[requirementCount] = friend;
                            ++requirementCount;
                            break;
                    }
                }


                // This shows the total of all fetched entries, not only accepted friends: 2
                // friends, 1 pending and 1 requesting read as 4.
                TextManager.SetString("CurrentFriendCount", friendList.Length.ToString());

                UpdateTabState();
                break;
            case MenuFriendListState.FRIEND_APPROVE:
                int approveResult = CommunicationManager.GetResult();
                // Starts from the failure text and swaps in the success text; either is formatted
                // with the name of mTargetFriend, chosen when the row button was pressed.
                string message_approve = GameStrings.GetString("Communication_FriendList_ApproveFailed");
                if (approveResult == (int)CommunicationResult.SUCCESS)
                {
                    message_approve = GameStrings.GetString("Communication_FriendList_ApproveSucceeded");
                    mFriendListUpdateRequest = true;
                }
                message_approve = string.Format(message_approve, mTargetFriend.FriendName);

                GUIManager.BootCommonDialog(gameObject, message_approve, new int[] { GUIManager.DIALOG_BUTTON_OK });
                mState = MenuFriendListState.NONE;
                break;
            case MenuFriendListState.FRIEND_REMOVE:
                int removeResult = CommunicationManager.GetResult();
                string message_remove = GameStrings.GetString("Communication_FriendList_RemoveFailed");
                if(removeResult == (int)CommunicationResult.SUCCESS)
                {
                    message_remove = GameStrings.GetString("Communication_FriendList_RemoveSucceeded");
                    mFriendListUpdateRequest = true;
                }
                message_remove = string.Format(message_remove, mTargetFriend.FriendName);

                GUIManager.BootCommonDialog(gameObject, message_remove, new int[] { GUIManager.DIALOG_BUTTON_OK });
                mState = MenuFriendListState.NONE;
                break;
            case MenuFriendListState.FRIEND_VISIT:
                int visitResult = CommunicationManager.GetResult();
                if (visitResult == (int)CommunicationResult.SUCCESS)
                {
                    // Only the friend visit calls GetCityData before loading the Friend scene; the
                    // popular-city path loads it directly.
                    CommunicationManager.GetCityData();

                    SceneManager.LoadScene("Friend");
                }
                else
                {
                    GUIManager.BootCommonDialog(gameObject, GameStrings.GetString("Communication_CommunicationFailed"), new int[] { GUIManager.DIALOG_BUTTON_OK });
                    mCityLoadStarted = false;
                }
                // NONE after either outcome; on failure mCityLoadStarted is also cleared so Visit
                // works again.
                mState = MenuFriendListState.NONE;
                break;
            case MenuFriendListState.VISIT_POPULARCITY:
                int popularCityResult = CommunicationManager.GetResult();
                if (popularCityResult == (int)CommunicationResult.SUCCESS)
                {
                    SceneManager.LoadScene("Friend");
                }
                else
                {
                    GUIManager.BootCommonDialog(gameObject, GameStrings.GetString("Communication_CommunicationFailed"), new int[] { GUIManager.DIALOG_BUTTON_OK });
                    mCityLoadStarted = false;
                }
                mState = MenuFriendListState.NONE;
                break;
        }
    }

    public override void OnButtonPressed(GARRILIX_ButtonAction iButton)
    {
        //タブボタンが押された場合
        if (iButton.name.StartsWith("Tab_"))
        {
            // The tab index comes from the parent's name, e.g. a parent named "TabButton_2"
            // selects TAB_REQUIERMENT; the tab visuals and the list are then redrawn.
            mCurrentTab = int.Parse(iButton.transform.parent.name.Replace("TabButton_", string.Empty));
            UpdateTabState();
            return;
        }

        if (iButton.name.StartsWith("Button_"))
        {
            string name = iButton.name.Replace("Button_", string.Empty);
            if(name == "Back")
            {
                Terminate();
                return;
            }

            if (name == "InputFriendCode")
            {
                GUIManager.BootChildMenu(this, "Menu_ApplyDialog");
                return;
            }

            if (name == "SearchInFacebook")
            {
                GUIManager.BootChildMenu(this, "Menu_FriendList_Facebook");
                return;
            }

            if (name == "VisitPopularCity")
            {
                // Ignored while a city load is under way; the flag is set only once GetPopularCity
                // has accepted the request.
                if(mCityLoadStarted)
                {
                    return;
                }

                if(CommunicationManager.GetPopularCity())
                {
                    mCityLoadStarted = true;
                    mState = MenuFriendListState.VISIT_POPULARCITY;
                    StartCommunication();
                }
                return; 
            }

            string message = null;

            // The row index comes from the grandparent's name, e.g. "ListItem_3" picks the fourth
            // entry of the current tab's array.
            int userIndex = int.Parse(iButton.transform.parent.parent.name.Replace("ListItem_", string.Empty));
            switch(mCurrentTab)
            {
                case TAB_LIST:
                    mTargetFriend = mFriendList[userIndex];
                    break;
                case TAB_REQUESTING:
                    mTargetFriend = mFriendRequestList[userIndex];
                    break;
                case TAB_REQUIERMENT:
                    mTargetFriend = mFriendRequirementList[userIndex];
                    break;
            }
            
            // The three names all set FRIEND_REMOVE and differ only in the confirmation text.
            if (name == "Denial" || name == "Down" || name == "Dissolve")
            {
                switch (name)
                {
                    case "Denial":
                        message = GameStrings.GetString("Communication_Confirm_Denial_Request");
                        break;
                    case "Down":
                        message = GameStrings.GetString("Communication_Confirm_Down");
                        break;
                    case "Dissolve":
                        message = GameStrings.GetString("Communication_Confirm_DissolveFriend");
                        break;
                }

                mState = MenuFriendListState.FRIEND_REMOVE;
            }
            else if(name == "Accept")
            {
                message = GameStrings.GetString("Communication_Confirm_Approve");
                mState = MenuFriendListState.FRIEND_APPROVE;
            }
            else if(name == "Visit")
            {
                if(mCityLoadStarted)
                {
                    return;
                }

                // Unlike the popular city, a friend visit takes the lock before confirmation, so a
                // second Visit press is blocked while the dialog is open; NO, a refused request or
                // a failure clears it.
                mCityLoadStarted = true;
                message = GameStrings.GetString("Communication_Confirm_Visit");
                mState = MenuFriendListState.FRIEND_VISIT;
            }

            // A name that matches no branch leaves message null, so no dialog opens.
            if (message != null)
            {
                GUIManager.BootCommonDialog(gameObject, string.Format(message, mTargetFriend.FriendName), new int[] { GUIManager.DIALOG_BUTTON_YES, GUIManager.DIALOG_BUTTON_NO });
            }
        }
    }

    /// <summary>
    /// Runs for every dialog this menu opens, result notices included; only YES with a pending
    /// remove, approve or visit state queues a request.
    /// </summary>
    private void OnDialogFinish(GARRILIX_Dialog iDialog)
    {
        int result = iDialog.GetResult();

        if (result == GUIManager.DIALOG_BUTTON_YES)
        {
            switch (mState)
            {
                case MenuFriendListState.FRIEND_REMOVE:
                    if (CommunicationManager.RemoveFriend(mTargetFriend.UserCode))
                    {
                        StartCommunication();
                    }
                    break;
                case MenuFriendListState.FRIEND_APPROVE:
                    if (CommunicationManager.ApproveFriend(mTargetFriend.UserCode))
                    {
                        StartCommunication();
                    }
                    break;
                case MenuFriendListState.FRIEND_VISIT:
                    if (CommunicationManager.GetFriendCity(mTargetFriend.FriendName, mTargetFriend.UserCode))
                    {
                        StartCommunication();
                    }
                    else
                    {
                        mCityLoadStarted = false;
                    }
                    break;
            }
        }
        else if (result == GUIManager.DIALOG_BUTTON_NO && mState == MenuFriendListState.FRIEND_VISIT)
        {
            // Declining a visit releases the lock taken when Visit was pressed.
            mCityLoadStarted = false;
        }

        if (mFriendListUpdateRequest)
        {
            // The refetch goes through FRIEND_CHECK, which rebuilds the arrays and redraws the
            // current tab; the flag clears even if GetFriendList returns false.
            if(CommunicationManager.GetFriendList())
            {
                mState = MenuFriendListState.FRIEND_CHECK;
                StartCommunication();
            }
            mFriendListUpdateRequest = false;
        }
    }

    /// <summary>
    /// Lets other code force the same refetch.
    /// </summary>
    public void UpdateStatus()
    {
        if(CommunicationManager.GetFriendList())
        {
            mState = MenuFriendListState.FRIEND_CHECK;
            StartCommunication();
        }
    }

    private void UpdateTabState()
    {
        for(int i = 0 ; i < StateTabButtons.Length ; ++i)
        {
            // Tabs switch appearance by scaling their active and inactive children to one or zero;
            // the loop covers every entry of StateTabButtons.
            if(mCurrentTab == i)
            {
                StateTabButtons[i].FindChild("Tab_Active").localScale = Vector3.one;
                StateTabButtons[i].FindChild("Tab_InActive").localScale = Vector3.zero;
            }
            else
            {
                StateTabButtons[i].FindChild("Tab_Active").localScale = Vector3.zero;
                StateTabButtons[i].FindChild("Tab_InActive").localScale = Vector3.one;
            }
        }

        // TAB_FACEBOOK and TAB_PRESENT only change the tab visuals here; the list is regenerated
        // only for the first three tabs, from the arrays built in FRIEND_CHECK.
        switch(mCurrentTab)
        {
            case TAB_LIST:
                this.FriendList.Generate(mFriendList, mCurrentTab);
                break;
            case TAB_REQUESTING:
                this.FriendList.Generate(mFriendRequestList, mCurrentTab);
                break;
            case TAB_REQUIERMENT:
                this.FriendList.Generate(mFriendRequirementList, mCurrentTab);
                break;
        }
    }
}
