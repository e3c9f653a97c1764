/*
 * Runs a visit to another user's city: Awake takes the mayor name from CommunicationManager's
 * loaded nickname and zeroes the crash count, Boot shows both, and AddCrashCount raises the count
 * during the visit. Back starts the exit, which shows a goodbye dialog at once if there were no
 * crashes and otherwise reports the activity and waits for OnCommunicationFinish. The flags
 * mIsSendActivity and mIsCommunicationFail then decide what closing the next dialog does: pay,
 * record and save before leaving, or just leave.
 */
using UnityEngine;

public class Menu_FriendCity : Menu_CommunicationBase
{
    public const int PRIZE_PER_POLICECAR = 5;

    /// <summary>
    /// Passed to RotateCameraAround unchanged; Left uses it and Right its negation, so the two
    /// buttons turn the camera in opposite directions.
    /// </summary>
    private const float AXIS_ROTATE_PER_SECOND = 1.0f;

    public SpriteText CityMayorName;
    public SpriteText CrashCountDisplay;

    private int mCrashPrize;
    private int mCrashCount;
    private bool mIsTryCommunication;
    private bool mIsCommunicationFail;
    private bool mIsSendActivity;
    private string mMayorName;
    private string mVisitCityUserCode;

    public Menu_FriendCity()
    {
    }

    public override void OnButtonPressed(GARRILIX_ButtonAction iButton)
    {
        switch (iButton.name)
        {
            case "CameraLeft":
                StageController.Get().RotateCameraAround(AXIS_ROTATE_PER_SECOND);
                break;
            case "CameraRight":
                StageController.Get().RotateCameraAround(-AXIS_ROTATE_PER_SECOND);
                break;
            case "CameraCenter":
                StageController.RotateCameraToHome();
                break;
            case "Back":
                TrySendActivity();
                break;
        }
    }

    protected override void OnBootFinish()
    {
        base.OnBootFinish();

        StageController.Get().GetUserController().SetFriendMode(true);

        // Communication that completes before Back is pressed is ignored by OnCommunicationFinish
        // until TrySendActivity sets this again.
        mIsTryCommunication = false;
    }

    public override void Boot(GameObject iResumeObject)
    {
        // The size drops half a point per character over eight and rises for shorter names; the
        // subtraction is in float, so 9 characters give 19.5, 12 give 18 and 4 give 22. Setup must
        // have set mMayorName first, which Awake does.
        CityMayorName.SetCharacterSize(20f - (mMayorName.Length - 8f) / 2f);
        CityMayorName.Text = string.Format(GameStrings.GetString("FriendCityNameFormat"), mMayorName);

        CrashCountDisplay.Text = "x" + mCrashCount.ToString();

        base.Boot(iResumeObject);
     
        // The hint shows only when IsFriendCityFirstVisit is false, and FirstVisitFriendCity is
        // called right after it; closing it runs OnDialogFinish with both exit flags false, so
        // nothing happens.
        if (!SaveLoadManager.IsFriendCityFirstVisit)
        {
            GUIManager.BootCommonDialog(gameObject, GameStrings.GetString("TryEliminateLecklessDrivers"), new int[] { GUIManager.DIALOG_BUTTON_OK });
            SaveLoadManager.FirstVisitFriendCity();
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // The scene's menu is made anew on each visit, for the city the visit request loaded.
        Setup(CommunicationManager.GetLoadedNickname());
    }

    public void AddCrashCount()
    {
        ++mCrashCount;
        CrashCountDisplay.Text = "x" + mCrashCount.ToString();
    }

    public void Setup(string iMayourName)
    {
        mMayorName = iMayourName;
        mCrashCount = 0;
    }

    private void TrySendActivity()
    {
        CommunicationManager.AbortGetNoticeCount();

        mVisitCityUserCode = CommunicationManager.GetLoadedUserCode();
        mIsCommunicationFail = false;
        mIsSendActivity = false;
        mIsTryCommunication = true;

        // Zero crashes needs no server call: mIsSendActivity is set directly, so closing the
        // dialog still pays (with zero), records the visit and saves.
        if (mCrashCount == 0)
        {
            string message = GameStrings.GetString("FriendCityExit");
            message = string.Format(message, mMayorName);
            GUIManager.BootCommonDialog(gameObject, message, new int[] { GUIManager.DIALOG_BUTTON_OK });
            mIsSendActivity = true;
        }
        else if(CommunicationManager.AddActivity(mVisitCityUserCode, mCrashCount))
        {
            StartCommunication();
        }
        else
        {
            GUIManager.BootCommonDialog(gameObject, GameStrings.GetString("FriendCityRewardFailed"), new int[] { GUIManager.DIALOG_BUTTON_OK });
            mIsCommunicationFail = true;
        }
    }

    protected override void OnCommunicationFinish()
    {
        if(!mIsTryCommunication)
        {
            return;
        }

        if(CommunicationManager.GetResult() == (int)CommunicationResult.SUCCESS)
        {
            // Five per crashed car, e.g. 3 crashes give a prize of 15 in the reward text.
            mCrashPrize = PRIZE_PER_POLICECAR * mCrashCount;

            string message;
            if (mCrashPrize != 0)
            {
                message = GameStrings.GetString("FriendCityRewardGet");
                message = string.Format(message, mMayorName, mCrashPrize);
            }
            else
            {
                message = GameStrings.GetString("FriendCityExit");
                message = string.Format(message, mMayorName);
            }

            GUIManager.BootCommonDialog(gameObject, message, new int[] { GUIManager.DIALOG_BUTTON_OK });
            mIsSendActivity = true;
        }
        else
        {
            GUIManager.BootCommonDialog(gameObject, GameStrings.GetString("FriendCityRewardFailed"), new int[] { GUIManager.DIALOG_BUTTON_OK });
            mIsCommunicationFail = true;
        }
    }

    private void OnDialogFinish(GARRILIX_Dialog iDialog)
    {
        if(mIsSendActivity)
        {
            // Payment, access-time record and save all happen before the scene load; payment is
            // given the crash count, not mCrashPrize.
            CommunicationManager.PayAccessReward(mCrashCount);

            AccessTimeManager.RecordAccessTime(mVisitCityUserCode);

            SaveLoadManager.Save();
            ExitFriendCity();
        }

        if(mIsCommunicationFail)
        {
            ExitFriendCity();
        }
    }

    private void ExitFriendCity()
    {
        SceneManager.LoadScene("Main_FromFriend");
    }
}
