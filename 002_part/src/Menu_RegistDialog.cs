/*
 * Shows a nickname form. Tapping the field opens the touch keyboard, and Update polls it and
 * accepts the typed name only when CommunicationManager.IsValidNickname returns 0. Button_Regist
 * checks the name again before calling Regist and starting communication. OnCommunicationFinish
 * reports failure, success or a name already taken in a common dialog, and OnDialogFinish closes
 * the form only once registration has succeeded. Validator codes 1 to 3 each show their own
 * message, both when typing ends and when registering.
 */
using System;

using UnityEngine;

public class Menu_RegistDialog  :   Menu_CommunicationBase
{
    [NonSerialized] public string Debug_Nickname;
    public SpriteText Description;
    public SpriteText NickNameLabel;
    public SpriteText NickName;
    public SpriteText RegistButton;
    public SpriteText CancelButton;
    /// <summary>
    /// The accepted nickname, taken from CommunicationManager in Awake and replaced only by valid
    /// keyboard input.
    /// </summary>
    private string mNickname;
    /// <summary>
    /// Live keyboard text while typing; set to null when the keyboard reports done.
    /// </summary>
    private string mNicknameEdit;
    /// <summary>
    /// The open keyboard, or null when none; reset to null once input finishes, so the next tap
    /// opens a new one.
    /// </summary>
    private TouchScreenKeyboard mKeyboard;

    public override void Boot(GameObject iResumeObject)
    {
        Description.Text    = GameStrings.GetString("Menu_RegistDialog_RegisterUserMessage");
        NickNameLabel.Text  = GameStrings.GetString("Menu_RegistDialog_NicknameLabel");
        RegistButton.Text   = GameStrings.GetString("Menu_RegistDialog_RegistButton");
        CancelButton.Text   = GameStrings.GetString("Menu_RegistDialog_CancelButton");
        // Dropping any earlier keyboard makes the first tap after boot open a new one.
        mKeyboard = null;
        UpdateStatus();

	    base.Boot(iResumeObject);
    }
    public override void OnButtonPressed(GARRILIX_ButtonAction iButton)
    {
        // ニックネームボタンを押したときの
        // ソフウェアキーボード立ち上げ。
        if(iButton.name == "NickNameWindow")
        {
            if (mKeyboard == null)
            {
                // The keyboard starts with the current nickname as its text.
                mKeyboard = TouchScreenKeyboard.Open(mNickname);
            }
            else
            {
                // A keyboard that is still pending is only made visible again and keeps its text.
                mKeyboard.active = true;
            }
        }
        else if (iButton.name == "Button_Regist")
        {
            // ニックネームの検証
            int checkResult = CommunicationManager.IsValidNickname(mNickname);
            // Codes other than 0 to 3 match no case and do nothing.
            switch (checkResult)
            {
            // ニックネームは適性が確認できたため、登録する
            case 0:
                // Communication starts only when Regist returns true.
                if (CommunicationManager.Regist(mNickname) == true)
                {
                    StartCommunication();
                }
                break;

            // 入力忘れ
            case 1:
                {
                    string message = GameStrings.GetString("Communication_RegisterUser_NicknameNoInput");
                    GUIManager.BootCommonDialog(this.gameObject, message, new int[] { GUIManager.DIALOG_BUTTON_OK });
                }
                break;

            // 使用禁止文字
            case 2:
                {
                    string message = GameStrings.GetString("Communication_RegisterUser_NicknameInvalidCharacter");
                    GUIManager.BootCommonDialog(this.gameObject, message, new int[] { GUIManager.DIALOG_BUTTON_OK });
                }
                break;

            // 文字数超過
            case 3:
                {
                    string message = GameStrings.GetString("Communication_RegisterUser_NicknameOverCount");
                    GUIManager.BootCommonDialog(this.gameObject, message, new int[] { GUIManager.DIALOG_BUTTON_OK });
                }
                break;
            }
        }
        else if (iButton.name == "Button_Cancel")
        {
            Terminate();
        }
    }
    protected override void OnCommunicationFinish()
    {
        // Errors are checked first, so a failed request never reaches the success or duplicate
        // checks; any other result shows no dialog.
        if (CommunicationManager.GetError() != null)
        {
            string message = GameStrings.GetString("Communication_CommunicationFailed");
            GUIManager.BootCommonDialog(this.gameObject, message, new int[] { GUIManager.DIALOG_BUTTON_OK });
        }
        else if (CommunicationManager.IsRegister() == true)
        {
            string message = GameStrings.GetString("Communication_RegisterUser_Succeeded");
            GUIManager.BootCommonDialog(this.gameObject, message, new int[] { GUIManager.DIALOG_BUTTON_OK });
        }
        // ニックネーム重複
        else if (CommunicationManager.GetResult() == CommunicationManager.RESULT_NICKNAME_USED)
        {
            string message = GameStrings.GetString("Communication_RegisterUser_NicknameOverlap");
            GUIManager.BootCommonDialog(this.gameObject, message, new int[] { GUIManager.DIALOG_BUTTON_OK });
        }
    }
    private void OnDialogFinish(GARRILIX_Dialog iDialog)
    {
        // Runs after any dialog closes; the form closes only after a successful registration, so
        // error dialogs return the player to the form.
        if (CommunicationManager.IsRegister() == true)
        {
            Terminate();
        }
    }
    protected override void Awake()
    {
        base.Awake();

        mNickname = CommunicationManager.GetNickname();
        mNicknameEdit = null;
        mKeyboard = null;
    }
    private void Update()
    {
        if (mKeyboard != null)
        {
            if (mKeyboard.done == true)
            {
                // The final text is taken here, since no update may have copied it while typing.
                mNicknameEdit = mKeyboard.text;
                // 入力された値が適正かを判断する
                int result = CommunicationManager.IsValidNickname(mNicknameEdit);
                // An invalid entry is discarded and the previous nickname stays, e.g. empty input
                // leaves mNickname unchanged and shows the no-input message.
                if (result == 0)
                {
                    mNickname = mNicknameEdit;
                }
                mNicknameEdit = null;
                mKeyboard = null;
                UpdateStatus();

                // 終了理由別の理由を表示する
                if (result == 1)
                {
                    string message = GameStrings.GetString("Communication_RegisterUser_NicknameNoInput");
                    GUIManager.BootCommonDialog(this.gameObject, message, new int[] { GUIManager.DIALOG_BUTTON_OK });
                }
                else if (result == 2)
                {
                    string message = GameStrings.GetString("Communication_RegisterUser_NicknameInvalidCharacter");
                    GUIManager.BootCommonDialog(this.gameObject, message, new int[] { GUIManager.DIALOG_BUTTON_OK });
                }
                else if (result == 3)
                {
                    string message = GameStrings.GetString("Communication_RegisterUser_NicknameOverCount");
                    GUIManager.BootCommonDialog(this.gameObject, message, new int[] { GUIManager.DIALOG_BUTTON_OK });
                }
            }
            else
            {
                // While typing, the current text is copied on each frame.
                mNicknameEdit = mKeyboard.text;
            }
        }
    }
    private void UpdateStatus()
    {
        NickName.Text                   =   mNickname;
    }
}
