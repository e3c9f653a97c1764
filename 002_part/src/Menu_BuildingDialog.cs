/*
 * The realtor's dialog for one building (Setup) or one city object (SetupAIObject). A locked one
 * can only be unlocked: UnlockMoney pays its UnlockPrice in coins, unlocks it, saves and closes.
 * An unlocked building can be built: BuildMoney closes with RESULT_GOTO_RELEASEEDIT (the editor
 * then charges BulidPrice in coins) and BuildDraft with RESULT_GOTO_BUILDEDIT (the editor charges
 * Papers drafts); each first checks that the player can pay. Close (or a BACK button) closes with
 * RESULT_NONE. Menu_Realtor reads the result when the dialog has gone; the tutorial waits for
 * GetTutorialDialogClose and lets only the buttons it names through.
 */
using UnityEngine;

// 建築物の購入・解放ダイアログ
public class Menu_BuildingDialog : GARRILIX_Menu
{
	// ダイアログの結果種別（Menu_Realtor と同じ値）
	public const int RESULT_NONE = 0;
	public const int RESULT_UNLOCKED = 1;
	public const int RESULT_GOTO_RELEASEEDIT = 3;	// コインで建てる
	public const int RESULT_GOTO_BUILDEDIT = 4;		// ドラフトで建てる

	private const string BUTTON_UNLOCK_MONEY = "UnlockMoney";
	private const string BUTTON_BUILD_MONEY = "BuildMoney";
	private const string BUTTON_BUILD_DRAFT = "BuildDraft";
	private const string BUTTON_CLOSE = "Close";

	// キー: Name, Description, UnlockPrice, BuildPrice, Drafts, Money, Message
	public SpriteTextManager TextManager;

	public GameObject UnlockMoneyButton;
	public GameObject BuildMoneyButton;
	public GameObject BuildDraftButton;

	private Building mBuilding;
	private AIObject mAIObject;
	private int mResultActionType;
	private bool mIsTutorialDialogClose;

	public void Setup(int iBuildingID)
	{
		mBuilding = Buildings.GetBuilding(iBuildingID);
		mAIObject = null;
		mResultActionType = RESULT_NONE;
		mIsTutorialDialogClose = false;
	}

	public void SetupAIObject(int iAIObjectID)
	{
		mBuilding = null;
		mAIObject = AIObjects.GetAIObject(iAIObjectID);
		mResultActionType = RESULT_NONE;
		mIsTutorialDialogClose = false;
	}

	// 閉じた後に何をするか（RESULT_*）
	public int GetResultActionType()
	{
		return mResultActionType;
	}

	// チュートリアル用：ダイアログが閉じ終わったか
	public bool GetTutorialDialogClose()
	{
		return mIsTutorialDialogClose;
	}

	protected override void BringIn(GameObject iResumeObject)
	{
		base.BringIn(iResumeObject);
		UpdateContent(string.Empty);
	}

	public override void OnButtonPressed(GARRILIX_ButtonAction iButton)
	{
		string buttonName = iButton.name;
		if (TutorialManager.IsTutorial() == true)
		{
			buttonName = TutorialManager.FilteringButtonName(buttonName);
		}
		if (buttonName == string.Empty)
		{
			return;
		}

		switch (buttonName)
		{
			case BUTTON_UNLOCK_MONEY:
				Unlock();
				return;
			case BUTTON_BUILD_MONEY:
				if (IsUnlockedBuilding() && CanPayMoney(mBuilding.BulidPrice))
				{
					Close(RESULT_GOTO_RELEASEEDIT);
				}
				else
				{
					UpdateContent(GameStrings.GetString("BuildMessage_NotCostEnough"));
				}
				return;
			case BUTTON_BUILD_DRAFT:
				if (IsUnlockedBuilding() && mBuilding.GetDraftCount() >= mBuilding.Papers)
				{
					Close(RESULT_GOTO_BUILDEDIT);
				}
				else
				{
					UpdateContent(GameStrings.GetString("BuildMessage_NotCostEnough"));
				}
				return;
			case BUTTON_CLOSE:
				Close(RESULT_NONE);
				return;
		}
		base.OnButtonPressed(iButton);
	}

	// コインで解放する
	private void Unlock()
	{
		if ((mBuilding == null && mAIObject == null) || IsUnlocked())
		{
			return;
		}
		int price = (mBuilding != null) ? mBuilding.UnlockPrice : mAIObject.UnlockPrice;
		if (!CanPayMoney(price))
		{
			UpdateContent(GameStrings.GetString("BuildMessage_NotCostEnough"));
			return;
		}
		EL_Singleton<Player>.GetInstance().SubMoney(price);

		if (mBuilding != null)
		{
			mBuilding.SetUnlocked(true);
		}
		else
		{
			// A city object is owned once unlocked and starts moving about the city.
			mAIObject.SetUnlocked(true);
			mAIObject.SetHaveCount(mAIObject.GetHaveCount() + 1);
			StageController stage = StageController.Get();
			if (stage != null)
			{
				stage.GenerateAIObject(mAIObject.GetID(), Random.Range(0, 3));
			}
		}
		// The realtor's list item drops its lock.
		Menu_Realtor realtor = GUIManager.GetMenu<Menu_Realtor>("Menu_Building");
		if (realtor != null)
		{
			realtor.SilentContentUpdate((mBuilding != null) ? mBuilding.ID : mAIObject.GetID());
		}
		SaveLoadManager.Save();
		GUIManager.UpdateCoinUI();
		Close(RESULT_UNLOCKED);
	}

	private void Close(int iResultActionType)
	{
		mResultActionType = iResultActionType;
		Terminate();
	}

	protected override void OnTerminateFinish()
	{
		mIsTutorialDialogClose = true;
		base.OnTerminateFinish();
	}

	private bool IsUnlocked()
	{
		if (mBuilding != null)
		{
			return mBuilding.IsUnlocked();
		}
		return mAIObject != null && mAIObject.IsUnlocked();
	}

	private bool IsUnlockedBuilding()
	{
		return mBuilding != null && mBuilding.IsUnlocked();
	}

	private bool CanPayMoney(int iPrice)
	{
		return EL_Singleton<Player>.GetInstance().IsHaveEnoughMoney(iPrice);
	}

	// 表示の更新：テキストと、今押せるボタンだけを出す
	private void UpdateContent(string iMessage)
	{
		bool isUnlocked = IsUnlocked();
		bool isBuilding = (mBuilding != null);
		bool isAIObject = (mAIObject != null);

		if (isBuilding)
		{
			TextManager.SetString("Name", mBuilding.Name);
			TextManager.SetString("Description", mBuilding.Description);
			TextManager.SetString("UnlockPrice", mBuilding.UnlockPrice.ToString());
			TextManager.SetString("BuildPrice", mBuilding.BulidPrice.ToString());
			TextManager.SetString("Drafts", string.Format("{0}/{1}", mBuilding.GetDraftCount(), mBuilding.Papers));
		}
		else if (isAIObject)
		{
			TextManager.SetString("Name", mAIObject.Name);
			TextManager.SetString("Description", mAIObject.Description);
			TextManager.SetString("UnlockPrice", mAIObject.UnlockPrice.ToString());
			TextManager.SetString("BuildPrice", "----");
			TextManager.SetString("Drafts", string.Empty);
		}
		TextManager.SetString("Money", EL_Singleton<Player>.GetInstance().GetMoney().ToString());
		TextManager.SetString("Message", (iMessage != null) ? iMessage : string.Empty);

		UnlockMoneyButton.SetActiveRecursively((isBuilding || isAIObject) && !isUnlocked);
		BuildMoneyButton.SetActiveRecursively(isBuilding && isUnlocked);
		BuildDraftButton.SetActiveRecursively(isBuilding && isUnlocked);
	}
}
