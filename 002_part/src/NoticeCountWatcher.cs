/*
 * Shows the number of pending friend notices on a badge and its child copy, and opens a pop-up
 * when that number rises. Awake reads the count cached by CommunicationManager and starts an async
 * refresh if it is zero. Every WatchInterval seconds, Update compares the cached count with the
 * one last shown. If it grew, Update describes the newest invite, present or activity in a dialog.
 * It then updates the badges and requests the next refresh, so each check shows the value fetched
 * after the previous one. Checks are skipped while the friend menu is booted.
 */
using UnityEngine;

/// <summary>
/// Notice count watcher.
/// </summary>
public class NoticeCountWatcher : MonoBehaviour
{
    public SpriteText NoticeCount;
    public SpriteText ChildNoticeCount;
    public Transform ChildNoticeTrasnfrom;

    int mNoticeCount;

    public float WatchInterval = 3.0f;
    float mWatchCount;

    Transform mTransform;

    bool mIsDialogBooted = false;
    Menu_FriendRoot mMenuFriendRoot = null;
    
    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        mTransform = transform;
        mNoticeCount = CommunicationManager.GetNoticeCount();
        if (mNoticeCount == 0)
        {
            CommunicationManager.AsyncGetNoticeCount();
        }
        ChangeState(mNoticeCount);
    }
    
    /// <summary>
    /// Changes the state.
    /// </summary>
    /// <param name="iCount">I count.</param>
    public void ChangeState(int iCount)
    {
        // A count of zero blanks both badges and turns them 90 degrees about Y so they face
        // edge-on; any other count turns them back to face front with the number.
        if (iCount == 0)
        {
            NoticeCount.Text = string.Empty;
            ChildNoticeCount.Text = string.Empty;
            mTransform.localRotation = Quaternion.Euler(0, 90, 0);
            ChildNoticeTrasnfrom.localRotation = Quaternion.Euler(0, 90, 0);
        }
        else
        {
            NoticeCount.Text = iCount.ToString();
            ChildNoticeCount.Text = iCount.ToString();
            mTransform.localRotation = Quaternion.identity;
            ChildNoticeTrasnfrom.localRotation = Quaternion.identity;
        }
    }

    bool IsFriendMenuActive()
    {
        // The menu is cached once found, and a failed lookup is retried at the next check.
        if (mMenuFriendRoot == null)
        {
            mMenuFriendRoot = GUIManager.GetMenu<Menu_FriendRoot>("Menu_FriendRoot");
            if (mMenuFriendRoot == null)
            {
                return false;
            }
        }
        return mMenuFriendRoot.IsBoot();
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        /// 数秒おきにフレンドから招待されてないか確認する
        mWatchCount += Time.deltaTime;
        if (WatchInterval <= mWatchCount)
        {
            // The timer resets even when the check stops early, so with the friend menu open the
            // next try is a full interval later.
            mWatchCount = 0;
            
            // While the friend menu is booted, the badge, mNoticeCount and the refresh request all
            // stay as they are.
            if (IsFriendMenuActive())
                return;
            
            int aNoticeCount = CommunicationManager.GetNoticeCount();
            
            // Only an increase opens the pop-up (2 → 3 does, 3 → 1 only updates the badge).
            // mIsDialogBooted stops a second pop-up until the first one closes.
            if (mNoticeCount < aNoticeCount && !mIsDialogBooted)
            {
                PopUpCommonDialog();
            }
            
            mNoticeCount = aNoticeCount;
            ChangeState(mNoticeCount);
            CommunicationManager.AsyncGetNoticeCount();
        }
    }

    void PopUpCommonDialog()
    {
        ReceivedItem aReceivedItem = null;

        Invite[] aInviteList = CommunicationManager.GetInvites();
        Present[] aPresentList = CommunicationManager.GetPresents();
        Activity[] aActivityList = CommunicationManager.GetActivities();
            
        // Invites come first, then presents, then activities, and the last element of the chosen
        // list is shown. If all three lists are empty, no dialog opens.
        if (aInviteList != null && 0 < aInviteList.Length)
        {
            aReceivedItem = ReceivedItem.Translate(aInviteList[aInviteList.Length - 1], null);
        }
        else if (aPresentList != null && 0 < aPresentList.Length)
        {
            aReceivedItem = ReceivedItem.Translate(aPresentList[aPresentList.Length - 1], null);
        }
        else if (aActivityList != null && 0 < aActivityList.Length)
        {
            aReceivedItem = ReceivedItem.Translate(aActivityList[aActivityList.Length - 1], null);
        }
            
        /// ===========================================================
        if (aReceivedItem != null)
        {
            // The key is PopupDialog_Received_ plus the type. The second format value depends on
            // the type: the access reward for the activity's quantity, the invite reward, or the
            // name of the building whose ID is the present's item ID.
            string aMessage = GameStrings.GetString("PopupDialog_Received_" + aReceivedItem.Type);
            string aText = string.Empty;

            switch (aReceivedItem.Type)
            {
                case ReceivedItemType.ACTIVITY:
                    aText = string.Format(aMessage, aReceivedItem.FriendName, CommunicationManager.GetAccessReward(aReceivedItem.Quantity));
                    break;
                case ReceivedItemType.INVITE:
                    aText = string.Format(aMessage, aReceivedItem.FriendName, CommunicationManager.GetInviteReward());
                    break;
                case ReceivedItemType.PRESENT:
                    aText = string.Format(aMessage, aReceivedItem.FriendName, Buildings.GetBuilding(aReceivedItem.ItemID).Name);
                    break;
            }
                
            GUIManager.BootCommonDialog(this.gameObject, aText, GUIManager.DIALOG_BUTTON_OK);
            mIsDialogBooted = true;
        }
        /// ===========================================================
    }
    
    void OnDialogFinish(GARRILIX_Dialog iDialog)
    {
        // Any dialog finishing on this object allows the next pop-up.
        mIsDialogBooted = false;
    }
}
