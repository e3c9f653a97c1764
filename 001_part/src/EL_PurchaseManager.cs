/*
 * Singleton front end for a purchase backend; Initialize always attaches the Android
 * implementation to the same GameObject. Registration calls pass through whenever a backend
 * exists, while purchase, query and restore calls also need SetEnable(true). The backend reports
 * results through the static events, whose default handlers do nothing.
 */
using UnityEngine;

public class EL_PurchaseManager : EL_Singleton<EL_PurchaseManager>
{
	public static EL_Event<string> PurchaseSucceededEvent = new EL_Event<string>((iProductID) =>
	{
	});
	
	public static EL_Event<string> PurchaseCancelledEvent = new EL_Event<string>((iProductID) =>
	{
	});
	
	public static EL_Event<string> PurchaseRefundedEvent = new EL_Event<string>((iProductID) =>
	{
	});
	
	public static EL_Event<string> PurchaseFailedEvent = new EL_Event<string>((iProductID) =>
	{
	});
	
	public static EL_Event<string> PurchaseRestoredEvent = new EL_Event<string>((iProductID) =>
	{
	});
	
	public static EL_Event RestoreTransactionSucceededEvent = new EL_Event (()=>
	{
	});
	
	public static EL_Event RestoreTransactionFailedEvent = new EL_Event (()=>
	{
	});
	
	
	/// <summary>
	/// Enable flag set by SetEnable; it starts false, so purchase requests are refused until it is
	/// enabled.
	/// </summary>
	private bool mIs;
	private EL_IPurchase mPurchase;
	
	
	public void SetEnable(bool iEnable)
	{
		mIs = iEnable;
	}
	
	/// <summary>
	/// True only when enabled and a backend exists; the Android backend also checks this before
	/// recording purchase state changes.
	/// </summary>
	public bool Is()
	{
		return mIs && (mPurchase != null);
	}
	
	
	/// <summary>
	/// Registration is bracketed: Begin clears the backend's product list, the Register calls add
	/// products, and End starts an inventory query in the Android backend.
	/// </summary>
	public bool RegisterProductBegin()
	{
		return (mPurchase != null) && mPurchase.RegisterProductBegin ();
	}
	
	public bool RegisterProductEnd()
	{
		return (mPurchase != null) && mPurchase.RegisterProductEnd ();
	}
	
	public bool RegisterProduct_Consumable(string iProductID)
	{
		return (mPurchase != null) && mPurchase.RegisterProduct_Consumable (iProductID);
	}
	
	public bool RegisterProduct_NonConsumable(string iProductID)
	{
		return (mPurchase != null) && mPurchase.RegisterProduct_NonConsumable (iProductID);
	}
	
	public bool RegisterProduct_Subscription(string iProductID)
	{
		return (mPurchase != null) && mPurchase.RegisterProduct_Subscription (iProductID);
	}
	
	public bool IsPurchase()
	{
		return Is () && mPurchase.IsPurchase ();
	}
	
	public bool IsPurchasingProcess()
	{
		return Is () && mPurchase.IsPurchasingProcess ();
	}
	
	public bool RequestPurchase(string iProductID)
	{
		return Is () && mPurchase.RequestPurchase (iProductID);
	}
	
	public bool RestoreTransactions()
	{
		return Is () && mPurchase.RestoreTransactions ();
	}
	
	
	protected override void Initialize()
	{
		mPurchase = gameObject.AddComponent<EL_Purchase_Android>();
	}
}
