/*
 * The touch keyboard is opened from UserCodeWindow, and Update polls it every frame. When editing
 * is done, Update checks the text and copies it into mUserCode only if it is valid. Button_Apply
 * checks mUserCode again before RequestFriend and StartCommunication. OnCommunicationFinish turns
 * the result into a message. Its OK dialog comes back through OnDialogFinish, which closes this
 * menu only once mIsApplied is set.
 */
using UnityEngine;

/// <summary>
/// Friend-code entry dialog: the player types another player's user code on the touch keyboard,
/// it is checked locally, then sent as a friend request, and the answer names each refusal. A
/// successful request closes the dialog when its message is closed.
/// </summary>
public class Menu_ApplyDialog : Menu_CommunicationBase
{
    public SpriteText Description;
    public SpriteText UserCodeLabel;
    public SpriteText UserCode;
    public SpriteText ApplyButton;
    public SpriteText CancelButton;
    /// <summary>
    /// The committed code: it is shown in UserCode and sent on Apply. Only Awake and a valid
    /// finished edit set it.
    /// </summary>
    private string mUserCode;
    /// <summary>
    /// The keyboard text from the frame before, while an edit is open. It is null otherwise.
    /// </summary>
    private string mUserCodeEdit;
    /// <summary>
    /// Non-null only while an edit is in progress. Update clears it when the keyboard reports done.
    /// </summary>
    private TouchScreenKeyboard mKeyboard;
    /// <summary>
    /// Set only by a SUCCESS result, and read by OnDialogFinish to decide whether to close.
    /// </summary>
    private bool mIsApplied;

    /// <summary>
    /// mUserCode is not reset here, so a reused instance shows the code it held before.
    /// </summary>
    public override void Boot(GameObject iResumeObject)
    {
        Description.Text    = GameStrings.GetString("Menu_ApplyDialog_Description");
        UserCodeLabel.Text  = GameStrings.GetString("Label_UserCode");
        ApplyButton.Text    = GameStrings.GetString("Menu_ApplyDialog_ApplyButton");
        CancelButton.Text   = GameStrings.GetString("ButtonLabel_Cancel");
        mKeyboard = null;
        mIsApplied = false;
        UpdateStatus();

        base.Boot(iResumeObject);
    }

    public override void OnButtonPressed(GARRILIX_ButtonAction iButton)
    {
        if (iButton.name == "UserCodeWindow")
        {
            if (mKeyboard == null)
            {
                // The new keyboard starts out holding the committed code, so the player edits it
                // rather than typing from scratch.
                mKeyboard = TouchScreenKeyboard.Open(mUserCode);
            }
            else
            {
                // The keyboard from an edit that is not yet done is shown again, so its text
                // carries on.
                mKeyboard.active = true;
            }
        }
        else if (iButton.name == "Button_Apply")
        {
            // An empty or malformed code never reaches the server.
            if (CommunicationManager.IsValidUserCode(mUserCode) != 0)
            {
                GUIManager.BootCommonDialog(this.gameObject, GameStrings.GetString("Communication_InvalidUserCode"), new int[] { GUIManager.DIALOG_BUTTON_OK });
            }
            else if (CommunicationManager.RequestFriend(mUserCode))
            {
                // Communication starts only when RequestFriend returns true. On false the press
                // does nothing more.
                StartCommunication();
            }
        }
        else if (iButton.name == "Button_Cancel")
        {
            Terminate();
        }
    }

    protected override void OnCommunicationFinish()
    {
        string message;
        // A transport error wins over any result code, so no result code is read after a failed
        // exchange.
        if (CommunicationManager.GetError() != null)
        {
            message = GameStrings.GetString("Communication_CommunicationFailed");
        }
        else
        {
            // The same codes and texts as the Facebook friend search.
            switch (CommunicationManager.GetResult())
            {
            case (int)CommunicationResult.SUCCESS:
                message = GameStrings.GetString("Communication_FriendRequest_Succeeded");
                mIsApplied = true;
                break;
            case CommunicationManager.RESULT_INVALID_USERCODE:
                message = GameStrings.GetString("Communication_InvalidUserCode");
                break;
            case CommunicationManager.RESULT_ALREADY_REQUESTING:
                message = GameStrings.GetString("Communication_FriendRequest_RequestingUser");
                break;
            case CommunicationManager.RESULT_ALREADY_REQUESTED:
                message = GameStrings.GetString("Communication_FriendRequest_RequestedUser");
                break;
            case CommunicationManager.RESULT_ALREADY_FRIEND:
                message = GameStrings.GetString("Communication_FriendRequest_AlreadyApproved");
                break;
            case CommunicationManager.RESULT_NOT_APPROVED:
                message = GameStrings.GetString("Communication_FriendRequest_NotApproved");
                break;
            case CommunicationManager.RESULT_FRIENDS_MAX_SELF:
                message = GameStrings.GetString("Communication_FriendRequest_FriendsMaxSelf");
                break;
            case CommunicationManager.RESULT_FRIENDS_MAX_TARGET:
                message = GameStrings.GetString("Communication_FriendRequest_FriendsMaxTarget");
                break;
            default:
                message = GameStrings.GetString("Communication_FriendRequest_Failed");
                break;
            }
        }
        // Every outcome, refusal or success, ends in this one OK dialog, and its close is handled
        // in OnDialogFinish.
        GUIManager.BootCommonDialog(this.gameObject, message, new int[] { GUIManager.DIALOG_BUTTON_OK });
    }

    private void OnDialogFinish(GARRILIX_Dialog iDialog)
    {
        // After a refusal the dialog stays open so the code can be corrected.
        if (mIsApplied)
        {
            Terminate();
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // An empty start means pressing Apply before any edit fails the local check.
        mUserCode = string.Empty;
        mUserCodeEdit = null;
        mKeyboard = null;
    }

    private void Update()
    {
        if (mKeyboard != null)
        {
            if (mKeyboard.done == true)
            {
                // An invalid entry is discarded and the previous code stays.
                int result = CommunicationManager.IsValidUserCode(mUserCodeEdit);
                if (result == 0)
                {
                    mUserCode = mUserCodeEdit;
                }
                // Clearing both fields ends the edit, so the next UserCodeWindow press opens a
                // fresh keyboard holding mUserCode.
                mUserCodeEdit = null;
                mKeyboard = null;
                // Refreshing here shows the committed code, or the old one if the edit was
                // rejected.
                UpdateStatus();

                if (result == 1)
                {
                    GUIManager.BootCommonDialog(this.gameObject, GameStrings.GetString("Communication_InvalidUserCode"), new int[] { GUIManager.DIALOG_BUTTON_OK });
                }
                else if (result == 2)
                {
                    GUIManager.BootCommonDialog(this.gameObject, GameStrings.GetString("Communication_RegisterUser_NicknameInvalidCharacter"), new int[] { GUIManager.DIALOG_BUTTON_OK });
                }
                else if (result == 3)
                {
                    GUIManager.BootCommonDialog(this.gameObject, GameStrings.GetString("Communication_RegisterUser_NicknameOverCount"), new int[] { GUIManager.DIALOG_BUTTON_OK });
                }
            }
            else
            {
                // The text is copied only in frames before done, so the check above sees the text
                // from the frame before done.
                mUserCodeEdit = mKeyboard.text;
            }
        }
    }

    private void UpdateStatus()
    {
        // Only the committed code is shown here, never the text still being edited.
        UserCode.Text = mUserCode;
    }
}
