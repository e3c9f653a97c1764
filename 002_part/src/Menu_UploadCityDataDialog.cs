/*
 * Runs the dialog that shares the player's city: it uploads the city data to the server, or posts
 * a screenshot to Facebook or Twitter. On boot it checks that the communication layer is
 * initialized and registered. mState records which server request is running, so
 * OnCommunicationFinish can tell a registration check from a city upload when the exchange ends. A
 * social post starts with a yes/no common dialog, and a yes in OnDialogFinish starts a coroutine
 * that captures the screen to a PNG and hands it to Native. The reply comes back through
 * SendMessage to Facebook_Callback or Twitter_Callback. Boot turns off the scene's ScreenPinch and
 * Terminate turns it back on, so the city does not scroll while the dialog is open.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class Menu_UploadCityDataDialog : Menu_CommunicationBase
{
    /// Constants.
    const string MENU_REGIST = "Menu_RegistDialog";
    const string SCREENSHOT_FILE_NAME = "screenshot.png";

    /// SpriteTexts.
    public SpriteText Description;
    public SpriteText Select;
    public SpriteText UploadButton;
    public SpriteText FacebookPostButton;
    public SpriteText CancelButton;

    /// State.
    bool mIsCheckRegist = false;
    /// <summary>
    /// Chooses what OnCommunicationFinish does when a server exchange ends: NOT_REGISTED means a
    /// registration check was running, and UPLOAD means a city upload was running.
    /// </summary>
    enum UploadCityDialogState
    {
        NONE,
        REGISTED,
        NOT_REGISTED,
        UPLOAD,
        UPLOAD_TWITTER,
        UPLOAD_FACEBOOK,
    }
    UploadCityDialogState mState = UploadCityDialogState.NONE;
    /// <summary>
    /// Each Question flag marks which confirmation dialog is open, so OnDialogFinish knows which
    /// post to start. Each Post flag stays true from the yes answer until the native callback
    /// arrives, and while it is set the same button does nothing.
    /// </summary>
    bool mFacebookQuestion = false;
    bool mFacebookPost = false;
    bool mTwitterQuestion = false;
    bool mTwitterPost = false;
    ScreenPinch mScreenPinch = null;
    
    /// <summary>
    /// Overriding BaseMenu's method.
    /// </summary>
    /// <param name="iResumeObject"></param>
    protected override void BringIn(GameObject iResumeObject)
    {
        base.BringIn(iResumeObject);
        
        // The labels are read from GameStrings each time the menu is brought in, so they follow
        // the current string table.
        Description.Text = GameStrings.GetString ("MenuUpload_Description");
        Select.Text = GameStrings.GetString ("MenuUpload_SelectUpload");
        UploadButton.Text = GameStrings.GetString ("MenuUpload_LabelUpload");
        FacebookPostButton.Text= GameStrings.GetString ("MenuUpload_LabelFacebookUpload");
        CancelButton.Text = GameStrings.GetString ("MenuUpload_LabalCancel");
    }
        
	/// <summary>
	/// Overriding BaseMenu's method.
    /// </summary>
    /// <param name="iResumeObject"></param>
	public override void Boot(GameObject iResumeObject)
	{
		base.Boot(iResumeObject);
        // Clears the post flags on every boot, so a post whose callback never arrived before the
        // last close does not block posting now.
        InitMembers();
		
		/// Scroll无效化
		mScreenPinch = SceneManager.GetInstance().gameObject.GetComponentInChildren<ScreenPinch>();
		if(mScreenPinch != null)
		{
			mScreenPinch.Enable = false;
		}
	}
	
	/// <summary>
	/// Overriding BaseMenu's method.
    /// </summary>
    public override void Terminate()
    {
		// If Boot found no ScreenPinch there is nothing to restore; otherwise scrolling is turned
		// back on before the base teardown.
		if(mScreenPinch != null)
		{
			mScreenPinch.Enable = true;
		}
		
		base.Terminate();
	}
        
    // @Override
    protected override void OnBootFinish()
    {
        base.OnBootFinish();

        // There are three outcomes. If the layer is not initialized, an error dialog shows and the
        // state stays NONE. If there is no registration and CheckRegist succeeds, a check runs as
        // NOT_REGISTED; if CheckRegist fails, the dialog closes. If registered, the state is
        // REGISTED and the dialog waits for a button.
        mState = UploadCityDialogState.NONE;
        if (!CommunicationManager.IsInitialize()) {
            string aMessage = GameStrings.GetString ("Communication_InitializeFailed");
            GUIManager.BootCommonDialog(this.gameObject, aMessage, GUIManager.DIALOG_BUTTON_OK);
        } else 
        /// initialize後、Register情報がない場合、Register確認を行う
        if (!CommunicationManager.IsRegister ()) {
            if (CommunicationManager.CheckRegist ()) {
                mState = UploadCityDialogState.NOT_REGISTED;
                StartCommunication ();
            } else {
                Terminate ();
            }
        }
        else
        {
            mState = UploadCityDialogState.REGISTED;
        }
    }
    
    // @Override
    protected override void OnCommunicationFinish() {
        /// エラー終了
        if (CommunicationManager.GetError () != null) {
            // An error from the last exchange overrides whatever the state was and resets it to
            // NONE.
            string aMessage = GameStrings.GetString ("Communication_CommunicationFailed");
            GUIManager.BootCommonDialog(this.gameObject, aMessage, GUIManager.DIALOG_BUTTON_OK);
            mState = UploadCityDialogState.NONE;
        } else
        /// Regist確認
        if (mState == UploadCityDialogState.NOT_REGISTED) {
            if (!CommunicationManager.IsRegister ()) {
                // The check ended and there is still no registration, so the registration menu
                // opens as a child; if a registration now exists, the dialog just waits on its
                // buttons.
                GUIManager.BootChildMenu (this, MENU_REGIST);
            }
        } 
        else
        /// 都市転送終了
        if(mState == UploadCityDialogState.UPLOAD)
        {
            // A result of 0 is reported as success, and any other value shows the failure text.
            int aResult = CommunicationManager.GetResult ();
            string aMessage;
            if (aResult == 0) {
                aMessage = GameStrings.GetString("Communication_UploadCity_Succeeded");
            } else {
                aMessage = GameStrings.GetString("Communication_UplaodCity_Failed");
            }
            GUIManager.BootCommonDialog(this.gameObject, aMessage, GUIManager.DIALOG_BUTTON_OK);
        }
    }
    
    // @Override
    public override void OnButtonPressed(GARRILIX_ButtonAction iButton)
    {
        // Buttons are named Button_<Action>, so stripping the prefix gives the switch key
        // (Button_UploadCity → UploadCity). While a common dialog is open the press is ignored,
        // including the base handler.
        string aButtonName = iButton.name.Replace("Button_", string.Empty);
		if (GUIManager.IsDialogOpen()) return;
        switch(aButtonName)
        {
            case "PostToFacebook":
                if(!mFacebookPost)
                {
                    mFacebookQuestion = true;
                    string aFacebookMessage = GameStrings.GetString ("Facebook_UploadQuestion");
                    GUIManager.BootCommonDialog(this.gameObject, aFacebookMessage, GUIManager.DIALOG_BUTTON_YES, GUIManager.DIALOG_BUTTON_NO);
                }
                break;
            case "PostToTwitter":
                if(!mTwitterPost)
                {
                    mTwitterQuestion = true;
                    string aTwitterMessage = GameStrings.GetString ("Twitter_UploadQuestion");
                    GUIManager.BootCommonDialog(this.gameObject, aTwitterMessage, GUIManager.DIALOG_BUTTON_YES, GUIManager.DIALOG_BUTTON_NO);
                }
                break;
            case "UploadCity":
                {
                    // Builds CityData from the player's own city. StartCommunication runs only if
                    // UploadCity accepts the request, but the state becomes UPLOAD in both cases.
                    CityData aCityData = new CityData ();
                    aCityData.SetMyCityData ();
                    if (CommunicationManager.UploadCity (aCityData)) {
                        StartCommunication ();
                    }
                    mState = UploadCityDialogState.UPLOAD;
                }
                break;
            case "Cancel":
                // Closing through Terminate also turns the scene's scrolling back on.
                Terminate ();
                break;
        }
        
        base.OnButtonPressed(iButton);
    }
    
    void OnDialogFinish(GARRILIX_Dialog iDialog)
    {
        // Only a yes answer starts a post. Both question flags are cleared afterwards for every
        // result, including the OK of error or result dialogs.
        if(iDialog.GetResult() == GUIManager.DIALOG_BUTTON_YES)
        {
            if(mFacebookQuestion)
            {
                mFacebookPost = true;
                StartCoroutine( FacebookUpload() );
            }
            
            if(mTwitterQuestion)
            {
                mTwitterPost = true;
                StartCoroutine( TwitterUpload() );
            }
        }
        
        mFacebookQuestion = false;
        mTwitterQuestion = false;
    }
    
    /// <summary>
    /// Reads the whole screen into an RGB24 texture, writes it as PNG to screenshot.png under
    /// persistentDataPath (replacing the previous file), destroys the texture and returns the path.
    /// ReadPixels needs a finished frame, so callers first wait for WaitForEndOfFrame.
    /// </summary>
    string CaptureScreen()
    {
        string aFilePath = Application.persistentDataPath + "/" + SCREENSHOT_FILE_NAME;
        
        Texture2D aScreenshotTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        aScreenshotTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
        aScreenshotTexture.Apply();
        
        File.WriteAllBytes(aFilePath, aScreenshotTexture.EncodeToPNG());
        Destroy(aScreenshotTexture);
        
        return aFilePath;
    }
	
	/// <summary>
	/// Turns off the first UI camera so the next frame draws the city without the dialog, and waits
	/// for that frame to end before capturing it. It waits one more frame, turns the camera back
	/// on, then formats Message_UploadCity with the app URL and posts the text and image with this
	/// object as the reply target.
	/// </summary>
	IEnumerator FacebookUpload()
	{
		/// UIカメラを無効化
		Camera aUICamera = UIManager.instance.uiCameras[0].camera;
        aUICamera.enabled = false;

		yield return new WaitForEndOfFrame();
		
		string aFilePath = CaptureScreen();
		
		yield return null;
		
		/// UIカメラを復帰
		aUICamera.enabled = true;
		
		string aMessage = string.Format(GameStrings.GetString("Message_UploadCity"),Native.GetApplicationURL());
		Native.Facebook_WallPost(this.gameObject, aMessage, aFilePath);
	}
	
	/// <summary>
	/// Same capture sequence as FacebookUpload, ending in a tweet whose reply arrives at
	/// Twitter_Callback.
	/// </summary>
	IEnumerator TwitterUpload()
	{
		/// UIカメラを無効化
		Camera aUICamera = UIManager.instance.uiCameras[0].camera;
        aUICamera.enabled = false;

		yield return new WaitForEndOfFrame();
		
		string aFilePath = CaptureScreen();
		
		yield return null;
		
		/// UIカメラを復帰
		aUICamera.enabled = true;

		string aMessage = string.Format(GameStrings.GetString("Message_UploadCity"),Native.GetApplicationURL());
		Native.Twitter_Tweets(this.gameObject, aMessage, aFilePath);
	}
	
	/// <summary>
	/// Native calls this through SendMessage. The parameter p selects the message key
	/// Facebook_Invite_p. Clearing mFacebookPost lets the button post again.
	/// </summary>
	void Facebook_Callback(string iParameter)
	{
		string aCallbackCode = string.Format("Facebook_Invite_{0}", iParameter);
		
		string aMessage = GameStrings.GetString(aCallbackCode);
		GUIManager.BootCommonDialog(this.gameObject, aMessage, GUIManager.DIALOG_BUTTON_OK);
		
		mFacebookPost = false;
	}
	
	/// <summary>
	/// Twitter counterpart, using key Twitter_Invite_p and clearing mTwitterPost.
	/// </summary>
	void Twitter_Callback(string iParameter)
	{
		string aCallbackCode = string.Format("Twitter_Invite_{0}", iParameter);
		
		string aMessage = GameStrings.GetString(aCallbackCode);
		GUIManager.BootCommonDialog(this.gameObject, aMessage, GUIManager.DIALOG_BUTTON_OK);
		
		mTwitterPost = false;
	}

	/// <summary>
	/// Initializes the members.
	/// </summary>
	void InitMembers()
	{
		// Called from both Awake and Boot, so the flags start cleared on every boot of the dialog.
		mFacebookQuestion = false;
		mFacebookPost = false;
		mTwitterQuestion = false;
		mTwitterPost = false;
	}
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		InitMembers();
	}
}
