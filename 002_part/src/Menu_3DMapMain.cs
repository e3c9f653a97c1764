/*
 * The city's main menu (scenes Main and Main_FromFriend). Button_MenuOpen slides the side menu in
 * and out; its buttons open, as child menus: the realtor (Button_Building, "Menu_Building"), the
 * building editor for the buildings already placed (Button_Edit: Setup with no building, so it
 * starts by selecting one, paying in coins), the city upload dialog (Button_Upload) and the shop;
 * Button_QuestMap goes to the quest map. While a child menu is
 * open the city camera does not turn. On arriving with a building newly buildable (from the quest
 * map's notice) it opens the realtor, whose Start then opens that building's dialog; otherwise it
 * offers the day's login bonus. Each time it comes in it shows the money and the signs over the
 * areas still for sale.
 */
using UnityEngine;

// 街のメインメニュー
public class Menu_3DMapMain : GARRILIX_Menu
{
	public iTween_3DMapSideMenuScroll Scroll;

	private bool mMenuOpen;

	// サイドメニューが開いているか
	public bool IsScrollButtonOpen()
	{
		return mMenuOpen;
	}

	protected override void BringIn(GameObject iResumeObject)
	{
		base.BringIn(iResumeObject);

		GUIManager.UpdateCoinUI();

		// 売り出し中のエリアの看板を出す
		GameObject purchaseDialogs = GameObject.Find("PurchaseDialogs");
		if (purchaseDialogs != null)
		{
			purchaseDialogs.GetComponent<AreaPurachaseWindowRoot>().SetAndDisplayAllWindow();
		}
	}

	protected override void OnBootFinish()
	{
		base.OnBootFinish();

		// クエストマップで新しく建てられる建物を知らされて来た時は、不動産屋を開く
		if (Buildings.GetNewBuildableID() != 0)
		{
			GUIManager.BootChildMenu(this, "Menu_Building");
		}
		else
		{
			DailyBonuses.TryBootDailyBonus();
		}
	}

	public override void OnButtonPressed(GARRILIX_ButtonAction iButton)
	{
		// The tutorial filter holds the full names ("Button_Building").
		string buttonName = iButton.name;
		if (TutorialManager.IsTutorial() == true)
		{
			buttonName = TutorialManager.FilteringButtonName(buttonName);
		}
		if (buttonName == string.Empty)
		{
			return;
		}

		switch (buttonName.Replace("Button_", string.Empty))
		{
			case "MenuOpen":
				mMenuOpen = !mMenuOpen;
				if (Scroll != null)
				{
					Scroll.Action(mMenuOpen);
				}
				return;
			case "Building":
				GUIManager.BootChildMenu(this, "Menu_Building");
				return;
			case "Edit":
				// No building: the editor starts in SELECT, for moving, removing or finishing one.
				Menu_BuildingEdit editMenu = GUIManager.PreLoadMenu<Menu_BuildingEdit>("Menu_BuildingEdit");
				editMenu.Setup(0, false);
				GUIManager.BootChildMenu(this, "Menu_BuildingEdit");
				return;
			case "Upload":
				GUIManager.BootChildMenu(this, "Menu_UploadCityDataDialog");
				return;
			case "Shop":
				GUIManager.BootChildMenu(this, "Menu_Shop");
				return;
			case "QuestMap":
				SetEnable(false);
				SceneManager.LoadScene("Quest");
				return;
		}
		base.OnButtonPressed(iButton);
	}

	protected override void OnBringIn(GARRILIX_Menu iMenu)
	{
		base.OnBringIn(iMenu);
		SetCameraEnable(false);
	}

	protected override void OnDismissFinish(GARRILIX_Menu iMenu)
	{
		base.OnDismissFinish(iMenu);
		SetCameraEnable(true);
	}

	// 街のカメラ操作の有効・無効
	private void SetCameraEnable(bool iEnable)
	{
		StageController stage = StageController.Get();
		if (stage == null || stage.GetUserController() == null)
		{
			return;
		}
		CameraManager cameraManager = stage.GetUserController().GetComponent<CameraManager>();
		if (cameraManager != null)
		{
			cameraManager.SetEnable(iEnable);
		}
	}
}
