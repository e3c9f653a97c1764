/*
 * Runs the 2D quest map screen. It places one icon per valid quest, keeps the stamina labels and
 * gauge in step with the heal timer, and scrolls the map sideways. Button presses go to child
 * menus, scene loads or stamina dialogs. On a new day, Update plays a day-clear bonus animation
 * and then boots a bonus dialog. Every common dialog booted here reports back to OnDialogFinish,
 * which reads mDialogState to know what the answer means, so that state must be set before each
 * dialog closes. mIsPressed and mIsChildBoot gate input so that only one child menu opens at a
 * time.
 */
using UnityEngine;

public class Menu_2DMapMain : GARRILIX_Menu
{
    private const float AXIS_ROTATE_PER_SECOND = 1f;

    private const float BUTTON_MOVE_PER_FRAME = 20f;

    private const int BUTTON_MOVE_OFFSET = 130;

    private const int BUTTON_MOVE_INTERVAL = 85;

    private const int BUTTON_MOVE_BUTTOM = 45;

    private const int QUEST_ICON_OFFESET_Y = 150;

    private const int QUEST_ICON_OFFSET_INTERVAL = 80;

    private const int QUEST_ICON_FALL_SPEED = 20;

    private const int CLEAR_BONUS_WINDOW_WAIT = 45;

    private const int RESOURCE_NEW = 0;

    private const int RESOURCE_VICTORY = 1;

    private const int RESOURCE_REVENGE = 2;

    /// <summary>
    /// Each state names the question the open common dialog is asking. OnDialogFinish branches on
    /// it and then falls back to DIALOG_NONE.
    /// </summary>
    private const int DIALOG_NONE = 0;

    private const int DIALOG_GUTSITEM_USE = 1;

    private const int DIALOG_GUTSITEM_BUY = 2;

    private const int DIALOG_DAYCLEAR = 3;

    private const int DIALOG_MOVE_BUILDINGBYDRAFT = 4;

    private const int DIALOG_DAYCLEAR_AND_BUILDINGBYDRAFT = 5;

    public SpriteTextManager TextManager;

    public Transform QuestMapBG;

    public Vector3[] QuestLocators;

    public iTween_3DMapSideMenuScroll Scroll;

    public Transform[] QuestIconResources;

    public Transform[] QuestIconLocators;

    public Transform DayClearResource;

    public Transform DayClearBGResource;

    public Transform ArrowResource;

    public Transform RightArrowLocator;

    public Transform LeftArrowLocator;

    //マップ速度倍率
    public float SlideMagnification = 1f;

    public GARRILIX_Gauge StaminaGauge;

    /// <summary>
    /// Set only after the day-clear bonus dialog is handled, and read through IsQuestRegenerated.
    /// </summary>
    private bool mIsQuestRegeneratedTutorial;

    /// <summary>
    /// The flag is static, so a request from SetAdvertisePopupActivite stays pending until a later
    /// BringIn gets past the day and building checks. That BringIn boots the tutorial and clears
    /// the flag.
    /// </summary>
    private static bool sIsAdvertisePopuupActive = false;

    /// <summary>
    /// Holds the ID from Buildings.GetNewBuildableID; zero means there is no new building, and any
    /// other value makes BringIn boot the move-building dialog.
    /// </summary>
    private int mBuildableID;

    private bool mIsBuilingEditMove;

    private bool mMenuOpen;

    private bool mIsScrollEnable;

    private Transform[] mQuestIcons;

    /// <summary>
    /// Set in Start on a new day and cleared when the day-clear dialog is handled; while it is
    /// true, OnButtonPressed ignores every button.
    /// </summary>
    private bool mDayClearDirrection;

    private bool mWillOpenDayClearBonus;

    /// <summary>
    /// Counted down once per Update from CLEAR_BONUS_WINDOW_WAIT, so with 45 the bonus appears on
    /// the 46th Update after Start.
    /// </summary>
    private int mOpenDayClearBonusWait;

    private int mDialogState;

    /// <summary>
    /// True while the day-clear animation plays; once it ends or is skipped, Update boots the bonus
    /// dialog a single time.
    /// </summary>
    private bool mIsActionAnimation;

    /// <summary>
    /// mIsPressed is cleared at the start of each Update; mIsChildBoot stays set until OnDismiss or
    /// BringIn clears it, which blocks a second child menu.
    /// </summary>
    private bool mIsPressed;
    private bool mIsChildBoot;

    //生成するビルボード
    private Transform mDayClearBonus;

    private Animation mDayclearAniamtion;

    private Transform mDayClearBG;

    protected override void Start()
    {
        Transform rightArrow = Instantiate(ArrowResource)
            as Transform;
        rightArrow.parent = RightArrowLocator;
        rightArrow.localPosition = Vector3.zero;
        rightArrow.localRotation = Quaternion.identity;

        Transform leftArrow = Instantiate(ArrowResource)
            as Transform;
        leftArrow.parent = LeftArrowLocator;
        leftArrow.localPosition = Vector3.zero;
        leftArrow.localRotation = Quaternion.identity;

        // The locators are turned so that the one arrow prefab points right on one side and left
        // on the other; OnScroll later sets these same rotations again.
        RightArrowLocator.transform.localRotation = Quaternion.Euler(0, 0, 90);
        LeftArrowLocator.transform.localRotation = Quaternion.Euler(0, 0, -90);

        mIsQuestRegeneratedTutorial = false;

        mIsScrollEnable = true;

        TextManager.SetString("DayCount",
                              string.Format("{0}", Quests.GetDay()));
        TextManager.SetString("StaminaCurrent",
                              string.Format("{0}", Stamina.Get()));
        TextManager.SetString("StaminaMax",
                              string.Format("{0}",
                                            Stamina.GetCurrentMaxStamina()));
        TextManager.SetString("StaminaHealTime",
                              Stamina.GetHealRemainingSecondsAsString());

        // Only the first GetValidQuestCount controllers get icons, and each is parented to the
        // locator its display point selects.
        SetQuestIcons(Quests.GetQuestControllers(), Quests.GetValidQuestCount());

        // On a new day, buttons and screen scrolling are shut off, the bonus countdown starts, and
        // the stamina texts and gauge are set again.
        if (Quests.IsUpdateDay() == true) {
            mDayClearDirrection = true;
            mWillOpenDayClearBonus = true;
            mOpenDayClearBonusWait = CLEAR_BONUS_WINDOW_WAIT;
            GetComponent<ScreenScroll>().Enable = false;
            TextManager.SetString("StaminaCurrent",
                                  string.Format("{0}", Stamina.Get()));
            TextManager.SetString("StaminaMax",
                                  string.Format("{0}",
                                                Stamina.GetCurrentMaxStamina()));
            TextManager.SetString("StaminaHealTime",
                                  Stamina.GetHealRemainingSecondsAsString());
            StaminaGauge.SetValue((float)Stamina.Get() / Stamina.GetCurrentMaxStamina());
        }

        mDialogState = DIALOG_NONE;

        // Base start moved.
        base.Start();
    }

    protected override void BringIn( GameObject iResumeObject )
    {
        // Activation always before animation ended.
        base.BringIn( iResumeObject );

        mIsPressed = false;
        mIsChildBoot = false;

        // The float cast avoids integer division, which would give 0 for any stamina below full;
        // for example, 30 of 60 gives 0.5.
        StaminaGauge.SetValue ((float)Stamina.Get() / Stamina.GetCurrentMaxStamina());

        NoticeCountWatcher countWatcher = gameObject.GetComponentInChildren<NoticeCountWatcher> ();
        countWatcher.ChangeState (CommunicationManager.GetNoticeCount ());

        // If it is difference of the day, then proceed.
        if (Quests.IsUpdateDay ()) {
            return;
        }

        // Check buides building.
        if (IsBuidableObjectExist ()) {
            // Get move display.
            mDialogState = DIALOG_MOVE_BUILDINGBYDRAFT;
            BootMoveBuildingByDraftDialog ();
            return;
        }

        // This is reached only when the day is unchanged and no new building is buildable;
        // otherwise the flag stays set for a later BringIn.
        if (sIsAdvertisePopuupActive) {
            FacebookTutorialManager.Boot(FacebookTutorialManager.EntryPoint.TUTORIAL_FINISH);
            sIsAdvertisePopuupActive = false;
        }
    }

    public static void SetAdvertisePopupActivite()
    {
        sIsAdvertisePopuupActive = true;
    }

    protected override void OnDismiss( GARRILIX_Menu iMenu )
    {
        // Base process always.
        base.OnDismiss( iMenu );

        mIsChildBoot = false;

        NoticeCountWatcher countWatcher = gameObject.GetComponentInChildren<NoticeCountWatcher> ();
        countWatcher.ChangeState (CommunicationManager.GetNoticeCount ());
    }

    /// <summary>
    /// Checks the buildable object.
    /// </summary>
    /// <returns><c>true</c> if buildable object exist; otherwise, <c>false</c>.</returns>
    private bool IsBuidableObjectExist()
    {
        // Also caches the ID that BootMoveBuildingByDraftDialog reads, so this check must run
        // before that dialog is booted.
        mBuildableID = Buildings.GetNewBuildableID();
        mIsBuilingEditMove = (mBuildableID != 0);

        return mIsBuilingEditMove;
    }

    private void BootMoveBuildingByDraftDialog()
    {
        // Buildings.IsNewBuildableUnlock chooses between the unlock and build messages, and the
        // building's name is formatted in; the yes or no answer is handled in the move-building
        // branch of OnDialogFinish.
        string message = GameStrings.GetString(
                                Buildings.IsNewBuildableUnlock() ?
                                "MoveBuidlingDialogConfirm_Unlock" :
                                "MoveBuildingDialogConfirm_Build");
        GUIManager.BootCommonDialog (gameObject,
            string.Format (message, Buildings.GetBuilding (mBuildableID).Name),
            new int[]{GUIManager.DIALOG_BUTTON_YES, GUIManager.DIALOG_BUTTON_NO});
        mDialogState = DIALOG_MOVE_BUILDINGBYDRAFT;
    }

    private void SetQuestIcons(QuestControler[] aQuests, int aQuestCount)
    {
        mQuestIcons = new Transform[aQuestCount];

        // The quest state indexes QuestIconResources directly, so every state value needs a prefab
        // at that index, and aQuestCount must not exceed aQuests.Length.
        for (int i = 0; i < aQuestCount; i++)
        {
            int questState = aQuests[i].GetQuestState();

            Transform questIcon = Instantiate(QuestIconResources[questState])
                as Transform;
            // The two-digit number matches the Substring(6, 2) parse in OnButtonPressed, which
            // reads 03 from Quest_03.
            questIcon.name = string.Format("Quest_{0:00}", i);
            questIcon.parent = GetQuestMapLocator(aQuests[i].GetDisplayPoint());
            questIcon.localScale = Vector3.one;
            questIcon.localPosition = Vector3.zero;
            questIcon.localRotation = Quaternion.identity;

            // Add list.
            mQuestIcons[i] = questIcon;

            mQuestIcons[i].GetComponentInChildren<GARRILIX_ButtonGroup> ().Setup ();
            mQuestIcons[i].GetComponentInChildren<GARRILIX_Button> ().Setup ();
        }
    }

    private Transform GetQuestMapLocator(int iIndex)
    {
        // Returns null for any index outside QuestIconLocators, such as -1 or Length.
        if (iIndex < 0 || QuestIconLocators.Length <= iIndex)
        {
            return null;
        }

        return QuestIconLocators[iIndex];
    }

    public override void OnButtonPressed( GARRILIX_ButtonAction iButton )
    {
        // Names are compared without the Button_ prefix, so Button_Shop is handled as Shop.
        string buttonName = iButton.name.Replace("Button_", string.Empty);

        // Input is ignored during the day-clear sequence and while a press is already registered.
        if (mDayClearDirrection == true) {
            return;
        }

        if (mIsPressed)
        {
            return;
        }

        // During a tutorial, TutorialManager.FilteringButtonName may replace the name before any
        // matching takes place.
        if (true == TutorialManager.IsTutorial()) {
            buttonName = TutorialManager.FilteringButtonName(buttonName);
        }
        if (buttonName.StartsWith("Quest"))
        {
            // mIsPressed is set only when a quest is accepted, so a press while a child menu is
            // open returns without marking anything.
            if (mIsChildBoot) {
                return;
            }
            mIsChildBoot = true;
            mIsPressed = true;

            int questID;
            // The characters at index 6 and 7 hold the quest number, so Quest_05 gives quest 5.
            // The dialog is preloaded and set up, and the puzzle quest is chosen, before the child
            // menu boots; map scrolling is then switched off.
            if (int.TryParse(buttonName.Substring(6, 2), out questID))
            {
                GUIManager.PreLoadMenu<Menu_QuestDialog>("Menu_QuestDialog");
                Menu_QuestDialog menu
                        = GUIManager.GetMenu<Menu_QuestDialog>("Menu_QuestDialog");
                menu.Setup(questID);
                PuzzleSystem.SetPuzzleQuest(Quests.GetQuestController(questID));
                GUIManager.BootChildMenu(this, "Menu_QuestDialog");
                mIsScrollEnable = false;
            }
            return;
        }

        // Tapping the gauge offers a dialog only when stamina is below maximum. The returned state
        // tells OnDialogFinish whether that dialog asked to use or to buy a heal item.
        if (buttonName == "StaminaGauge") {
            mIsPressed = true;
            if (Stamina.Get () != Stamina.GetCurrentMaxStamina ()) {
                mDialogState = NotEnoughGutsScreenTransition (gameObject);
            }
            return;
        }

        // From here on, any remaining button counts as a press, even a name that no case matches.
        mIsPressed = true;
        switch (buttonName)
        {
            case "Status":
                if (mIsChildBoot)
                {
                    return;
                }
                mIsChildBoot = true;

                GUIManager.BootChildMenu(this, "Menu_Status");
                break;

            case "3DMap":
                if (mIsChildBoot)
                {
                    return;
                }
                mIsChildBoot = true;

                // SetEnable(false) is called before the Main scene starts loading.
                SetEnable(false);
                SceneManager.LoadScene("Main");
                break;

            case "Shop":
                if (mIsChildBoot)
                {
                    return;
                }
                mIsChildBoot = true;

                GUIManager.BootChildMenu(this, "Menu_Shop");
                break;

            case "Friend":
                if (mIsChildBoot)
                {
                    return;
                }
                mIsChildBoot = true;

                GUIManager.BootChildMenu(this, "Menu_FriendRoot");
                break;

            case "Help":
                if (mIsChildBoot)
                {
                    return;
                }
                mIsChildBoot = true;

                GUIManager.BootChildMenu(this, "Menu_Help");
                break;

            case "MenuOpen":
                // The side menu toggle is not gated by mIsChildBoot, so it works while a child
                // menu is open.
                mMenuOpen = !mMenuOpen;
                Scroll.Action(mMenuOpen);
                break;
        }
    }

    /// <summary>
    /// Screens the transition not enough guts.
    /// </summary>
    /// <returns>The transition not enough guts.</returns>
    public static int NotEnoughGutsScreenTransition (GameObject iResumeObject) {
        int dialogState;
        string message;
        // With a nonzero item count, the dialog shows that count and asks to use one item;
        // otherwise it asks to buy. The caller must store the returned state so OnDialogFinish
        // reads the yes or no answer correctly.
        if (Items.GetItem(Items.ITEM_GUTS_HEAL).GetHasCount() != 0) {
            string baseMessage = GameStrings.GetString("GutsHealItemUseConfirm");
            message = string.Format(baseMessage, Items.GetItem(Items.ITEM_GUTS_HEAL).GetHasCount());
            dialogState = DIALOG_GUTSITEM_USE;
        } else {
            message = GameStrings.GetString("GutsHealItemBuyConfirm");
            dialogState = DIALOG_GUTSITEM_BUY;
        }
        GUIManager.BootCommonDialog(iResumeObject, message,
                                          new int[] {
                                              GUIManager.DIALOG_BUTTON_YES,
                                              GUIManager.DIALOG_BUTTON_NO
                                          });
        return dialogState;
    }

    void Update()
    {
        // Cleared every frame, so a press only blocks further presses until the next Update.
        mIsPressed = false;

        // The labels and gauge are rebuilt only when the heal-time text differs from the stored
        // one, instead of on every frame.
        if (TextManager.GetString("StaminaHealTime")
            != Stamina.GetHealRemainingSecondsAsString())
        {
            TextManager.SetString("StaminaCurrent",
                                  string.Format("{0}", Stamina.Get()));
            TextManager.SetString("StaminaMax",
                                  string.Format("{0}",
                                                Stamina.GetCurrentMaxStamina()));
            TextManager.SetString("StaminaHealTime",
                                  Stamina.GetHealRemainingSecondsAsString());
            StaminaGauge.SetValue((float)Stamina.Get() / Stamina.GetCurrentMaxStamina());
        }

        // Counts down the wait that Start set; at zero, the bonus object is spawned and the watch
        // on its animation begins.
        if (mWillOpenDayClearBonus) {
            if (0 < mOpenDayClearBonusWait) {
                mOpenDayClearBonusWait--;
            } else {
                AppearDayClearBonus();

                mOpenDayClearBonusWait = 0;
                mWillOpenDayClearBonus = false;

                mIsActionAnimation = true;
            }
        }

        if (mIsActionAnimation)
        {
            if (mDayclearAniamtion.isPlaying == false)
            {
                mIsActionAnimation = false;
            }

            // A touch skips the animation by freezing every clip state at its end.
            if (EL_InputManager.IsTouch())
            {
                foreach (AnimationState state in mDayclearAniamtion)
                {
                    state.speed = 0f;
                    state.time = state.length;
                }

                mIsActionAnimation = false;
            }

            // Runs on the single frame the animation ends or is skipped. The bonus belongs to the
            // previous day, so on day 5 the dialog reports day 4 and that day's ClearBonus; the
            // money itself is added in OnDialogFinish.
            if (mIsActionAnimation == false)
            {
                //状態保留
                int day = Quests.GetDay() - 1;
                DayDifficulty dayDifficulty
                    = DayDifficultyTable.GetDayDifficulty(day);
                int newGold = dayDifficulty.ClearBonus;
                string formatString = GameStrings.GetString("Message_DayClearBonus");
                string messsage = string.Format(formatString, day, newGold);
                GUIManager.BootCommonDialog(gameObject, messsage,
                    new int[] {GUIManager.DIALOG_BUTTON_OK});
                // The bonus object slides up 380 units over 0.4 seconds while the dialog is shown.
                iTween.MoveAdd(mDayClearBonus.gameObject,
                               iTween.Hash("y", 380f, "time", 0.4f));

                mDialogState = DIALOG_DAYCLEAR;
            }
        }
    }

    public override void Terminate() {
        mIsPressed = false;
        base.Terminate ();
    }

    //--------------------------

    private void AppearDayClearBonus()
    {
        SetEnable(false);

        // Both objects are kept in fields so that Update can watch the animation and
        // OnDialogFinish can destroy them.
        mDayClearBonus = Instantiate(DayClearResource)
            as Transform;

        mDayClearBG = Instantiate(DayClearBGResource)
            as Transform;

        //デイクリアピントの位置調整
        mDayClearBG.position = new Vector3(0, 0, -300);
        mDayClearBonus.position = new Vector3(0, 0, -500);

        // Update reads isPlaying on this animation, so it must be assigned before
        // mIsActionAnimation is set to true.
        mDayclearAniamtion
                = mDayClearBonus.GetComponentInChildren<Animation>();
    }

    private void MoveAddResult(GameObject igameObject)
    {
        System.Collections.Hashtable arg = new System.Collections.Hashtable();

        // Moves the object up 100 units over 1.2 seconds, with iTween calling UpdateComboAlpha on
        // each update and DisAppear at the end.
        arg.Add("y", 100f);
        arg.Add("time", 1.2f);
        arg.Add("onupdate", "UpdateComboAlpha");
        arg.Add("oncomplete", "DisAppear");

        iTween.MoveAdd(igameObject, arg);
    }

    /// <summary>
    /// Raises the dialog finish event.
    /// </summary>
    /// <param name="iDialog">The finished dialog.</param>
    private void OnDialogFinish(GARRILIX_Dialog iDialog)
    {
        // This state is set after the day-clear dialog found a new buildable building, so closing
        // that follow-up message loads Main.
        if (mDialogState == DIALOG_DAYCLEAR_AND_BUILDINGBYDRAFT) {
            mDialogState = DIALOG_NONE;
            SceneManager.LoadScene("Main");
        } else
        if (mDialogState == DIALOG_DAYCLEAR)
        {
            // Reset status.
            mDayClearDirrection = false;

            Player player = EL_Singleton<Player>.GetInstance();

            // Uses the same previous-day lookup as the dialog text in Update, so the amount paid
            // equals the amount shown.
            int dayClearBonus
                    = DayDifficultyTable.GetDayDifficulty(
                        Quests.GetDay() - 1).ClearBonus;

            player.AddMoney(dayClearBonus);

            Quests.SetDayClearBonus(false);

            mIsQuestRegeneratedTutorial = true;

            // Destroy.
            Destroy(mDayClearBonus.gameObject);
            Destroy (mDayClearBG.gameObject);

            SetEnable(true);

            mIsActionAnimation = false;

            GetComponent<ScreenScroll>().Enable = true;

            // Check buides building.
            if (Buildings.GetNewBuildableID () != 0) {
                string message = Buildings.GetBuilding (Buildings.GetNewBuildableID ()).Name;
                GUIManager.BootCommonDialog (gameObject,
                                             string.Format (GameStrings.GetString ("MoveBuidlingDialogMessage"), message),
                                             new int[]{GUIManager.DIALOG_BUTTON_OK});
                mDialogState = DIALOG_DAYCLEAR_AND_BUILDINGBYDRAFT;
                Buildings.RefreshBuildableID ();
                return;
            }

            // During a tutorial the player stays on this screen.
            if (TutorialManager.IsTutorial() != true) {
                // Back to map.
                SceneManager.LoadScene("Main");
            }
        }
        else if (mDialogState == DIALOG_GUTSITEM_USE) {
            // Yes heals stamina fully, spends one heal item and shows an OK dialog. That OK comes
            // back here with the state already reset to none, so it triggers nothing further.
            if (iDialog.GetResult () == GUIManager.DIALOG_BUTTON_YES) {
                Stamina.FullHeal ();
                Items.GetItem (Items.ITEM_GUTS_HEAL).AddCount (-1);
                GUIManager.BootCommonDialog(gameObject, GameStrings.GetString("Message_StaminaFullHealed"),
                    new int[]{GUIManager.DIALOG_BUTTON_OK});
            }
        }
        else if (mDialogState == DIALOG_GUTSITEM_BUY) {
            if (iDialog.GetResult () == GUIManager.DIALOG_BUTTON_YES) {
                // Yes opens the shop directly on its items tab.
                Menu_Shop menu = GUIManager.PreLoadMenu<Menu_Shop>("Menu_Shop");
                menu.SetupTab (Menu_Shop.LAYOUT_ITEMS);
                GUIManager.BootMenu(null, "Menu_Shop");
            }
        } else if (mDialogState == DIALOG_MOVE_BUILDINGBYDRAFT) {
            if (iDialog.GetResult () == GUIManager.DIALOG_BUTTON_YES) {
                SetEnable(false);
                SceneManager.LoadScene("Main");
            } else {
                // Declining still refreshes the buildable ID, the same call made after the
                // day-clear notice.
                Buildings.RefreshBuildableID ();
            }
        }
        // Every branch except the early return above reaches this line, so each finished dialog
        // leaves no pending question.
        mDialogState = DIALOG_NONE;
    }

    public bool IsQuestRegenerated()
    {
        return mIsQuestRegeneratedTutorial;
    }

    public void SetScrollEnable(bool iEnable)
    {
        mIsScrollEnable = iEnable;
    }

    private void OnScroll(Vector2 iVelocity)
    {
        if (!mIsScrollEnable)
        {
            return;
        }

        // マップ速度倍率計算
        float moveX = iVelocity.x * SlideMagnification;

        Vector3 localPosition = QuestMapBG.localPosition;
        localPosition += new Vector3(moveX, 0, 0);
        localPosition.x = Mathf.Clamp(localPosition.x, -240, 240);

        // Within 5 units of an edge the matching arrow locator gets a 90 degree x tilt: below -235
        // for the right arrow and above 235 for the left.
        RightArrowLocator.transform.localRotation = Quaternion.Euler((localPosition.x < -235) ? 90 : 0, 0, 90);
        LeftArrowLocator.transform.localRotation = Quaternion.Euler((235 < localPosition.x) ? 90 : 0, 0, -90);

        QuestMapBG.localPosition = localPosition;
    }

    /// <summary>
    /// Determines whether this instance is open menu buttons.
    /// </summary>
    /// <returns><c>true</c> if this instance is open menu buttons; otherwise, <c>false</c>.</returns>
    public bool IsOpenMenuButtons()
    {
        return mMenuOpen;
    }
}
