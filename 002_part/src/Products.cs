/*
 * Holds the imported product catalog and turns purchase outcomes from EL_PurchaseManager into
 * in-game rewards and dialogs. Each success, cancel, refund or failure event is queued as a
 * Purchase and written to PlayerPrefs before anything else happens. OpenPurchaseDialog then takes
 * one entry at a time. It applies or reverses the reward, saves, and shows a dialog. Update keeps
 * calling it while the queue is not empty. Initialize must run before Start, because Start
 * registers the products that Initialize stored.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

[Serializable]
public class Product : EL_IDMapValue<string>
{
	public string		ID;
	public string		Name;
	public string		SingleName;
	public ProductType	Type;
	public int			Count;
	public string		Description;
	public bool			IsConsumable;

	public string
	GetID()
	{
		return ID;
	}
}

public class Products : EL_XMLImportSingleton<Products>
{
	private class Purchase
	{
		public string	ProductID;
		public string	State;
	}

	/// <summary>
	/// The index is padded to three digits, so index 7 plus KEY_PRODUCT_ID gives
	/// "Products_Purchase_007_ID".
	/// </summary>
	private const string FORMAT_PURCHASE_PREFIX = "Products_Purchase_{0:000}_";
	private const string KEY_PURCHASE_COUNT = "Products_PurchaseCount";
	private const string KEY_PRODUCT_ID = "ID";
	private const string KEY_STATE = "State";

	private const string PURCHASE_STATE_SUCCEEDED = "Succeeded";
	private const string PURCHASE_STATE_CANCELLED = "Cancelled";
	private const string PURCHASE_STATE_REFUNDED = "Refunded";
	private const string PURCHASE_STATE_FAILED = "Failed";

	public Product[]	ProductList;

	private static Product[]	sProducts = null;
	private static EL_IDMap<string, Product>	sProductMap;
	private static Queue<Purchase>					sPurchases;
	/// <summary>
	/// Set to true in Initialize and checked by OpenPurchaseDialog; nothing shown here sets it to
	/// false.
	/// </summary>
	private static bool								sIsOpenDialog;


	public static Product[]
	GetProducts()
	{
		return sProducts;
	}
	
	public static Product
	GetProduct(string iID)
	{
		if (sProductMap.ContainsKey(iID)) {
			return sProductMap[iID];
		}
		return null;
	}

	public static bool
	IsPurchase()
	{
		return EL_Singleton<EL_PurchaseManager>.GetInstance().IsPurchase();
	}

	public static bool
	IsPurchaseProcess()
	{
		return EL_Singleton<EL_PurchaseManager>.GetInstance().IsPurchasingProcess();
	}

	public static bool
	RequestPurchase(string iProductID)
	{
		return EL_Singleton<EL_PurchaseManager>.GetInstance().RequestPurchase(iProductID);
	}

	//EL_XMLImportSingleton
	protected override void Initialize()
	{
		sProducts = ProductList;
		sProductMap = new EL_IDMap<string, Product>(sProducts, string.Empty);
		sPurchases = new Queue<Purchase>();
		sIsOpenDialog = true;

		// Loading comes before subscribing, so stored outcomes are queued ahead of any new event.
		Load();

		EL_PurchaseManager.PurchaseSucceededEvent += OnPurchaseSucceeded;
		EL_PurchaseManager.PurchaseCancelledEvent += OnPurchaseCancelled;
		EL_PurchaseManager.PurchaseRefundedEvent += OnPurchaseRefunded;
		EL_PurchaseManager.PurchaseFailedEvent += OnPurchaseFailed;
		EL_PurchaseManager.RestoreTransactionSucceededEvent += OnRestoreTransactionSucceeded;
		EL_PurchaseManager.RestoreTransactionFailedEvent += OnRestoreTransactionFailed;
		EL_Singleton<EL_PurchaseManager>.GetInstance().SetEnable(true);
	}
	
	//MonoBehaviour
	private void
	Start()
	{
		EL_PurchaseManager	purchaseManager = EL_Singleton<EL_PurchaseManager>.GetInstance();
		
		// Every product is registered as consumable whatever its IsConsumable value.
		// RegisterProductEnd runs only when RegisterProductBegin returned true.
		if (purchaseManager.RegisterProductBegin()) {
			foreach (Product product in GetProducts()) {
				purchaseManager.RegisterProduct_Consumable(product.ID);
			}
			
			purchaseManager.RegisterProductEnd();
		}
	}

	private void
	OnDestroy()
	{
		// Only the live singleton disables the manager and detaches the handlers, so destroying a
		// second instance leaves the subscriptions in place.
		if (EL_Singleton<Products>.GetInstance() != this) {
			return;
		}

		if (EL_Singleton<EL_PurchaseManager>.GetInstance() != null) {
			EL_Singleton<EL_PurchaseManager>.GetInstance().SetEnable(false);
		}
		
		EL_PurchaseManager.PurchaseSucceededEvent -= OnPurchaseSucceeded;
		EL_PurchaseManager.PurchaseCancelledEvent -= OnPurchaseCancelled;
		EL_PurchaseManager.PurchaseRefundedEvent -= OnPurchaseRefunded;
		EL_PurchaseManager.PurchaseFailedEvent -= OnPurchaseFailed;
		EL_PurchaseManager.RestoreTransactionSucceededEvent -= OnRestoreTransactionSucceeded;
		EL_PurchaseManager.RestoreTransactionFailedEvent -= OnRestoreTransactionFailed;
	}

	private void
	OnPurchaseSucceeded(string iProductID)
	{
		// Saving before showing the dialog keeps the outcome stored if the app ends first. The
		// other three outcome handlers follow the same order.
		EnqueuePurchase(iProductID, PURCHASE_STATE_SUCCEEDED);
		
		Save();
		
		OpenPurchaseDialog();
	}

	private void
	OnPurchaseCancelled(string iProductID)
	{
		EnqueuePurchase(iProductID, PURCHASE_STATE_CANCELLED);
		
		Save();
		
		OpenPurchaseDialog();
	}

	private void
	OnPurchaseRefunded(string iProductID)
	{
		EnqueuePurchase(iProductID, PURCHASE_STATE_REFUNDED);
		
		Save();
		
		OpenPurchaseDialog();
	}
	
	private void
	OnPurchaseFailed(string iProductID)
	{
		EnqueuePurchase(iProductID, PURCHASE_STATE_FAILED);
		
		Save();
		
		OpenPurchaseDialog();
	}

	private void
	OnPurchaseRestored(string iProductID)
	{
	}

	private void
	OnRestoreTransactionSucceeded()
	{
	}
	
	private void
	OnRestoreTransactionFailed()
	{
	}

	private void
	EnqueuePurchase(string iProductID, string iState)
	{
		// Load passes null when a stored key is missing, and such entries are skipped here.
		if (iProductID == null || iState == null) {
			return;
		}

		Purchase	purchase = new Purchase();
		
		purchase.ProductID = iProductID;
		purchase.State = iState;
		
		sPurchases.Enqueue(purchase);
	}

	private void
	OpenPurchaseDialog()
	{
		if (sIsOpenDialog == false) {
			return;
		}
		
		if (sPurchases.Count == 0) {
			return;
		}
		
		// Only one dialog is shown at a time. The entry stays queued, and Update retries it every
		// frame.
		if (GUIManager.IsBootPurchaseDialog()) {
			return;
		}
		
		Purchase	purchase = sPurchases.Dequeue();
		
		Product	product = GetProduct(purchase.ProductID);
		
		// The entry is already dequeued, so an unknown product ID is dropped. Returning here skips
		// Save, so its stored copy remains until the next Save.
		if (product == null) {
			return;
		}
		
		string analytics_label = null;
		
		if (purchase.State == PURCHASE_STATE_SUCCEEDED) {
			// The analytics label strips underscores; for example, "gold_100" becomes "gold100".
			// Only successes send analytics.
			analytics_label = purchase.ProductID.Replace("_", string.Empty);
			
			if (product.Type == ProductType.GOLD) {
				EL_Singleton<Player>.GetInstance().AddMoney(product.Count);
			}
			else if (product.Type == ProductType.ITEM_GUTS) {
				Items.GetItem((int)(Items.ITEM_GUTS_HEAL)).AddCount(product.Count);
			}
			else if (product.Type == ProductType.ITEM_REVENGE) {
				Items.GetItem((int)(Items.ITEM_REVENGE)).AddCount(product.Count);
			}
			else if (product.Type == ProductType.ITEM_BONUS) {
				Items.GetItem((int)(Items.ITEM_BONUS_BOOST)).AddCount(product.Count);
			}

			var		menu_shop = GUIManager.GetMenu<Menu_Shop>("Menu_Shop");
			if (menu_shop != null) {
				menu_shop.UpdateItemCount();
			}
		}
		else if (purchase.State == PURCHASE_STATE_REFUNDED) {
			// A refund reverses a grant by the same Count, using SubMoney for gold and a negative
			// AddCount for items.
			if (product.Type == ProductType.GOLD) {
				EL_Singleton<Player>.GetInstance().SubMoney(product.Count);
			}
			else if (product.Type == ProductType.ITEM_GUTS) {
				Items.GetItem((int)(Items.ITEM_GUTS_HEAL)).AddCount(-product.Count);
			}
			else if (product.Type == ProductType.ITEM_REVENGE) {
				Items.GetItem((int)(Items.ITEM_REVENGE)).AddCount(-product.Count);
			}
			else if (product.Type == ProductType.ITEM_BONUS) {
				Items.GetItem((int)(Items.ITEM_BONUS_BOOST)).AddCount(-product.Count);
			}

			var		menu_shop = GUIManager.GetMenu<Menu_Shop>("Menu_Shop");
			if (menu_shop != null) {
				menu_shop.UpdateItemCount();
			}
		}
		
		// This stores the shortened queue and the changed money or item counts. Cancelled and
		// Failed entries reach here with no reward change.
		Save();
		SaveLoadManager.Save();
		
		if (analytics_label != null) {
			Native.GoogleAnalyticsEvent("In-App Billing", "Purchased", analytics_label, 1);
		}
		
		// The key comes from the state, for example "Products_PurchaseMessage_Refunded", and the
		// product name fills the message's first placeholder.
		string	message = GameStrings.GetString("Products_PurchaseMessage_" + purchase.State);
		string	message_format = string.Format(message, product.Name);
		
		GUIManager.BootPurchaseDialog(gameObject, message_format);
	}

	private void
	Load()
	{
		// The stored count bounds how many indexed entries are read, starting at 0.
		int	count = PlayerPrefs.GetInt(KEY_PURCHASE_COUNT, 0);
		
		for (int i = 0; i < count; i++) {
			string	what = string.Format(FORMAT_PURCHASE_PREFIX, i);
			string	key_product_id = what + KEY_PRODUCT_ID;
			string	key_state = what + KEY_STATE;
			
			EnqueuePurchase(PlayerPrefs.GetString(key_product_id, null), PlayerPrefs.GetString(key_state, null));
		}
	}

	private void
	Save()
	{
		// Entries are rewritten from index 0 in queue order. Keys above the new count are left in
		// place, but Load never reads past KEY_PURCHASE_COUNT.
		PlayerPrefs.SetInt(KEY_PURCHASE_COUNT, sPurchases.Count);
		
		int	v = 0;
		
		foreach (Purchase i in sPurchases) {
			string	what = string.Format(FORMAT_PURCHASE_PREFIX, v);
			string	key_product_id = what + KEY_PRODUCT_ID;
			string	key_state = what + KEY_STATE;
			
			PlayerPrefs.SetString(key_product_id, i.ProductID);
			PlayerPrefs.SetString(key_state, i.State);
			
			v++;
		}
		
		PlayerPrefs.Save();
	}

	private void
	Update()
	{
		// This polls each frame, so queued entries are shown once the current dialog has closed.
		if (sPurchases.Count > 0) {
			OpenPurchaseDialog();
		}
	}
}
