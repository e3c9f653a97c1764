/*
 * A platform's in-app billing, as EL_PurchaseManager drives it.
 */
public interface EL_IPurchase
{
	bool RegisterProductBegin();
	bool RegisterProductEnd();
	/// <summary>
	/// The three RegisterProduct_ methods share one signature, taking a product ID string and
	/// returning a bool; only their names tell the kinds apart.
	/// </summary>
	bool RegisterProduct_Consumable(string iProductID);
	bool RegisterProduct_NonConsumable(string iProductID);
	bool RegisterProduct_Subscription(string iProductID);
	bool IsPurchase();
	bool IsPurchasingProcess();
	bool RequestPurchase(string iProductID);
	bool RestoreTransactions();
}
