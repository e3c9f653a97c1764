/*
 * Fills the invite panel with the player's name, user code, invite reward text, friend slot counts
 * and labels, and routes its buttons by name. Mail and Line send an invite text built from the
 * user code, the code inputs open dialogs under Menu_FriendRoot, and the name window copies the
 * code. Facebook posting is two-stage: a YES/NO question, then a wall post whose result arrives in
 * Facebook_Callback, and mFacebookQuestion stays set across that whole exchange.
 */
using UnityEngine;

public class Menu_FriendInviteSection : MonoBehaviour, GARRILIX_IController
{
    public SpriteText UserNameLabel;
    public SpriteText UserName;
    public SpriteText UserCodeLabel;
    public SpriteText UserCode;
    public SpriteText InviteDescription;

    public SpriteText FacebookInviteLabel;
    public SpriteText LineInviteLabel;
    public SpriteText MailInviteLabel;

    public SpriteText InfomationLabel;
    public SpriteText CurrentFriendCount;
    public SpriteText MaxFriendCount;

    public SpriteText RewardLabel;
    public SpriteText FriendLabel;

    public GARRILIX_Button RewardButton;

    public void UpdateInformation()
    {
        UserNameLabel.Text = GameStrings.GetString("Label_UserName");
        UserName.Text = CommunicationManager.GetNickname();

        UserCodeLabel.Text = GameStrings.GetString("Label_UserCode");
        UserCode.Text = CommunicationManager.GetUserCode();

        string description = GameStrings.GetString("Description_InviteReward");
        string formatedDescription = string.Format(description, CommunicationManager.GetInviteReward());
        InviteDescription.Text = formatedDescription;

        FacebookInviteLabel.Text = GameStrings.GetString("Label_InviteFacebook");
        LineInviteLabel.Text = GameStrings.GetString("Label_InviteLine");
        MailInviteLabel.Text = GameStrings.GetString("Label_InviteMail");

        InfomationLabel.Text = GameStrings.GetString("Label_FriendCountStatus");
        // The first number is the free slot count: with 30 entries from GetFriends the panel reads
        // 50 against 80. Every returned entry counts, whatever its state.
        int maxFriendCount = 80;
        int currentFriendCount = maxFriendCount - CommunicationManager.GetFriends().Length;
        CurrentFriendCount.Text = currentFriendCount.ToString();
        MaxFriendCount.Text = maxFriendCount.ToString();

        RewardLabel.Text = GameStrings.GetString("Label_InviteFriend");
        FriendLabel.Text = GameStrings.GetString("Label_CodeInput");

        string introducer = CommunicationManager.GetIntroducer();
        // The reward button is live only while the introducer equals the empty string; any other
        // value, null included, disables it and dims it to a quarter brightness.
        if (introducer == string.Empty)
        {
            RewardButton.SetEnable(true);
            RewardButton.GetComponent<UIButton>().SetColor(new Color(1, 1, 1, 1));
        }
        else
        {
            RewardButton.SetEnable(false);
            RewardButton.GetComponent<UIButton>().SetColor(new Color(0.25f, 0.25f, 0.25f, 1.0f));
        }
    }

    public void OnButtonPressed(GARRILIX_ButtonAction iButton)
    {
        // All input is ignored while the Facebook tutorial is running.
        if (FacebookTutorialManager.IsBoot())
        {
            return;
        }

        // Strips the prefix so "Button_Mail" becomes "Mail"; code that already has the bare name
        // can call OnButtonPressedByName directly.
        string buttonName = iButton.name.Replace("Button_", string.Empty);
        OnButtonPressedByName(buttonName);
    }

    public void OnButtonPressedByName(string iButtonName)
    {
        switch (iButtonName)
        {
            case "Facebook":
                // Repeated presses do nothing while a question or wall post is outstanding; the
                // flag clears on NO or when Facebook_Callback reports back.
                if (!mFacebookQuestion)
                {
                    mFacebookQuestion = true;
                    GUIManager.BootCommonDialog(gameObject, GameStrings.GetString("Facebook_InviteQuestion"), new int[] { GUIManager.DIALOG_BUTTON_YES, GUIManager.DIALOG_BUTTON_NO });
                }
                break;
            case "Mail":
                string message = string.Format(GameStrings.GetString("InviteMessage"), CommunicationManager.GetUserCode());
                Native.SendMail(string.Empty, GameStrings.GetString("Mail_InviteTitle"), message);
                break;
            case "Line":
                string formatedMessage = string.Format(GameStrings.GetString("InviteMessage"), CommunicationManager.GetUserCode());
                // Only the Line text is URI-escaped before it is handed off; the mail body goes
                // out unescaped.
                Native.SendLine(System.Uri.EscapeUriString(formatedMessage));
                break;
            case "InviteCodeInput":
                // Both code-input dialogs are booted as children of Menu_FriendRoot rather than of
                // this section.
                Menu_FriendRoot menuFriendRoot = GUIManager.GetMenu<Menu_FriendRoot>("Menu_FriendRoot");
                GUIManager.BootChildMenu(menuFriendRoot, "Menu_RewardDialog");
                break;
            case "FriendCodeInput":
                Menu_FriendRoot menuFriendRoot2 = GUIManager.GetMenu<Menu_FriendRoot>("Menu_FriendRoot");
                GUIManager.BootChildMenu(menuFriendRoot2, "Menu_ApplyDialog");
                break;
            case "UserNameWindow":
                Native.SetUsercodeClipboard(CommunicationManager.GetUserCode());
                GUIManager.BootCommonDialog(gameObject, string.Format(GameStrings.GetString("UsercodeCopyed"), CommunicationManager.GetUserCode()),
                    new int[] { GUIManager.DIALOG_BUTTON_OK });
                break;
        }
    }

    private void Facebook_Callback(string iParameter)
    {
        // The result text is looked up by appending the callback parameter to "Facebook_Invite_";
        // the flag is cleared after the dialog is booted, so closing that dialog finds it false
        // and does nothing.
        string key = string.Format("Facebook_Invite_{0}", iParameter);
        string message = GameStrings.GetString(key);
        GUIManager.BootCommonDialog(gameObject, message, new int[] { GUIManager.DIALOG_BUTTON_OK });

        mFacebookQuestion = false;
    }

    private bool mFacebookQuestion;

    private void OnDialogFinish(GARRILIX_Dialog iDialog)
    {
        if (mFacebookQuestion)
        {
            // Any dialog closing while the flag is set counts as the answer: YES posts and keeps
            // the flag for the callback, any other result clears it.
            if (iDialog.GetResult() == GUIManager.DIALOG_BUTTON_YES)
            {
                string message = string.Format(GameStrings.GetString("InviteMessage"), CommunicationManager.GetUserCode());
                Native.Facebook_WallPost(gameObject, message, string.Empty);
            }
            else
            {
                mFacebookQuestion = false;
            }
        }
    }
}
