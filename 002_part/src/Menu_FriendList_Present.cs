/*
 * Sends a building draft as a present to one of the player's friends. OnBootFinish checks
 * registration and offers Facebook linking when it is missing; otherwise, or after linking or
 * declining, ConfirmSendDraft asks for confirmation. A YES fetches the friend list, which is
 * filtered to confirmed friends and given to Section. RequestPresent then gets a one-time
 * password, and OnCommunicationFinish chains the SendPresent exchange. Callers read the outcome
 * from mStep through GetProcessResult.
 */
using UnityEngine;

public class Menu_FriendList_Present : Menu_CommunicationBase2
{
    // 初期化ステップ定義
    public const int    STEP_NONE               = -1;
    public const int    STEP_GET_FRIENDLIST = 0;
    public const int    STEP_GET_FRIENDLIST_FAIL = 1;
    public const int    STEP_HASNT_FRIENDLIST = 2;
    public const int    STEP_MAKE_ONETIME_PASSWORD = 3;
    public const int    STEP_PRESENT_FRIEND = 4;
    public const int    STEP_PRESENT_FRIEND_SUCCESS = 5;
    public const int    STEP_PRESENT_FRIEND_FAIL = 6;
    public const int    STEP_FACEBOOK_LINK_FAIL = 7;

    // ウインドウのタイトル
    public SpriteText TitleLabel;
    // フレンド人数
    public SpriteText FriendCount;

    // フレンド一覧
    public Menu_PresentListSection Section = null;

    /// <summary>
    /// True only while the Facebook link question is open, so OnDialogFinish sends that answer to
    /// linking instead of the send flow.
    /// </summary>
    private bool mIsFacebookLinkSuggest = false;

    private int               mStep;
    /// <summary>
    /// Building ID given to Setup. It must be set before ConfirmSendDraft runs, because it names
    /// the building in the message and is sent with the present.
    /// </summary>
    private int               mSendDraftID;
    /// <summary>
    /// True from the one-time password request until SendPresent is issued.
    /// </summary>
    private bool mIsChainCommunication = false;

// カレント
    private Friend    mSelectFriend = null;
    private Friend[]  mFriendList = null;
    private Friend[]  mStateFriendList = null;

    public Menu_FriendList_Present()
    {
    }

    public void Setup(int iSendDraftID)
    {
        this.mSendDraftID = iSendDraftID;
    }

    public override void Boot(
        GameObject    iResumeObject)
    {
        base.Boot(
            iResumeObject);

        this.mStep    = STEP_NONE;

        this.mSelectFriend = null;

        this.mIsChainCommunication = false;
    }

    protected override void BringIn(GameObject iResumeObject)
    {
        base.BringIn(
            iResumeObject);

        // Shows the friend count against a fixed 80; for example, 12 friends reads "12/80".
        FriendCount.Text = string.Format("{0}/{1}", CommunicationManager.GetFriends().Length, 80);

        this.mIsFacebookLinkSuggest = false;
    }

    protected override void OnBootFinish()
    {
        base.OnBootFinish();

        if (CommunicationManager.IsRegister() == false)
        {
            // 登録サジェスト
            string      message = GameStrings.GetString("SuggestUserRegistry");
            // Not registered: only an OK dialog is shown, and no send flow starts from here.
            GUIManager.BootResultDialog(this.gameObject,message, new int[]{ GUIManager.DIALOG_BUTTON_OK });
        }
        else
        {
            // Facebookリンクを問える状態ならば、Facebookリンクを促す
            if (SaveLoadManager.IsFacebookLinked == false)
            {
                this.mIsFacebookLinkSuggest = true;

                string message = GameStrings.GetString("Facebook_TitleLinkCheckConfirm");
                GUIManager.BootResultDialog(this.gameObject,message, new int[]{ GUIManager.DIALOG_BUTTON_YES, GUIManager.DIALOG_BUTTON_NO });
            }
            else
            {
                ConfirmSendDraft();
            }
        }
    }

    private void ConfirmSendDraft()
    {
        // 確認
        {
            string message = GameStrings.GetString("Message_PresentDraftToFriend");
            string    lUpgradeBuildingName;

            // The draft ID is used as the building ID to look up the name put into the message.
            lUpgradeBuildingName = Buildings.GetBuilding(this.mSendDraftID).Name;

            message = string.Format(message, lUpgradeBuildingName);
            GUIManager.BootResultDialog(this.gameObject,message, new int[]{ GUIManager.DIALOG_BUTTON_YES, GUIManager.DIALOG_BUTTON_NO });
        }
    }

    public void RequestPresent()
    {
        Friend    lFriend;

        // Called from outside once a friend is chosen in Section; with nothing selected it does
        // nothing.
        lFriend = this.Section.GetSelectedFriend();

        if (lFriend != null)
        {
            this.mSelectFriend = lFriend;

            if (CommunicationManager.GetOneTimePassword())
            {
                this.mIsChainCommunication = true;
                StartCommunication();
            }

            // The step is set even when GetOneTimePassword returns false and no exchange starts.
            this.mStep    = STEP_MAKE_ONETIME_PASSWORD;
        }
    }

    protected override void OnCommunicationFinish()
    {
        // A transport error overrides the step. mStep becomes STEP_NONE, so none of the step
        // branches below run.
        if(CommunicationManager.GetError() != null)
        {
            string message = GameStrings.GetString("Communication_CommunicationFailed");
            GUIManager.BootResultDialog(this.gameObject, message, new int[]{ GUIManager.DIALOG_BUTTON_OK });

            this.mStep = STEP_NONE;
        }

        if (mStep == STEP_GET_FRIENDLIST)
        {
            if (CommunicationManager.GetResult() == (int)CommunicationResult.SUCCESS)
            {
                mFriendList = CommunicationManager.GetFriends();
                // Only friends in the FRIEND state are offered; entries in any other state are
                // dropped.
                Friend[] lFriendList = Menu_FriendRoot.FilteringFriendList(this.mFriendList, new FriendState[]{ FriendState.FRIEND });
                if(lFriendList == null || lFriendList.Length == 0)
                {
                    this.mStep = STEP_HASNT_FRIENDLIST;
                    string message = GameStrings.GetString("Present_CantSend_NoFriend");
                    GUIManager.BootResultDialog(this.gameObject, message, new int[]{ GUIManager.DIALOG_BUTTON_OK });
                    return;
                }
                // mStep stays STEP_GET_FRIENDLIST, so the branches below are skipped and the menu
                // waits for RequestPresent.
                Section.UpdateListState(lFriendList);
            }
            else
            {
                this.mStep    = STEP_GET_FRIENDLIST_FAIL;
                GUIManager.BootResultDialog(this.gameObject, GameStrings.GetString("Communication_CommunicationFailed"), new int[]{ GUIManager.DIALOG_BUTTON_OK });
                return;
            }
        }

        if (this.mStep == STEP_MAKE_ONETIME_PASSWORD)
        {
            // Reached when the one-time password exchange ended without an error. The present
            // carries the draft type and mSendDraftID to the selected friend's user code.
            if(CommunicationManager.SendPresent(mSelectFriend.UserCode, (int)InviteItem.BUILDING_DRAFT, this.mSendDraftID,1))
            {
                    mStep = STEP_PRESENT_FRIEND;
                    mIsChainCommunication = false;
                    StartCommunication();
                    return;
            }
            else
            {
                mStep = STEP_PRESENT_FRIEND_FAIL;
                string message = GameStrings.GetString("Present_Send_Failed");
                GUIManager.BootResultDialog(this.gameObject, message, new int[]{ GUIManager.DIALOG_BUTTON_OK });
            }
        }

        if (mStep == STEP_PRESENT_FRIEND)
        {
            // The final step, STEP_PRESENT_FRIEND_SUCCESS or STEP_PRESENT_FRIEND_FAIL, stays in
            // mStep for GetProcessResult.
            if (CommunicationManager.GetResult() != (int)CommunicationResult.SUCCESS)
            {
                string message = GameStrings.GetString("Present_Send_Failed");
                GUIManager.BootResultDialog(this.gameObject, message, new int[]{ GUIManager.DIALOG_BUTTON_OK });

                mStep = STEP_PRESENT_FRIEND_FAIL;
            }
            else
            {
                string message = GameStrings.GetString("Present_Send_Success");
                GUIManager.BootResultDialog(this.gameObject, message, new int[]{ GUIManager.DIALOG_BUTTON_OK });

                mStep = STEP_PRESENT_FRIEND_SUCCESS;
            }
        }
    }

    private void OnDialogFinish(GARRILIX_Dialog iDialog)
    {
        //Facebookリンクチェック
        if (mIsFacebookLinkSuggest)
        {
            // YES asks the native layer for the Facebook user, which Facebook_Callback handles. NO
            // goes to the send confirmation after 0.5 seconds.
            if (iDialog.GetResult() == GUIManager.DIALOG_BUTTON_YES)
            {
                Native.Facebook_GetUser(base.gameObject);
            }
            else
            {
                base.Invoke("ConfirmSendDraft", 0.5f);
            }

            this.mIsFacebookLinkSuggest = false;
            return;
        }

        int lDialogResult = iDialog.GetResult();
        // Outside the link question, any answer other than YES closes the menu.
        if (lDialogResult != GUIManager.DIALOG_BUTTON_YES)
        {
            this.Terminate();
            return;
        }
        // A YES before any step has started requests the friend list.
        if( mStep == STEP_NONE)
        {
            if(CommunicationManager.GetFriendList())
            {
                UnityEngine.Debug.Log("Dialog Result STEP_NONE, CommunicationStart");
                this.mStep = STEP_GET_FRIENDLIST;
                StartCommunication();
            }
            else
            {
                UnityEngine.Debug.Log("Dialog Result STEP_GET_FRIENDLIST_FAIL, CommunicationStart");
                this.mStep = STEP_GET_FRIENDLIST_FAIL;
                // This literal text is shown as it stands, without a GameStrings lookup.
                GUIManager.BootResultDialog(
                                                    this.gameObject,
                                                    "getfriendlistfail",
                                                    new int[]{ GUIManager.DIALOG_BUTTON_OK }
                                                );
            }
        }

        // Reached after a YES to the link error dialog, since any other answer already terminated
        // above.
        if(mStep == STEP_FACEBOOK_LINK_FAIL)
        {
            this.Terminate();
            return ;
        }
    }

    private void Facebook_Callback(string    iParameter)
    {
        if (iParameter.IndexOf("GetUser") == 0)
        {
            EL_JSONParameters    lParam    = new EL_JSONParameters();
            lParam.SetParameters(iParameter.Substring("GetUser".Length));

            // On success the link is saved and the send confirmation follows after 0.5 seconds,
            // the same as when linking is declined.
            if (CommunicationManager.SetFacebookID(
                lParam.GetString("id")))
            {
                // Facebookリンク完了
                SaveLoadManager.FacebookLinked();

                base.Invoke("ConfirmSendDraft",0.5f);
            }
        }
        else
        {
            // エラーダイアログ
            string    lMessage;

            lMessage    = GameStrings.GetString("Communication_FriendList_Facebook_FacebookError");

            GUIManager.BootCommonDialog(
                base.gameObject,
                lMessage,
                new int[]{ GUIManager.DIALOG_BUTTON_OK });

            // With this step, OnDialogFinish closes the menu whichever button dismisses the error
            // dialog.
            this.mStep = STEP_FACEBOOK_LINK_FAIL;
        }
    }

    protected override void    Awake()
    {
        base.Awake();

        this.mStep = STEP_NONE;
        this.mSelectFriend = null;
    }

    /// <summary>
    /// Lets the caller tell the one-time password exchange from the present exchange.
    /// </summary>
    public bool IsChainCommunication()
    {
        return this.mIsChainCommunication;
    }
    
    /// <summary>
    /// Returns the raw step value, one of the STEP constants above.
    /// </summary>
    public int GetProcessResult()
    {
        return this.mStep;
    }
}
