/*
 * Runs a building-edit menu as a state machine over EditState. In edit mode the player picks a
 * placed building in the focused area, then moves it, trashes it or finishes its construction at
 * once. In buy mode the player places a building just purchased. Setup picks the payment type and
 * the starting mode, and it must run before BringIn because Awake leaves mStage null. Area-cursor
 * callbacks and button presses change mState and the selection fields, then call UpdateStatus,
 * which re-derives the selected Building and mIsPlacement and redraws text and buttons through
 * UpdateMessageArea; DoPayment checks, deducts and saves, and Terminate drops the selection and
 * returns stage focus to the main view.
 */
using UnityEngine;

public class Menu_BuildingEdit : GARRILIX_Menu
{
    /// <summary>
    /// Edit mode runs SELECT, then SELECTED, then MOVE_REQUEST and MOVE, or DELETE, or IMMEDIATE,
    /// and ends in FINISH. Buy mode runs MOVE_BUY then FINISH_BUY. Terminate sets NONE.
    /// </summary>
    private enum EditState
    {
        NONE,   //実行していない 
        SELECT, //建物を選択してください
        SELECTED,   //建物が選択された
        MOVE_REQUEST,    //移動確認
        MOVE,   //移動
        DELETE,  //撤去
        MOVE_BUY,    //購入後配置
        IMMEDIATE,  //即完成
        FINISH,   // 完了
        FINISH_BUY,   // 建物購入完了
    }

    /// <summary>
    /// Each constant is compared with the pressed button's GameObject name in OnButtonPressed. The
    /// first six are also the TextManager keys for their button labels.
    /// </summary>
    private const string BUTTON_OK = "Button_OK";
    private const string BUTTON_YES = "Button_Yes";
    private const string BUTTON_NO = "Button_No";
    private const string BUTTON_MOVE = "Button_Move";
    private const string BUTTON_DELETE = "Button_Trash";
    private const string BUTTON_IMMEDIATE = "Button_Immediate";
    private const string BUTTON_PREVIOUS = "AreaLeft";
    private const string BUTTON_NEXT = "AreaRight";

    public SpriteTextManager TextManager = null;

    public GameObject ButtonOK;
    public GameObject ButtonYes;
    public GameObject ButtonNo;
    public GameObject ButtonMove;
    public GameObject ButtonTrash;
    public GameObject ButtonImmediate;

    /// <summary>
    /// Chooses what DoPayment charges. COIN charges the Building's coin price and DRAFT charges its
    /// Papers count; the other amount stays 0.
    /// </summary>
    private PaymentType mPaymentType;

    private EditState mState;
    private StageController mStage;
    /// <summary>
    /// Index of the focused area. Awake sets it to 0 but Setup does not reset it, so a reused
    /// instance reopens on the last area shown.
    /// </summary>
    private int mCurrentAreaIndex;
    /// <summary>
    /// Area controller the selection was made in. It is kept apart from mStage.GetAreaControler()
    /// because focus can move to another area during MOVE; MoveBuilding trashes from this one and
    /// places into the focused one.
    /// </summary>
    private AreaController mSelectedArea;
    /// <summary>
    /// Placed building chosen under the cursor. UpdateStatus derives mSelectedBuilding from its
    /// mBuildingID.
    /// </summary>
    private BuildingState mSelectedBuildingState;
    /// <summary>
    /// Building definition used for pricing and for the area cursor. In MOVE_BUY it comes from
    /// Setup and survives UpdateStatus, because no building state is selected then.
    /// </summary>
    private Building mSelectedBuilding;
    /// <summary>
    /// A non-null message replaces the per-state prompt, and while it is set UpdateMessageArea
    /// shows no state buttons. OnUpdateAreaCursor clears it.
    /// </summary>
    private string mMessage;
    /// <summary>
    /// Whether the focused area can take the building on its cursor. It is forced to false in a
    /// locked area.
    /// </summary>
    private bool mIsPlacement;

    /// <summary>
    /// If Buildings.GetBuilding cannot resolve the ID, the menu starts edit mode in SELECT. A
    /// resolved ID starts buy mode in MOVE_BUY with that Building ready to place.
    /// </summary>
    public void Setup(int iBuildingID, bool iUseDraft)
    {
        mPaymentType = iUseDraft ? PaymentType.DRAFT : PaymentType.COIN;
        
        mStage = StageController.Get();
        mSelectedArea = null;
        mSelectedBuildingState = null;
        mSelectedBuilding = Buildings.GetBuilding(iBuildingID);

        mState = mSelectedBuilding == null ? EditState.SELECT : EditState.MOVE_BUY;
        mMessage = null;
        mIsPlacement = false;
    }

    protected override void BringIn(GameObject iResumeObject)
    {
        base.BringIn(iResumeObject);

        TextManager.SetString("CastName", GameStrings.GetString("RealtorName"));
        TextManager.SetString(BUTTON_OK, GameStrings.GetString("BuildButton_OK" ));
        TextManager.SetString(BUTTON_YES, GameStrings.GetString("BuildButton_Yes"));
        TextManager.SetString(BUTTON_NO, GameStrings.GetString("BuildButton_No"));
        TextManager.SetString(BUTTON_MOVE, GameStrings.GetString("BuildButton_Move"));
        TextManager.SetString(BUTTON_DELETE, GameStrings.GetString("BuildButton_Trash"));
        TextManager.SetString(BUTTON_IMMEDIATE, GameStrings.GetString("BuildButton_Immediate"));

        // SetFocusArea focuses the stage on mCurrentAreaIndex and gives that area the building ID
        // for its cursor, or 0 for none. It then refreshes everything through OnUpdateAreaCursor.
        SetFocusArea();
        UpdateStatus();
    }

    public override void Terminate()
    {
        // ClearSelected runs first, so a building left in the moving state gets its flag cleared
        // and its area colliders refreshed before focus goes back to main.
        ClearSelected();
        ReleaseFocusArea();
        // NONE is set before UpdateStatus so that every edit button ends up hidden.
        mState = EditState.NONE;
        UpdateStatus();

        base.Terminate();
    }

    /// <summary>
    /// Called as the area cursor moves. Any state that holds a chosen building or a finished action
    /// falls back to SELECT with the selection cleared, which cancels a pending request. MOVE and
    /// MOVE_BUY keep their building and only recheck placement.
    /// </summary>
    public void OnUpdateAreaCursor()
    {
        // Clearing the message makes cursor movement replace any result message with the state's
        // prompt.
        mMessage = null;

        if (mState == EditState.SELECTED || mState == EditState.MOVE_REQUEST ||
            mState == EditState.DELETE || mState == EditState.IMMEDIATE || mState == EditState.FINISH)
        {
            mState = EditState.SELECT;
            ClearSelected();
        }

        if (Areas.GetAreaUnLockState(mCurrentAreaIndex) == true)
        {
            if (mState == EditState.MOVE || mState == EditState.MOVE_BUY)
            {
                mIsPlacement = mStage.GetAreaControler().CanPutCurrentBuilding();
            }
        }

        UpdateStatus();
    }

    /// <summary>
    /// Called when the cursor stops. It acts only in SELECT and in an unlocked area, taking the
    /// building under the cursor. If a building is found the state moves to SELECTED; if none is
    /// found the state stays SELECT, with mSelectedArea set and no building state.
    /// </summary>
    public void OnFinishAreaCursor()
    {
        if (Areas.GetAreaUnLockState(mCurrentAreaIndex) == true)
        {
            AreaController cursorAreaControler = mStage.GetAreaControler();

            if (mState == EditState.SELECT)
            {
                ClearSelected();
                mSelectedArea = cursorAreaControler;
                mSelectedBuildingState = mSelectedArea.GetBuildingStateOnCursor();
                if (mSelectedBuildingState != null)
                {
                    mState = EditState.SELECTED;
                }
            }
        }

        UpdateStatus();
    }

    public override void OnButtonPressed(GARRILIX_ButtonAction iButton)
    {
        string buttonName = iButton.name;
        // During a tutorial the filter may rename the button. An empty result means the press is
        // ignored.
        if (TutorialManager.IsTutorial() == true)
        {
            buttonName = TutorialManager.FilteringButtonName(buttonName);
        }
        if (buttonName == string.Empty)
        {
            return;
        }

        if (buttonName == BUTTON_PREVIOUS)
        {
            // Outside the move states the chosen building is dropped, so the next area shows no
            // cursor building. In MOVE and MOVE_BUY the ID carries over so the building can be
            // placed in another area. If a selection remains, UpdateStatus re-derives the Building
            // from it.
            if (mState != EditState.MOVE && mState != EditState.MOVE_BUY)
            {
                mSelectedBuilding = null;
            }
            // Previous adds 5 and next adds 1, each wrapped by Areas.AREA_COUNT. ChangeArea
            // ignores the request during a focus change, after a purchase, or when the index is
            // unchanged.
            ChangeArea((mCurrentAreaIndex + 5) % Areas.AREA_COUNT);
            UpdateStatus();
            return;
        }

        if (buttonName == BUTTON_NEXT)
        {
            if (mState != EditState.MOVE && mState != EditState.MOVE_BUY)
            {
                mSelectedBuilding = null;
            }
            ChangeArea((mCurrentAreaIndex + 1) % Areas.AREA_COUNT);
            UpdateStatus();
            return;
        }

        if (buttonName == BUTTON_YES)
        {
            if (mState == EditState.MOVE_REQUEST)
            {
                // This is a check only. In MOVE_REQUEST the cost is a quarter of the price, and
                // nothing is deducted until MoveBuilding charges it in MOVE.
                if (DoPayment(true) == true)
                {
                    // The building is flagged as moving and its area's colliders are refreshed;
                    // ClearSelected undoes both if the move is abandoned. The focused area's
                    // cursor then carries the building's ID for placement.
                    mSelectedBuildingState.SetMoving(true);
                    mSelectedArea.UpdateGroundChipCollider();
                    mStage.GetAreaControler().SetSelectBuilding(mSelectedBuilding.ID);
                    mState = EditState.MOVE;
                    UpdateStatus();
                }
                else
                {
                    SetMessage(GameStrings.GetString("BuildMessage_NotCostEnough"));
                }
            }
            else if (mState == EditState.MOVE)
            {
                if (MoveBuilding() == true)
                {
                    mState = EditState.FINISH;
                    SetMessage(GameStrings.GetString("BuildMessage_FinishMove"));
                }
            }
            else if (mState == EditState.MOVE_BUY)
            {
                if (PlacementBuilding() == true)
                {
                    // After a purchase the area controller is deactivated, and FINISH_BUY waits
                    // for OK.
                    mStage.GetAreaControler().SetActive(false);
                    mState = EditState.FINISH_BUY;
                    SetMessage(GameStrings.GetString("BuildMessage_FinishBuy"));
                }
            }
            else if (mState == EditState.DELETE)
            {
                if (DeleteBuilding() == true)
                {
                    mState = EditState.FINISH;
                    SetMessage(GameStrings.GetString("BuildMessage_FinishDelete"));
                }
            }
            else if (mState == EditState.IMMEDIATE)
            {
                if (ImmediateBuilding() == true)
                {
                    mState = EditState.FINISH;
                    SetMessage(GameStrings.GetString("BuildMessage_FinishImmediate"));
                }
            }
            return;
        }

        if (buttonName == BUTTON_NO)
        {
            if (mState == EditState.MOVE_REQUEST || mState == EditState.DELETE || mState == EditState.IMMEDIATE)
            {
                // Declining returns to SELECT, and OnFinishAreaCursor reselects the building still
                // under the cursor, so the player lands back in SELECTED.
                mState = EditState.SELECT;
                OnFinishAreaCursor();
            }
            else if (mState == EditState.MOVE)
            {
                mStage.GetAreaControler().SetSelectBuilding(0);   // カーソルを消すため
                // FINISH makes OnUpdateAreaCursor fall back to SELECT and run ClearSelected. That
                // clears the moving flag and leaves the building where it was.
                mState = EditState.FINISH;
                OnUpdateAreaCursor();
            }
            else if (mState == EditState.MOVE_BUY)
            {
                // Leaving buy mode waits until no focus change is in progress. Until then the
                // press does nothing.
                if (mStage.IsFocusChanging() == false)
                {
                    Terminate();
                }
            }
            return;
        }

        if (buttonName == BUTTON_OK)
        {
            if (mState == EditState.FINISH_BUY)
            {
                if (mStage.IsFocusChanging() == false)
                {
                    // Tells the realtor menu, looked up as "Menu_Building", that the build
                    // finished, then closes.
                    Menu_Realtor realtor = GUIManager.GetMenu<Menu_Realtor>("Menu_Building");
                    realtor.SetBuildDone(true);
                    Terminate();
                }
            }
            return;
        }

        if (buttonName == BUTTON_MOVE)
        {
            if (mState == EditState.SELECTED)
            {
                mState = EditState.MOVE_REQUEST;
                UpdateStatus();
            }
            return;
        }

        if (buttonName == BUTTON_DELETE)
        {
            if (mState == EditState.SELECTED)
            {
                mState = EditState.DELETE;
                UpdateStatus();
            }
            return;
        }

        if (buttonName == BUTTON_IMMEDIATE)
        {
            if (mState == EditState.SELECTED)
            {
                // The building is rechecked at press time. If it is no longer reported as being
                // built, the menu returns to SELECT, reselects the building under the cursor and
                // shows the already-built message.
                if (IsSelectedBuilding() == true)
                {
                    mState = EditState.IMMEDIATE;
                    UpdateStatus();
                }
                else
                {
                    mState = EditState.SELECT;
                    OnFinishAreaCursor();
                    SetMessage(GameStrings.GetString("BuildMessage_AlreadyBuilded"));
                }
            }
            return;
        }

        // Names not handled above go to the base menu.
        base.OnButtonPressed(iButton);
    }

    /// <summary>
    /// Places the purchased building. UpdateStatus first refreshes mIsPlacement for the current
    /// cursor. The full price is charged, since MOVE_BUY is not discounted, and only when the spot
    /// is valid. On either failure it returns false and the state stays MOVE_BUY.
    /// </summary>
    private bool PlacementBuilding()
    {
        UpdateStatus();
        if (mIsPlacement == false)
        {
            return false;
        }

        if (DoPayment(false) == false)
        {
            SetMessage(GameStrings.GetString("BuildMessage_NotCostEnough"));
            return false;
        }

        mStage.GetAreaControler().PutCurrentBuilding(false);
        return true;
    }

    private bool MoveBuilding()
    {
        UpdateStatus();
        if (mIsPlacement == false)
        {
            return false;
        }

        if (DoPayment(false) == false)
        {
            SetMessage(GameStrings.GetString("BuildMessage_NotCostEnough"));
            return false;
        }

        // Removes the building from the area it was selected in, which may differ from the focused
        // area, then puts it at the focused area's cursor.
        mSelectedArea.TrashBuilding(mSelectedBuildingState.mBuilding);
        mStage.GetAreaControler().PutCurrentBuilding(true);
        ClearSelected();
        return true;
    }

    /// <summary>
    /// Trashing needs no placement check. It charges the discounted amount because mState is
    /// DELETE.
    /// </summary>
    private bool DeleteBuilding()
    {
        UpdateStatus();

        if (DoPayment(false) == false)
        {
            SetMessage(GameStrings.GetString("BuildMessage_NotCostEnough"));
            return false;
        }

        mSelectedArea.TrashBuilding(mSelectedBuildingState.mBuilding);
        ClearSelected();
        return true;
    }

    private bool ImmediateBuilding()
    {
        UpdateStatus();
        // Fails with the already-built message when the building is no longer under construction
        // or has no construction object. Otherwise it charges the discounted amount and forces
        // construction to end.
        BuildingUnderConstruction buildingUnderConstruction = mSelectedBuildingState.GetUnderConstruction();
        if (IsSelectedBuilding() == false || buildingUnderConstruction == null)
        {
            SetMessage(GameStrings.GetString("BuildMessage_AlreadyBuilded"));
            return false;
        }

        if (DoPayment(false) == false)
        {
            SetMessage(GameStrings.GetString("BuildMessage_NotCostEnough"));
            return false;
        }

        buildingUnderConstruction.SetForcedBuildingEnd();
        ClearSelected();
        return true;
    }

    /**
    * iIsCheckOnly が true の場合、工事費の支払い残高チェックのみで、支払いは行いません
    * false の場合、残高チェックがOKならば、料金を支払います。
    */
    private bool DoPayment(bool iIsCheckOnly)
    {
        // Without a chosen Building there is nothing to price, so the payment fails.
        if (mSelectedBuilding == null)
        {
            return false;
        }

        int cost = 0;
        int payCost = 0;
        switch (mPaymentType)
        {
            case PaymentType.COIN:
                cost = mSelectedBuilding.BulidPrice;
                break;
            case PaymentType.DRAFT:
                payCost = mSelectedBuilding.Papers;
                break;
            default:
                break;
        }
        // Move, delete and immediate finish are discounted with integer division. A coin price of
        // 1000 costs 250, and a Papers cost of 3 becomes 1. MOVE_BUY pays in full.
        if (mState == EditState.MOVE_REQUEST || mState == EditState.MOVE || mState == EditState.DELETE || mState == EditState.IMMEDIATE)
        {
            cost /= 4;
            payCost /= 2;
        }

        Player player = EL_Singleton<Player>.GetInstance();
        // Both the coin and draft balances are checked before either is deducted, so a failure
        // leaves both untouched.
        if (player.GetMoney() < cost)
        {
            return false;
        }

        // Drafts are counted on the Building itself, not on the player.
        if (mSelectedBuilding.GetDraftCount() < payCost)
        {
            return false;
        }

        if (iIsCheckOnly == false)
        {
            player.SubMoney(cost);
            mSelectedBuilding.SubDraftCount(payCost);
            // The game is saved right after the deduction.
            SaveLoadManager.Save();
        }
        return true;
    }

    private void ChangeArea(int iAreaIndex)
    {
        if (mStage.IsFocusChanging() == true)
        {
            return;
        }

        if (mState == EditState.FINISH_BUY)
        {
            return;
        }

        if (iAreaIndex == mCurrentAreaIndex)
        {
            return;
        }

        // Focus goes back to main before the new area is focused. SetFocusArea then re-runs the
        // cursor logic for the new area.
        ReleaseFocusArea();
        mCurrentAreaIndex = iAreaIndex;
        SetFocusArea();

        UpdateStatus();
    }

    private void SetFocusArea()
    {
        mStage.SetFocusToArea(mCurrentAreaIndex);
        AreaController currentAreaControler = mStage.GetAreaControler();
        // 0 tells the area that its cursor carries no building.
        currentAreaControler.SetSelectBuilding(mSelectedBuilding != null ? mSelectedBuilding.ID : 0);
        OnUpdateAreaCursor();
    }

    private void ReleaseFocusArea()
    {
        mStage.SetFocusToMain();
    }

    private void SetMessage(string iMessage)
    {
        mMessage = iMessage;
        UpdateMessageArea();
    }

    /// <summary>
    /// Undoes a move in progress by clearing the moving flag and refreshing the colliders of the
    /// area where the building was selected. It then drops every selection field, including
    /// mSelectedBuilding.
    /// </summary>
    private void ClearSelected()
    {
        if (mSelectedArea != null && mSelectedBuildingState != null && mSelectedBuildingState.IsMoving() == true)
        {
            mSelectedBuildingState.SetMoving(false);
            mSelectedArea.UpdateGroundChipCollider();
        }
        mSelectedArea = null;
        mSelectedBuildingState = null;
        mSelectedBuilding = null;
    }

    /**
    * 状態より以下状態の確認
    * ・選択中の建物状態 mSelectedBuildingState
    * ・配置可能かどうか mIsPlacement
    * ・テキストを更新
    * ・確認ボタン群を更新
    */
    private void UpdateStatus()
    {
        // A selected building state decides the Building. Without one, only MOVE_BUY keeps the
        // Building that Setup set.
        if (mSelectedBuildingState != null)
        {
            mSelectedBuilding = Buildings.GetBuilding(mSelectedBuildingState.mBuildingID);
        }
        else if (mState != EditState.MOVE_BUY)
        {
            mSelectedBuilding = null;
        }

        if (Areas.GetAreaUnLockState(mCurrentAreaIndex) == true)
        {
            mIsPlacement = mStage.GetAreaControler().CanPutCurrentBuilding();
        }
        else
        {
            mIsPlacement = false;
        }

        // The area number is shown 1-based, so index 0 displays "1".
        TextManager.SetString("Area", (mCurrentAreaIndex + 1).ToString());
        TextManager.SetString("Coin", EL_Singleton<Player>.GetInstance().GetMoney().ToString());
        UpdateMessageArea();
    }

    private void UpdateMessageArea()
    {
        // Every button is hidden first, and each state then shows only the ones it needs.
        ButtonOK.SetActiveRecursively(false);
        ButtonYes.SetActiveRecursively(false);
        ButtonNo.SetActiveRecursively(false);
        ButtonMove.SetActiveRecursively(false);
        ButtonTrash.SetActiveRecursively(false);
        ButtonImmediate.SetActiveRecursively(false);

        string bottomMessage = mMessage;

        // A locked area shows only the not-buildable message and no buttons.
        if (Areas.GetAreaUnLockState(mCurrentAreaIndex) == true)
        {
            // A set message takes the place of the state prompt and keeps the state buttons
            // hidden. After a failure such as not enough cost, they stay hidden until a cursor
            // update clears the message.
            if (mMessage == null)
            {
                switch (mState)
                {
                    case EditState.NONE:
                        if (bottomMessage == null)
                        {
                            bottomMessage = GameStrings.GetString("BuildMessage_ThisAreaIsNotBuild");
                        }
                        if (bottomMessage == null)
                        {
                            bottomMessage = string.Empty;
                        }
                        break;
                    case EditState.SELECT:
                        if (bottomMessage == null)
                        {
                            bottomMessage = GameStrings.GetString("BuildMessage_SelectBuilding");
                        }
                        break;
                    case EditState.SELECTED:
                        // SELECTED always has a building state, set by OnFinishAreaCursor. A
                        // building still under construction offers Immediate, a finished one
                        // offers Move, and both offer Trash.
                        if (mSelectedBuildingState.GetIsBuilding() == true)
                        {
                            ButtonImmediate.SetActiveRecursively(true);
                        }
                        else
                        {
                            ButtonMove.SetActiveRecursively(true);
                        }
                        ButtonTrash.SetActiveRecursively(true);
                        if (bottomMessage == null)
                        {
                            bottomMessage = GameStrings.GetString("BuildMessage_SelectedBuilding");
                        }
                        break;
                    case EditState.MOVE_REQUEST:
                        ButtonYes.SetActiveRecursively(true);
                        ButtonNo.SetActiveRecursively(true);
                        if (bottomMessage == null)
                        {
                            Debug.Log("Move");
                            bottomMessage = GameStrings.GetString("BuildMessage_MoveRequest");
                            // The prompt shows the quarter coin price that DoPayment charges in
                            // coin mode.
                            bottomMessage = string.Format(bottomMessage, mSelectedBuilding.BulidPrice / 4);
                        }
                        break;
                    case EditState.MOVE:
                        // In MOVE and MOVE_BUY, Yes and No appear only when mIsPlacement says the
                        // cursor spot is valid.
                        if (mIsPlacement == true)
                        {
                            ButtonYes.SetActiveRecursively(true);
                            ButtonNo.SetActiveRecursively(true);
                            bottomMessage = GameStrings.GetString("BuildMessage_Move");
                        }
                        else
                        {
                            bottomMessage = GameStrings.GetString("BuildMessage_DontPlacement");
                        }
                        break;
                    case EditState.DELETE:
                        ButtonYes.SetActiveRecursively(true);
                        ButtonNo.SetActiveRecursively(true);
                        if (bottomMessage == null)
                        {
                            bottomMessage = GameStrings.GetString("BuildMessage_Delete");
                            bottomMessage = string.Format(bottomMessage, mSelectedBuilding.BulidPrice / 4);
                        }
                        break;
                    case EditState.MOVE_BUY:
                        if (mIsPlacement == true)
                        {
                            ButtonYes.SetActiveRecursively(true);
                            ButtonNo.SetActiveRecursively(true);
                            bottomMessage = GameStrings.GetString("BuildMessage_MoveBuy");
                        }
                        else
                        {
                            bottomMessage = GameStrings.GetString("BuildMessage_DontPlacement");
                        }
                        break;

                    case EditState.IMMEDIATE:
                        ButtonYes.SetActiveRecursively(true);
                        ButtonNo.SetActiveRecursively(true);
                        if (bottomMessage == null)
                        {
                            bottomMessage = GameStrings.GetString("BuildMessage_Immediate");
                            bottomMessage = string.Format(bottomMessage, mSelectedBuilding.BulidPrice / 4);
                        }
                        break;

                    case EditState.FINISH:
                        bottomMessage = string.Empty;
                        break;
                    default:
                        bottomMessage = string.Empty;
                        break;
                }
            }
            // OK shows after a purchase even while the finish message is set, because this check
            // sits outside the mMessage test.
            if (mState == EditState.FINISH_BUY)
            {
                ButtonOK.SetActiveRecursively(true); 
            }
        }
        else
        {
            bottomMessage = GameStrings.GetString("BuildMessage_ThisAreaIsNotBuild");
        }

        TextManager.SetString("CastMessage", bottomMessage);
    }

    /// <summary>
    /// Resets every field to idle defaults. mStage stays null until Setup.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        mPaymentType = PaymentType.COIN;

        mState = EditState.NONE;
        mStage = null;
        mCurrentAreaIndex = 0;
        mSelectedArea = null;
        mSelectedBuildingState = null;
        mSelectedBuilding = null;
        mMessage = null;
        mIsPlacement = false;
    }

    /// <summary>
    /// True only when a building state is selected and reports that it is still being built, which
    /// is the case where the Immediate button is offered.
    /// </summary>
    private bool IsSelectedBuilding()
    {
        return mSelectedBuildingState != null && mSelectedBuildingState.GetIsBuilding();
    }
}
