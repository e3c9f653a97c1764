/*
 * Shows a sub-window for one building, with fixed coin prices for trashing, moving and growth.
 * Setup must run before Boot: it picks the panel for a built or unbuilt building and loads the
 * Building whose name and size Boot writes into the labels. A button press records the chosen
 * action in mState and opens a Yes/No dialog showing its price. OnDialogFinish keeps the action
 * only if Yes was chosen and the player can afford it, and GetControlResult hands mState to the
 * caller. Money is only checked here, never deducted.
 */
using UnityEngine;

public class Menu_BuildingEdit_SubWindow : GARRILIX_Menu
{
    /// <summary>
    /// Fixed prices shown in the labels and dialogs. OnDialogFinish checks them against the
    /// player's money.
    /// </summary>
    const int BUILDING_TRASH_COST = 500;
    const int BUILDING_MOVE_COST = 1500;
    const int BUILDING_GROWTH_COST = 2000;

    /// <summary>
    /// Values of mState, also returned by GetControlResult. STATE_NONE means no action is to be
    /// taken.
    /// </summary>
    public const int STATE_NONE = 0;   //コントロールされていない
    public const int STATE_TRASH = 1;  //破棄
    public const int STATE_MOVE = 2;    //移動
    public const int STATE_GROWTH = 3;  //育成

    public SpriteText[] BuldingName;
    public SpriteText[] BuildingTrashPrice;
    public SpriteText[] BuildingMovePrice;
    public SpriteText[] BuildingSize;
    public SpriteText BuildingImmidiateMessage;

    public Transform BuildingStateWindow;
    public Transform BuiltStateWindow;

    private int mCost;
    private bool mIsBuilt;   //建物が建造済みかどうか
    private int mState;
    private Building mBuilding;

    private static int mControlResult;  //メニューの結果

    public void Setup(bool iIsBuilt, int iBuildingID)
    {
        mIsBuilt = iIsBuilt;
        // The unused panel is scaled to zero and deactivated, so only one of the two windows
        // shows.
        BuildingStateWindow.localScale = mIsBuilt ? Vector3.zero : Vector3.one;
        BuiltStateWindow.localScale = mIsBuilt ? Vector3.one : Vector3.zero;
        BuildingStateWindow.gameObject.SetActiveRecursively(!mIsBuilt);
        BuiltStateWindow.gameObject.SetActiveRecursively(mIsBuilt);
        mBuilding = Buildings.GetBuilding(iBuildingID);
    }

    public override void Boot(GameObject iResumeObject)
    {
        // Each boot starts with no action chosen.
        mState = STATE_NONE;

        foreach (SpriteText text in BuldingName)
        {
            text.Text = mBuilding.Name;
        }
        foreach (SpriteText text in BuildingMovePrice)
        {
            text.Text = "$" + BUILDING_MOVE_COST;
        }
        foreach (SpriteText text in BuildingTrashPrice)
        {
            text.Text = "$" + BUILDING_TRASH_COST;
        }
        foreach (SpriteText text in BuildingSize)
        {
            text.Text = mBuilding.Width + "x" + mBuilding.Length;
        }

        // The growth prompt is filled only for an unbuilt building, which is the panel Setup shows
        // in that case.
        if (mIsBuilt == false)
        {
            string message = GameStrings.GetString("BuildingSkipConfirm");
            string lastMessage = string.Format( message, BUILDING_GROWTH_COST);
            BuildingImmidiateMessage.Text = lastMessage;
        }

        base.Boot(iResumeObject);
    }

    public override void OnButtonPressed(GARRILIX_ButtonAction iButton)
    {
        // Button names are matched without their "Button_" prefix; for example "Button_Move"
        // becomes "Move".
        string buttonName = iButton.name.Replace("Button_", string.Empty);
        string resourceString = string.Empty;
        string lastMessage = string.Empty;

        switch (buttonName)
        {
            case "Close":
                // Close ends the menu without a dialog and leaves mState unchanged.
                Terminate();
                return;
            case "Move":
                mState = STATE_MOVE;
                resourceString = GameStrings.GetString("Message_BuildingMoveConfirm");
                lastMessage = string.Format( resourceString, BUILDING_MOVE_COST);
                break;
            case "Trash":
                mState = STATE_TRASH;
                resourceString = GameStrings.GetString("Message_BuildingTrashConfirm");
                lastMessage = string.Format( resourceString, BUILDING_TRASH_COST);
                break;
            case "Growth":
                mState = STATE_GROWTH;
                resourceString = GameStrings.GetString("Message_BuildingTrash");
                lastMessage = string.Format( resourceString, BUILDING_GROWTH_COST);
                break;
        }

        GUIManager.BootCommonDialog(gameObject, lastMessage, new int[] { GUIManager.DIALOG_BUTTON_YES, GUIManager.DIALOG_BUTTON_NO });
    }

    private void OnDialogFinish(GARRILIX_Dialog iDialog)
    {
        int selectedButton = iDialog.GetResult();
        Player player = EL_Singleton<Player>.GetInstance();

        // はい を押したら金が足りるかどうか判定
        if (selectedButton == GUIManager.DIALOG_BUTTON_YES)
        {
            // Each action is checked against the fixed cost its message displayed.
            switch (mState)
            {
                case STATE_TRASH:
                    mCost = BUILDING_TRASH_COST;
                    break;
                case STATE_MOVE:
                    mCost = BUILDING_MOVE_COST;
                    break;
                case STATE_GROWTH:
                    mCost = BUILDING_GROWTH_COST;
                    break;
                default:
                    // A Yes with no action chosen ends here, and the window stays open.
                    return;
            }

            //コインが足りるか判定
            if( player.IsHaveEnoughMoney( mCost ) == false )
            {
                // If the player cannot afford it, a notice is shown, the action is cancelled and
                // the window stays open.
                GUIManager.BootCommonDialog(gameObject, GameStrings.GetString("Message_NotEnoughMoney"), new int[]{ GUIManager.DIALOG_BUTTON_OK });
                mState = STATE_NONE;
                return;
            }
        }
        else
        {
            // Any answer other than Yes cancels the action before the window closes.
            mState = STATE_NONE;
        }
        Terminate();
        return;
    }

    /// <summary>
    /// Returns the action the player confirmed and could afford, or STATE_NONE.
    /// </summary>
    public int GetControlResult()
    {
        return mState;
    }

}
