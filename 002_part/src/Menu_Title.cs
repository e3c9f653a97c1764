/*
 * Title screen. BringIn sets the labels and shows the Facebook button only for a registered user
 * who is not yet linked. Input is ignored until Update has counted WAIT_FRAME frames, and while a
 * link is pending. The Facebook button asks for confirmation; any other button loads the Main
 * scene. Yes calls Native.Facebook_GetUser. Facebook_Callback reads the id from the JSON reply
 * and, on success, saves the link and hides the button; otherwise it shows an error.
 */
using UnityEngine;


public class Menu_Title : GARRILIX_Menu
{
    public GameObject FacebookButton;
    
    public SpriteText FacebookText;
    
    public SpriteText TapScreen;
    
    /// <summary>
    /// Update raises the count once per frame, so presses are accepted from the fifteenth Update
    /// onward.
    /// </summary>
    private const int WAIT_FRAME = 15;
    private int mWaitFrameCount;
    
    // Facebookリンク処理中
    private bool mIsFacebookLinking;
	public Menu_Title() : base() {}
	
	
	protected override void BringIn( GameObject iResumeObject )
	{
		base.BringIn( iResumeObject );
        
        this.TapScreen.Text = GameStrings.GetString( "Title_TapToScreenLabel" );
        this.FacebookText.Text = GameStrings.GetString( "Title_FacebookIconLabel" );
        
        // 登録が完了していてFacebookとのリンクが決まっていないならば
        bool _isActive = !SaveLoadManager.IsFacebookLinked && CommunicationManager.IsRegister();
        this.FacebookButton.SetActiveRecursively( _isActive );
	}
	
	public override void OnButtonPressed ( GARRILIX_ButtonAction iButton )
	{
        // 表示直後に操作不可な時間を過ごす
        if ( this.mWaitFrameCount < WAIT_FRAME )
        {
            return ;
        }
        
        if ( this.mIsFacebookLinking )
        {
            return ;
        }
        
        if ( iButton.name == "Facebook" )
        {
            GUIManager.BootCommonDialog( this.gameObject , GameStrings.GetString( "Facebook_TitleLinkCheckConfirm" ) , new int[]{ GUIManager.DIALOG_BUTTON_YES , GUIManager.DIALOG_BUTTON_NO } );
            this.mIsFacebookLinking = true;
        }
        
        else
        {
            SceneManager.LoadScene( "Main" );
            this.Terminate();
        }
        
		// The base handler runs for both branches, after the dialog or the scene load has been
		// requested.
		base.OnButtonPressed( iButton );
	}
    
    private void OnDialogFinish( GARRILIX_Dialog iDialog )
    {
        if ( iDialog.GetResult() == GUIManager.DIALOG_BUTTON_YES )
        {
            Native.Facebook_GetUser( this.gameObject );
        }
        
        else if ( iDialog.GetResult() == GUIManager.DIALOG_BUTTON_OK || iDialog.GetResult() == GUIManager.DIALOG_BUTTON_NO )
        {
            // OK and No unblock input; after Yes the flag stays set while the Facebook
            // request runs, and the callback does not clear it.
            this.mIsFacebookLinking = false;
        }
    }
    
    /// <summary>
    /// Only a reply that starts with GetUser is parsed; the prefix is cut off before the rest is
    /// read as JSON, and any other reply shows the error.
    /// </summary>
    private void Facebook_Callback( string iParameter )
    {
        // ユーザー名
        if ( iParameter.IndexOf("GetUser") == 0 )
        {
            EL_JSONParameters _parameters = new EL_JSONParameters();
            _parameters.SetParameters( iParameter.Substring( "GetUser".Length ) );

            // Facebookリンク成功
            if ( CommunicationManager.SetFacebookID( _parameters.GetString( "id" ) ) )
            {
                SaveLoadManager.FacebookLinked();
                
                GUIManager.BootCommonDialog( this.gameObject , GameStrings.GetString( "Facebook_TitleLinkSuccess" ) , new int[]{ GUIManager.DIALOG_BUTTON_OK } );
                this.FacebookButton.SetActiveRecursively( false );   
            }
            
            // Facebookリンク失敗
            else
            {
                string _message = GameStrings.GetString( "Communication_FriendList_Facebook_FacebookError" );
                GUIManager.BootCommonDialog( this.gameObject , _message , new int[]{ GUIManager.DIALOG_BUTTON_OK } );
            }
        }
        
        else
        {
            string _message = GameStrings.GetString( "Communication_FriendList_Facebook_FacebookError" );
            GUIManager.BootCommonDialog( this.gameObject , _message , new int[]{ GUIManager.DIALOG_BUTTON_OK } );
        }
    }
    
    private void Update()
    {
        ++this.mWaitFrameCount;
    }
}
