/*
 * Shows the invitation screen: the player's name and user code, buttons that send an invite
 * message containing that code by mail, LINE, Facebook or Twitter, and a reward button that opens
 * the reward-code dialog. Mail and LINE send at once, while Facebook and Twitter first ask through
 * a yes/no dialog. The question flags tell OnDialogFinish which service asked, and the post flags
 * block a second request until that service's callback reports back. UpdateStatus sets the reward
 * button from whether an introducer is already recorded.
 */
using System;
using UnityEngine;

public class Menu_Invite : GARRILIX_Menu
{
	public SpriteTextManager TextManager;
	public GARRILIX_Button RewardButton;

	/// <summary>
	/// Set while a Facebook yes/no dialog is open, and cleared after any dialog finishes.
	/// </summary>
	private bool mFacebookQuestion;
	/// <summary>
	/// Set when a wall post starts and cleared by Facebook_Callback, so the Facebook button does
	/// nothing in between.
	/// </summary>
	private bool mFacebookPost;
	private bool mTwitterQuestion;
	private bool mTwitterPost;

	public override void Boot(GameObject iResumeObject)
	{
		base.Boot(iResumeObject);
		// Boot clears all four flags, so the buttons start ready to ask again.
		this.mFacebookQuestion = false;
		this.mFacebookPost = false;
		this.mTwitterQuestion = false;
		this.mTwitterPost = false;
		this.UpdateStatus();
	}

	public override void OnButtonPressed(GARRILIX_ButtonAction iButton)
	{
		string buttonName = iButton.name.Replace("Button_", string.Empty);
		if (buttonName == "Facebook")
		{
			if (!this.mFacebookPost)
			{
				this.mFacebookQuestion = true;
				string questionText = GameStrings.GetString("Facebook_InviteQuestion");
				GUIManager.BootCommonDialog(base.gameObject, questionText, new int[]
				{
					GUIManager.DIALOG_BUTTON_YES,
					GUIManager.DIALOG_BUTTON_NO
				});
			}
			return;
		}
		if (buttonName == "Mail")
		{
			// The invite text takes the user code as its first format argument, and the mail opens
			// with no recipient.
			string mailBody = string.Format(GameStrings.GetString("InviteMessage"), CommunicationManager.GetUserCode());
			string mailTitle = GameStrings.GetString("Mail_InviteTitle");
			Native.SendMail(string.Empty, mailTitle, mailBody);
			return;
		}
		if (buttonName == "Line")
		{
			string lineMessage = string.Format(GameStrings.GetString("InviteMessage"), CommunicationManager.GetUserCode());
			// The LINE text is URI-escaped before it is handed over, unlike the mail text.
			Native.SendLine(Uri.EscapeUriString(lineMessage));
			return;
		}
		if (buttonName == "Twitter")
		{
			if (!this.mTwitterPost)
			{
				this.mTwitterQuestion = true;
				string questionText = GameStrings.GetString("Twitter_InviteQuestion");
				GUIManager.BootCommonDialog(base.gameObject, questionText, new int[]
				{
					GUIManager.DIALOG_BUTTON_YES,
					GUIManager.DIALOG_BUTTON_NO
				});
			}
			return;
		}
		// Reward has no return, so control goes on to the Back check, which does not match.
		if (buttonName == "Reward")
		{
			GUIManager.BootChildMenu(this, "Menu_RewardDialog");
		}
		if (buttonName == "Back")
		{
			this.Terminate();
		}
	}

	private void Facebook_Callback(string iParameter)
	{
		// The parameter picks the message key, so a parameter X shows Facebook_Invite_X. The OK
		// dialog opened here also ends in OnDialogFinish, where no question flag is set by then.
		string key = string.Format("Facebook_Invite_{0}", iParameter);
		string message = GameStrings.GetString(key);
		GUIManager.BootCommonDialog(base.gameObject, message, new int[] { GUIManager.DIALOG_BUTTON_OK });
		// Clearing the flag lets the Facebook button ask again.
		this.mFacebookPost = false;
	}

	private void Twitter_Callback(string iParameter)
	{
		string key = string.Format("Twitter_Invite_{0}", iParameter);
		string message = GameStrings.GetString(key);
		GUIManager.BootCommonDialog(base.gameObject, message, new int[] { GUIManager.DIALOG_BUTTON_OK });
		this.mTwitterPost = false;
	}

	private void OnDialogFinish(GARRILIX_Dialog iDialog)
	{
		// Only Yes starts a post, and the question flag set by the button picks Facebook or
		// Twitter. Both flags are cleared whatever the answer.
		if (iDialog.GetResult() == GUIManager.DIALOG_BUTTON_YES)
		{
			if (this.mFacebookQuestion)
			{
				this.mFacebookPost = true;
				string message = string.Format(GameStrings.GetString("InviteMessage"), CommunicationManager.GetUserCode());
				Native.Facebook_WallPost(base.gameObject, message, string.Empty);
			}
			if (this.mTwitterQuestion)
			{
				this.mTwitterPost = true;
				string message = string.Format(GameStrings.GetString("InviteMessage"), CommunicationManager.GetUserCode());
				Native.Twitter_Tweets(base.gameObject, message, string.Empty);
			}
		}
		this.mFacebookQuestion = false;
		this.mTwitterQuestion = false;
	}

	protected override void Start()
	{
		base.Start();
		this.TextManager.SetString("Label_UserName", GameStrings.GetString("Label_UserName"));
		this.TextManager.SetString("Label_UserCode", GameStrings.GetString("Label_UserCode"));
		this.TextManager.SetString("Label_InviteFacebook", GameStrings.GetString("Label_InviteFacebook"));
		this.TextManager.SetString("Label_InviteTwitter", GameStrings.GetString("Label_InviteTwitter"));
		this.TextManager.SetString("Label_InviteMail", GameStrings.GetString("Label_InviteMail"));
		this.TextManager.SetString("Label_InviteFriend", GameStrings.GetString("Label_InviteFriend"));
		this.TextManager.SetString("Label_FriendCountStatus", GameStrings.GetString("Label_FriendCountStatus"));
		this.TextManager.SetString("Label_InviteFriend", GameStrings.GetString("Label_InviteFriend"));
		// Both reward texts put the invite reward into their format strings.
		this.TextManager.SetString("Description_InviteReward", string.Format(GameStrings.GetString("Description_InviteReward"), CommunicationManager.GetInviteReward()));
		this.TextManager.SetString("Advice_InviteReward", string.Format(GameStrings.GetString("Advice_InviteReward"), CommunicationManager.GetInviteReward()));
	}

	public void UpdateStatus()
	{
		this.TextManager.SetString("UserCode", CommunicationManager.GetUserCode());
		this.TextManager.SetString("UserName", CommunicationManager.GetNickname());
		// An empty introducer means no reward code has been entered yet, so the button is enabled
		// at full colour. Otherwise it is disabled and dimmed to a quarter of full brightness.
		if (CommunicationManager.GetIntroducer() == string.Empty)
		{
			this.TextManager.SetString("RewardLabel", GameStrings.GetString("ButtonLabel_InputRewardCode"));
			this.RewardButton.SetEnable(true);
			this.RewardButton.GetComponent<UIButton>().SetColor(new Color(1f, 1f, 1f, 1f));
		}
		else
		{
			this.TextManager.SetString("RewardLabel", GameStrings.GetString("ButtonLabel_AlreadyGetReward"));
			this.RewardButton.SetEnable(false);
			this.RewardButton.GetComponent<UIButton>().SetColor(new Color(0.25f, 0.25f, 0.25f, 1f));
		}
	}
}
