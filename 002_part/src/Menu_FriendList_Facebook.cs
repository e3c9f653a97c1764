/*
 * Shows the player's Facebook friends who are found on the game server and lets the player send
 * them friend requests. The work runs as a chain keyed by mStep. OnBootFinish asks the native
 * layer for the Facebook user, and Facebook_Callback turns each native reply into a server
 * exchange. OnCommunicationFinish turns each server reply into the next native call, until the
 * list is built and mStep reaches STEP_FRIEND_SELECT. A failure while the list loads shows an
 * error dialog and leaves mStep at STEP_NONE, which OnDialogFinish takes as the signal to close
 * the menu.
 */
using UnityEngine;

public class Menu_FriendList_Facebook : Menu_CommunicationBase
{
    // 初期化ステップ定義
    private const int    STEP_NONE               = -1;
    /// <summary>
    /// Steps 0 and 2 wait on a native Facebook reply in Facebook_Callback. Steps 1 and 3 wait on a
    /// server exchange ending in OnCommunicationFinish. Step 4 waits on the player.
    /// </summary>
    private const int    STEP_FACEBOOK_GET_USER  =  0;
    private const int    STEP_SET_FACEBOOK_ID    =  1;
    private const int    STEP_FACEBOOK_GET_FRIENDS  =  2;
    private const int    STEP_GET_FACEBOOK_FRIENDS  =  3;
    private const int    STEP_FRIEND_SELECT      =  4;

    // ウインドウのタイトルのスプライトテキスト
    public SpriteText    Description      = null;

    // テクストマネージャ
    public SpriteTextManager    TextManager     = null;

    // フレンドリスト
    public FriendListMaker    FriendList     = null;

    /// <summary>
    /// Current position in the load chain. It also decides how OnDialogFinish reacts, since
    /// STEP_NONE there closes the menu.
    /// </summary>
    private int          mStep;
    /// <summary>
    /// Friend whose request is being confirmed or sent. It is set by the Request button and cleared
    /// once the result is shown or the player declines. OnCommunicationFinish uses it to recognise
    /// a request reply.
    /// </summary>
    private Friend     mSelectFriend = null;
    private Friend[] mFriendList = null;

    public Menu_FriendList_Facebook()
    :   base()
    {
    }

    public override void Boot(
        GameObject iResumeObject)
    {
        base.Boot( iResumeObject );

        // Reset on every boot so a reopened menu starts the chain from scratch; OnBootFinish sets
        // the first real step.
        this.mStep = STEP_NONE;

        this.mSelectFriend = null;
    }

    protected override void BringIn(
        GameObject iResumeObject)
    {
        base.BringIn(
        iResumeObject);

        // Placeholder until the server friend list arrives in OnCommunicationFinish.
        this.TextManager.SetString("CurrentFriendCount", "--");

        this.UpdateStatus();
    }

    protected override void OnBootFinish()
    {
        base.OnBootFinish();

        // Facebook_Callback handles the GetUser reply only while mStep is STEP_FACEBOOK_GET_USER,
        // which is set just below.
        Native.Facebook_GetUser(base.gameObject);

        this.mStep    = STEP_FACEBOOK_GET_USER;
    }

    public override void OnButtonPressed(
        GARRILIX_ButtonAction    iButton)
    {
        string    lChildName    = iButton.name;

        // Names with the Button_ prefix are checked first, in any step. For example, "Button_Back"
        // strips to "Back" and closes the menu even while the list is loading.
        if (lChildName.StartsWith( "Button_" ))
        {
            string    lButtonName;

            lButtonName    = lChildName.Replace("Button_",string.Empty);

            if (lButtonName == "Back")
            {
                this.Terminate();

                return;
            }
        }

        // Friend rows match by the exact name "Request", and only once the list is shown; each row
        // carries its Friend as a parameter. Anything else, including other Button_ names, goes to
        // the base handler.
        if (
        (this.mStep == STEP_FRIEND_SELECT)
        &&  (iButton.name == "Request")){
            Friend    lFriend;

            lFriend = iButton.GetParameter<Friend>();
            if (lFriend != null)
            {
                string    lMessage = null;

                // Stored before the dialog so OnDialogFinish knows whom to request when the player
                // answers YES.
                this.mSelectFriend = lFriend;

                lMessage    = string.Format(GameStrings.GetString("Communication_FriendRequest_Question"),lFriend.FriendName);
                GUIManager.BootCommonDialog(base.gameObject,lMessage,new int[]{ GUIManager.DIALOG_BUTTON_YES, GUIManager.DIALOG_BUTTON_NO });
            }
        }
        else
        {
            base.OnButtonPressed(iButton);
        }
    }

    protected override void OnCommunicationFinish()
    {
        // Reply to the SetFacebookID exchange. SKIP is accepted like SUCCESS, and the step
        // advances before the native call so Facebook_Callback reads the reply as a friends list.
        if (this.mStep == STEP_SET_FACEBOOK_ID)
        {
            if (  (CommunicationManager.GetResult() == (int)CommunicationResult.SUCCESS)
                ||(CommunicationManager.GetResult() == (int)CommunicationResult.SKIP))
            {
                this.mStep    = STEP_FACEBOOK_GET_FRIENDS;

                Native.Facebook_GetFriends(base.gameObject);
            }
            else
            {
                // エラーダイアログ表示
                string lMessage = GameStrings.GetString("Communication_FriendList_Facebook_FacebookError");
                GUIManager.BootCommonDialog(base.gameObject, lMessage, new int[]{ GUIManager.DIALOG_BUTTON_OK });

                // STEP_NONE makes OnDialogFinish terminate the menu when this error dialog closes.
                this.mStep    = STEP_NONE;
            }
        }
        else if (this.mStep == STEP_GET_FACEBOOK_FRIENDS)
        {
            if (CommunicationManager.GetResult() == (int)CommunicationResult.SUCCESS)
            {
                Friend[] lFriendList;

                lFriendList    = CommunicationManager.GetFacebookFriends();

                // A null list counts as none and falls to the empty branch below.
                this.TextManager.SetString("CurrentFriendCount", (lFriendList == null ? 0 : lFriendList.Length).ToString());

                // A null or empty list still moves on to STEP_FRIEND_SELECT with no rows, and the
                // count label reads "0".
                if (
                    (lFriendList != null)
                &&  (lFriendList.Length > 0))
                {
                    this.FriendList.Generate(lFriendList, Menu_FriendList.TAB_FACEBOOK);
                }
                else
                {
                }

                this.mStep    = STEP_FRIEND_SELECT;
            }
            else
            {
                // エラーダイアログ表示
                string lMessage = GameStrings.GetString("Communication_FriendList_Facebook_FacebookError");
                GUIManager.BootCommonDialog(base.gameObject, lMessage, new int[]{ GUIManager.DIALOG_BUTTON_OK });

                this.mStep    = STEP_NONE;
            }
        }
        else if (this.mSelectFriend != null)
        {
            // Any other reply while a friend is selected answers RequestFriend. Each listed result
            // code maps to its own message, and any other code maps to the generic failure text.
            string    lMessage    = null;
            switch (CommunicationManager.GetResult())
            {
                case (int)CommunicationResult.SUCCESS:
                {
                    lMessage    = GameStrings.GetString("Communication_FriendRequest_Succeeded");
                }
                break;

                case CommunicationManager.RESULT_INVALID_USERCODE:
                {
                    lMessage    = GameStrings.GetString("Communication_InvalidUserCode");
                }
                break;
                case CommunicationManager.RESULT_ALREADY_REQUESTING:
                {
                    lMessage    = GameStrings.GetString("Communication_FriendRequest_RequestingUser");
                }
                break;

                case CommunicationManager.RESULT_ALREADY_REQUESTED:
                {
                    lMessage    = GameStrings.GetString("Communication_FriendRequest_RequestedUser");
                }
                break;

                case CommunicationManager.RESULT_ALREADY_FRIEND:
                {
                    lMessage    = GameStrings.GetString("Communication_FriendRequest_AlreadyApproved");
                }
                break;

                case CommunicationManager.RESULT_NOT_APPROVED:
                {
                    lMessage    = GameStrings.GetString("Communication_FriendRequest_NotApproved");
                }
                break;

                case CommunicationManager.RESULT_FRIENDS_MAX_SELF:
                {
                    lMessage    = GameStrings.GetString("Communication_FriendRequest_FriendsMaxSelf");
                }
                break;

                case CommunicationManager.RESULT_FRIENDS_MAX_TARGET:
                {
                    lMessage    = GameStrings.GetString("Communication_FriendRequest_FriendsMaxTarget");
                }
                break;

                default:
                {
                    lMessage    = GameStrings.GetString("Communication_FriendRequest_Failed");
                }
                break;
            }

            GUIManager.BootCommonDialog(base.gameObject, lMessage, new int[]{ GUIManager.DIALOG_BUTTON_OK });

            // Only a successful request marks the friend as REQUESTING; other results leave its
            // state as it was.
            if (CommunicationManager.GetResult() == (int)CommunicationResult.SUCCESS)
            {
                this.mSelectFriend.State = FriendState.REQUESTING;
            }

            // Cleared now so that when the result dialog closes, OnDialogFinish finds no selection
            // and does nothing.
            this.mSelectFriend = null;
        }

        this.UpdateStatus();
    }

    /// <summary>
    /// Native replies arrive as one string: a tag, "GetUser" or "GetFriends", followed directly by
    /// JSON, which is parsed after the tag is cut off. A reply is used only when its tag fits the
    /// current step.
    /// </summary>
    private void Facebook_Callback(
        string    iParameter)
    {
        if (this.mStep == STEP_FACEBOOK_GET_USER)
        {
            if (iParameter.IndexOf("GetUser") == 0)
            {
                EL_JSONParameters    lParam;

                lParam    = new EL_JSONParameters();
                lParam.SetParameters(iParameter.Substring("GetUser".Length));

                // On true the step moves to STEP_SET_FACEBOOK_ID and the exchange starts. The
                // return skips the reset at the end of the method.
                if (CommunicationManager.SetFacebookID(
                    lParam.GetString("id")))
                {
                    this.mStep    = STEP_SET_FACEBOOK_ID;

                    StartCommunication();

                    return;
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
            }
        }
        else if (this.mStep == STEP_FACEBOOK_GET_FRIENDS)
        {
            if (iParameter.IndexOf("GetFriends") == 0)
            {
                EL_JSONParameters    lParam;

                lParam    = new EL_JSONParameters();
                lParam.SetParameters(iParameter.Substring("GetFriends".Length));

                // The reply must hold "data" as a list whose entries are dictionaries with a
                // string "id", as the casts assume. A list with no entries is handled as an error.
                if (((System.Collections.Generic.List<object>)lParam.Get("data")).Count > 0)
                {
                    string[]    lFriendIDList;
                    System.Collections.Generic.List<object>        lData;

                    lData = (System.Collections.Generic.List<object>)lParam.Get("data");

                    // Keeps only the IDs, in reply order; for example, two entries give a
                    // two-element array for GetFacebookFriends.
                    lFriendIDList = new string[lData.Count];
                    for (int lLoopCount = 0;lLoopCount < lFriendIDList.Length;lLoopCount++)
                    {
                        lFriendIDList[lLoopCount] =    (string)    ((System.Collections.Generic.Dictionary<string, object>)lData[lLoopCount])["id"];
                    }

                    if (CommunicationManager.GetFacebookFriends( lFriendIDList ))
                    {
                        this.mStep    = STEP_GET_FACEBOOK_FRIENDS;

                        StartCommunication();

                        return;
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
            }
        }

        // Every path that did not return ends here, including replies that arrive in any other
        // step. After an error dialog, STEP_NONE makes OnDialogFinish close the menu.
        this.mStep    = STEP_NONE;
    }

    /// <summary>
    /// Serves both the error dialogs and the request confirmation. The OK dialog for a request
    /// result matches neither branch, because mSelectFriend is already null by then.
    /// </summary>
    private void OnDialogFinish(
        GARRILIX_Dialog    iDialog)
    {
        if (mStep == STEP_NONE)
        {
            this.Terminate();
        }
        else if (
            (this.mStep == STEP_FRIEND_SELECT)
        &&  (this.mSelectFriend != null))
        {
            // RequestFriend is called only on YES. If the player says NO, or RequestFriend returns
            // false, the selection is dropped and no exchange starts.
            if ((iDialog.GetResult() == GUIManager.DIALOG_BUTTON_YES)
            &&  (CommunicationManager.RequestFriend(this.mSelectFriend.UserCode)))
            {
                this.StartCommunication();
            }
            else
            {
                this.mSelectFriend = null;
            }
        }
    }

    private void UpdateStatus()
    {
    }

    private void UpdateFriend(
        GameObject    iObject,
        Friend        iFriend)
    {
    }

    /// <summary>
    /// Sets the title text once per object and resets state; Boot resets the same fields again each
    /// time the menu opens.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        this.mStep = STEP_NONE;
        this.mSelectFriend = null;

        Description.Text = GameStrings.GetString("Communication_FriendList_Facebook_Description");
    }
}
