/*
 * Lets the player enter an invite code on the touch-screen keyboard, validate it, and send it
 * through the communication base class. Pressing the code window opens or reactivates the
 * keyboard. Update polls the keyboard each frame and commits the text only when
 * CommunicationManager.IsValidUserCode returns 0. The Reward button validates the code again,
 * submits it and starts communication. On success, OnCommunicationFinish stores the introducer and
 * sets a flag, so that closing the result dialog refreshes the invite menu and ends this one.
 */
using UnityEngine;


public class Menu_RewardDialog : Menu_CommunicationBase
{
	public SpriteTextManager TextManager;
	private TouchScreenKeyboard mKeyboard;
	
	public string Debug_InviteCode;

	/// <summary>
	/// Committed code shown in the IntroducerCode label and sent on Reward; it changes only when a
	/// finished keyboard edit passes validation.
	/// </summary>
	private string mInviteCode;
	private string mInviteCodeEdit;

	private bool mRewardReceived;
	/// <summary>
	/// Set only after a successful submission, so only the success dialog closes this menu; error
	/// dialogs leave it open.
	/// </summary>
	private bool mIsCompleteRewardDialog;
	private bool mIsGetRewardDialog;
	
	public Menu_RewardDialog() : base() {}
	
	public override void Boot( GameObject iResumeObject )
	{
		base.Boot(iResumeObject);
		UpdateStatus();
	}
	
	public override void OnButtonPressed( GARRILIX_ButtonAction iButton )
	{
		string _name ;
		
		_name = iButton.name.Replace( "Button_" , string.Empty );
		
		if ( _name == "RewardWindow" )
		{
			// The keyboard reference is cleared once input finishes, so null means no edit is in
			// progress and a new keyboard opens seeded with the committed code.
			if ( this.mKeyboard == null )
			{
				this.mKeyboard = TouchScreenKeyboard.Open( this.mInviteCode );
			}
			
			else
			{
				this.mKeyboard.active = true;
			}
		}
		
		else if ( _name == "Reward" )
		{
			int _validResult ;
			
			// Any nonzero result shows the same invalid-code message here, unlike the keyboard
			// path, which has separate messages.
			_validResult = CommunicationManager.IsValidUserCode( this.mInviteCode );
			
			if ( _validResult != 0 )
			{
				GUIManager.BootCommonDialog( this.gameObject , GameStrings.GetString( "Communication_InvalidUserCode" ) , new int[]{ GUIManager.DIALOG_BUTTON_OK } );
				return ;
				
			}
			
			// When InputInviteCode returns false nothing is shown and the dialog stays open.
			if ( CommunicationManager.InputInviteCode( mInviteCode ) )
			{
				this.StartCommunication();
			}
		}
		
		else if ( _name == "Cancel" )
		{
			this.Terminate();
		}
	}	
	
	// 通信が終了した時の処理
	protected override void OnCommunicationFinish()
	{
		if ( CommunicationManager.GetResult() == (int)CommunicationResult.SUCCESS )
		{
			string _message ;
			
			_message = GameStrings.GetString( "Communication_InviteCode_Succeeded" );
			
			GUIManager.BootCommonDialog( this.gameObject , _message , new int[]{ GUIManager.DIALOG_BUTTON_OK } );
			CommunicationManager.SetIntroducer( this.mInviteCode );
			
			this.mIsCompleteRewardDialog = true;
		}
		
		else
		{
			GUIManager.BootCommonDialog( this.gameObject , GameStrings.GetString( "Communication_InviteCode_Failed" ) , new int[]{ GUIManager.DIALOG_BUTTON_OK } );
		}
		
		this.UpdateStatus();
	}
	
	private void OnDialogFinish( GARRILIX_Dialog iDialog )
	{
		if ( this.mIsCompleteRewardDialog )
		{
			Menu_Invite _menu ;
			
			_menu = GUIManager.GetMenu<Menu_Invite>( "Menu_Invite" );
			
			if ( _menu != null )
			{
				_menu.UpdateStatus();
			}
			
			this.Terminate();
		}
	}
	
	protected override void Start()
	{
		base.Start();
		
		this.TextManager.SetString( "Advice_InputFriendCode" , GameStrings.GetString( "Advice_InputFriendCode" ) );
		this.TextManager.SetString( "ButtonLabel_Reward" , GameStrings.GetString( "ButtonLabel_Reward" ) );
		this.TextManager.SetString( "ButtonLabel_Cancel" , GameStrings.GetString( "ButtonLabel_Cancel" ) );
		
		this.mInviteCode = string.Empty;
		this.mInviteCodeEdit = null;
	}
	
	private void Update()
	{
		if ( this.mKeyboard != null )
		{
			// On the frame the keyboard reports done, validation uses the text copied into
			// mInviteCodeEdit on an earlier frame.
			if ( this.mKeyboard.done )
			{
				int _validResult ;
				
				_validResult = CommunicationManager.IsValidUserCode( this.mInviteCodeEdit );
				
				if ( _validResult == 0 )
				{
					this.mInviteCode = this.mInviteCodeEdit;
				}
				
				this.mInviteCodeEdit = null;
				this.mKeyboard = null;
				
				this.UpdateStatus();
				
				// Results 1, 2 and 3 each show their own message; any other nonzero result keeps
				// the old code without a message.
				if ( _validResult == 1 )
				{
					string _message ;
					
					_message = GameStrings.GetString( "Communication_InvalidUserCode" );
					GUIManager.BootCommonDialog( this.gameObject , _message , new int[]{ GUIManager.DIALOG_BUTTON_OK } );
				}
				
				else if ( _validResult == 2 )
				{
					string _message ;
					
					_message = GameStrings.GetString( "Communication_RegisterUser_NicknameInvalidCharacter" );
					GUIManager.BootCommonDialog( this.gameObject , _message , new int[]{ GUIManager.DIALOG_BUTTON_OK } );
				}
				
				else if ( _validResult == 3 )
				{
					string _message ;
					
					_message = GameStrings.GetString( "Communication_RegisterUser_NicknameOverCount" );
					GUIManager.BootCommonDialog( this.gameObject , _message , new int[]{ GUIManager.DIALOG_BUTTON_OK } );
				}
			}
			
			else
			{
				this.mInviteCodeEdit = this.mKeyboard.text;
			}
		}
	}
	
	private void UpdateStatus()
	{
		this.TextManager.SetString( "IntroducerCode" , this.mInviteCode == null ? string.Empty : this.mInviteCode );
	}
}
