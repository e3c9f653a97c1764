/*
 * Shows the pre-quest dialog for one quest. Setup fills the title, enemy stats, reward and stamina
 * cost texts, replaces the enemy preview image, and clears any chosen item. Button presses toggle
 * the bonus boost item, start the quest after paying stamina, or go back to the map. Questions go
 * through GUIManager's common dialog, with mDialogState recording which question was asked so
 * OnDialogFinish knows what a yes means; the state returns to none after any answer.
 */
using UnityEngine;

public class Menu_QuestDialog : GARRILIX_Menu
{
	// ==================
	// 公開変数
	// ==================
	public SpriteTextManager	TextManager;				// テキスト代入用
	public SpriteText			StartButton;
	public SpriteText			CancelButton;
	
	public Transform			EnemyImageLocator;			// 敵の画像表示場所
	public Transform			UseItemLocator;
	public UIButton				BonusBoost;
    
	// ==================
	// 非公開変数
	// ==================
	const int DIALOG_NONE = 0;
	const int DIALOG_GUTSITEM_USE = 1;
	const int DIALOG_GUTSITEM_BUY = 2;
	const int DIALOG_USE_ITEM = 3;
	const int DIALOG_OPEN_SHOP = 4;
	
	const string ITEM_IMAGE_NAME = "Item";
	const string ENEMY_IMAGE_NAME = "EnemyImage";
	
	const string ENEMY_IMAGE_RESOURCE = "GUI/Enemies/EnemyImage_{0:00}";
	const  string ITEM_IMAGE_RESOURCE = "GUI/ItemImages/ItemIcon_{0:00}";
	
	public const int ITEM_NO_USE = 0;
	
	/// <summary>
	/// Item id to carry into the puzzle, or ITEM_NO_USE for none.
	/// </summary>
	int mUseItem;
	
	/// <summary>
	/// Holds one of the DIALOG_ values for the question currently pending.
	/// </summary>
	int mDialogState;
	
		
	// *Objに見えないけど！しゃあないべさ！
	readonly Vector3[] EnemyPositions = new Vector3[]
		{
			Vector3.zero,
			new Vector3(0f,14f,0f),
			new Vector3(-28,10f,0f),
			new Vector3(-26,18f,0f),
			new Vector3(-50,14f,0f),
			new Vector3(-40,15f,0f),
			new Vector3(-50,14f,0f),
			new Vector3(-48,12f,0f),
			new Vector3(0f,2f,0f),
			new Vector3(-28,10f,0f)
		};
		
	public void Setup(int iQuestID)
	{
		StartButton.Text = GameStrings.GetString("QuestButton_Start");
		CancelButton.Text = GameStrings.GetString("QuestButton_Back");
		
		// クエストの情報を取得し、テキストに反映
		QuestControler quest = Quests.GetQuestController(iQuestID);
		string prizeMoneyBase 	= "$" + quest.GetPrizeMoneyBase();
		
		// Quest ids are zero-based but shown one-based: id 0 displays 1.
		TextManager.SetString("QuestNumber", (iQuestID + 1).ToString());
		TextManager.SetString("HP",  quest.GetHp() + "/" + quest.GetMaxHp());
		TextManager.SetString("Attack", quest.GetAttack().ToString());
		
		TextManager.SetString("Money", prizeMoneyBase);
		TextManager.SetString("QuestTitle", quest.GetQuestTitle());
		string rewardFormat = GameStrings.GetString("ClearRewardFormat");
		string clearReward = string.Format(rewardFormat, quest.GetPrizeMoneyMax());
		
		
		// Stamina cost comes from the current day's difficulty, the same value the Start button
		// charges.
		int cost	 			= DayDifficultyTable.GetCurrentDayDifficulty().Cost;					// 体力消費量
		string costText = GameStrings.GetString("CostStaminaText");
		string costStamina 		= string.Format(costText, cost);
		TextManager.SetString("ClearReward", clearReward + "\n" +costStamina);

		// =============
		// 画像の動的取得
		// =============
		string resourceQuestImage	 	= string.Format(ENEMY_IMAGE_RESOURCE, quest.GetQuestID());
		Transform questImage = (Transform)Resources.Load(resourceQuestImage, typeof(Transform));
		Transform questObj = (Transform)Instantiate(questImage);

		// 前の敵画像を消す
		if (EnemyImageLocator.GetChildCount() != 0)
		{	// ロケータ以外を削除
			// GetComponentsInChildren also returns the locator itself, so entries are compared by
			// name and everything but the locator is destroyed.
			Transform[] targetLocator = EnemyImageLocator.gameObject.GetComponentsInChildren<Transform>(true);

			for (int i=0;i<targetLocator.Length;i++)
			{
				if (EnemyImageLocator.name != targetLocator[i].name )
				{	
					Destroy(targetLocator[i].gameObject);
				}
			}			
		}

		questObj.name = ENEMY_IMAGE_NAME;
		
		questObj.parent 		= EnemyImageLocator;
		questObj.localScale		= Vector3.one;
		// The preview offset is taken from EnemyPositions by quest id; the array has entries for
		// ids 0 to 9.
		questObj.localPosition	= EnemyPositions[iQuestID];
		questObj.localRotation	= Quaternion.identity;


		// Each Setup starts with no item chosen and no question pending.
		SetUseItem(ITEM_NO_USE);
		mDialogState = DIALOG_NONE;
	}
	
	// 使用アイテムをセットする
	public void SetUseItem(int iItemID)
	{
		mUseItem = iItemID;
		// The boost button is greyed out while no item is set.
		BonusBoost.SetColor(iItemID == ITEM_NO_USE ? Color.gray : Color.white);
	}
	
	// ボタン押下時のイベント
	public override void OnButtonPressed(GARRILIX_ButtonAction iButton)
	{
		// Strip the Button_ prefix, so Button_Start matches "Start".
		string name = iButton.name.Replace("Button_", string.Empty);

		if (TutorialManager.IsTutorial())
		{
			name = TutorialManager.FilteringButtonName(name);
		}
		switch (name)
		{
		// アイテムを使うか聞く
		case "ItemBG":
			// A first press asks to use the bonus boost if one is owned, otherwise offers the
			// shop; a press while an item is chosen clears it.
			if (mUseItem == ITEM_NO_USE)
			{
				Item item = Items.GetItem(Items.ITEM_BONUS_BOOST);
				if (item.IsHas())
				{
					GUIManager.BootCommonDialog(this.gameObject, string.Format(GameStrings.GetString("Message_UseItemQuestion"), item.Name, item.Description), new int[]{GUIManager.DIALOG_BUTTON_YES, GUIManager.DIALOG_BUTTON_NO});
					mDialogState = DIALOG_USE_ITEM;
				}
				else
				{
					GUIManager.BootCommonDialog(this.gameObject,  GameStrings.GetString("Message_NotHaveItem"), new int[]{GUIManager.DIALOG_BUTTON_YES, GUIManager.DIALOG_BUTTON_NO});
					mDialogState = DIALOG_OPEN_SHOP;
				}
			}
			else
			{
				SetUseItem(ITEM_NO_USE);
			}
			break;
			
		// クエスト開始
		case "Start":
			// クエスト開始
			int cost = DayDifficultyTable.GetCurrentDayDifficulty().Cost;					// 体力消費量
			// With too little stamina, the map's handler takes over and its returned value becomes
			// the dialog state; nothing is charged.
			if (Stamina.Get() < cost)
			{
				// 体力が足りない
				mDialogState = Menu_2DMapMain.NotEnoughGutsScreenTransition(this.gameObject);
				return;
			}
			
			// Stamina is paid and the item id is handed to PuzzleSystem before the scene loads,
			// then this dialog closes.
			Stamina.Add(-cost);
			if (mUseItem != ITEM_NO_USE)
			{
				PuzzleSystem.SetUseItemID(mUseItem);
			}
			SceneManager.LoadScene("Puzzle");
			
			Terminate();
			break;
			
		// クエスト画面にもどる
		case "Cancel":
			// マップのスクロールを有効に戻す
			Menu_2DMapMain mainScreen = GUIManager.GetMenu<Menu_2DMapMain>("Menu_2DMapMain");
			if (mainScreen != null)
			{
				mainScreen.SetScrollEnable(true);
			}

			Terminate();
			break;
		}
	}
		
	void OnDialogFinish(GARRILIX_Dialog iDialog)
	{
		// はいを押した時
		if (iDialog.GetResult() == GUIManager.DIALOG_BUTTON_YES)	
		{
			// GUTSITEM_USE refills stamina and consumes one guts drink. GUTSITEM_BUY opens the
			// shop's item tab as a top menu, while OPEN_SHOP opens it as a child of this dialog.
			if (mDialogState == DIALOG_GUTSITEM_USE)
			{
				// 体力を全回復
				Stamina.FullHeal();
				// ガッツドリンクの個数を減らす
				Items.GetItem(Items.ITEM_GUTS_HEAL).AddCount(-1);
				
				GUIManager.BootCommonDialog(this.gameObject, GameStrings.GetString("Message_StaminaFullHealed"), new int[]{GUIManager.DIALOG_BUTTON_OK});
			}
			else if (mDialogState == DIALOG_GUTSITEM_BUY)
			{
				Menu_Shop _screen = GUIManager.PreLoadMenu<Menu_Shop>("Menu_Shop");
				_screen.SetupTab(Menu_Shop.LAYOUT_ITEMS);
				GUIManager.BootMenu(null, "Menu_Shop");
			}
			else if (mDialogState == DIALOG_USE_ITEM)
			{
				SetUseItem(Items.ITEM_BONUS_BOOST);
			}
			else if (mDialogState == DIALOG_OPEN_SHOP)
			{
				GUIManager.PreLoadMenu<Menu_Shop>("Menu_Shop");
				Menu_Shop _screen = GUIManager.GetMenu<Menu_Shop>("Menu_Shop");
				_screen.SetBootTab(Menu_Shop.LAYOUT_ITEMS);
				GUIManager.BootChildMenu(this, "Menu_Shop");
			}		
		}
		// Reset after any answer, so a later dialog cannot reuse a stale state.
		mDialogState = DIALOG_NONE;
	}
}
