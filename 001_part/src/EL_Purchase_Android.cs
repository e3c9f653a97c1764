/*
 * Drives in-app billing on a Java activity through JNI. Initialize finds the activity's static
 * sInstance, keeps a global reference and the method IDs, then asks whether billing is supported.
 * The private On handlers take JSON result strings, clear the busy flag and raise
 * EL_PurchaseManager events. Only one purchase or inventory query runs at a time, and Update
 * starts a query after 60 idle seconds. Purchase records sit in a 64-slot ring buffer keyed by
 * developer payload and saved in PlayerPrefs, so a state that was already seen is not reported
 * twice.
 */
using System;
using UnityEngine;

public class EL_Purchase_Android : MonoBehaviour, EL_IPurchase
{
	private const string ACTIVITY_PACKAGE = "com/summer/time/studio/EL/Unity";
	private const string ACTIVITY_CLASS_NAME = "UnityPurchaseActivity";
	
	/// <summary>
	/// Capacity of the purchase record ring buffer; once it is full, the oldest slot is
	/// overwritten.
	/// </summary>
	private const int INFORMATION_MAX = 64;
	
	private const string KEY_PAYLOAD = "ELPA_Payload";
	private const string KEY_INFORMATION_COUNT = "ELPA_InformationCount";
	private const string KEY_INFORMATION_INDEX = "ELPA_InformationIndex";
	/// <summary>
	/// Per-record PlayerPrefs key prefix with a three-digit index, followed by a field name.
	/// Example: the product ID of record 5 uses "ELPA_Information_005_ProductID".
	/// </summary>
	private const string KEY_INFORMATION_FORMAT = "ELPA_Information_{0:000}_";
	private const string KEY_DEVELOPER_PAYLOAD = "OrderID";
	private const string KEY_PRODUCT_ID = "ProductID";
	private const string KEY_PURCHASE_STATE = "PurchaseState";
	
	private const string PURCHASE_STATE_PURCHASED = "PURCHASED";
	private const string PURCHASE_STATE_CANCELED = "CANCELED";
	private const string PURCHASE_STATE_REFUNDED = "REFUNDED";
	
	/// <summary>
	/// Idle seconds between automatic inventory queries started from Update.
	/// </summary>
	private const float QUERY_INVENTORY_SECONDS = 60.0f;
	
	private bool mIsInitialize;
	/// <summary>
	/// Global JNI reference to the activity, so it stays valid across later JNI calls.
	/// </summary>
	private IntPtr mReference_Activity;
	
	private IntPtr mFunction_ClearProducts;
	private IntPtr mFunction_RegisterProduct_InApp;
	private IntPtr mFunction_CheckBillingSupported_InApp;
	private IntPtr mFunction_RequestPurchase_InApp;
	private IntPtr mFunction_QueryInventory;
	
	/// <summary>
	/// One parser reused by every handler; it is null after Terminate.
	/// </summary>
	private EL_JSONParameters mJSONParameters;
	
	/// <summary>
	/// Billing support as last reported to OnBillingSupported; it gates purchases, queries and the
	/// Update timer.
	/// </summary>
	private bool mIsPurchase;
	/// <summary>
	/// Busy flag, set when a purchase or query call is accepted and cleared by the response
	/// handlers. While it is set, new requests and the Update timer are blocked.
	/// </summary>
	private bool mIsPurchasingProcess;
	
	/// <summary>
	/// Counter used as the developer payload. It is incremented and saved after each accepted
	/// request, so requests get distinct payloads across runs.
	/// </summary>
	private int mPayload;
	/// <summary>
	/// Number of valid records, capped at INFORMATION_MAX; mInformationIndex is the next slot to
	/// write.
	/// </summary>
	private int mInformationCount;
	private int mInformationIndex;
	
	private PurchaseInformation[] mInformations;
	
	private float mQueryInventorySeconds;


	public bool IsInitialize()
	{
		return mIsInitialize;
	}
	
	public bool RegisterProductBegin()
	{		
		if (!IsInitialize ()) {
			return false;
		}
		
		// Reports success no matter what the Java method returns.
		AndroidJNI.CallBooleanMethod (mReference_Activity, mFunction_ClearProducts, EL_JNIUtility.NO_PARAMS);	
		return true;
	}
	
	public bool RegisterProductEnd()
	{			
		// Ending registration is an inventory query, so it fails while billing is unsupported or a
		// request is running.
		return QueryInventory ();
	}
	
	public bool RegisterProduct_Consumable(string iProductID)
	{	
		if (!IsInitialize ()) {
			return false;
		}
		
		// The same Java method registers both kinds; true marks consumable, false non-consumable.
		AndroidJNI.CallBooleanMethod (mReference_Activity, mFunction_RegisterProduct_InApp, EL_JNIUtility.MakeParams (iProductID, true));
		return true;
	}
	
	public bool RegisterProduct_NonConsumable(string iProductID)
	{			
		if (!IsInitialize ()) {
			return false;
		}
		
		AndroidJNI.CallBooleanMethod (mReference_Activity, mFunction_RegisterProduct_InApp, EL_JNIUtility.MakeParams (iProductID, false));
		return true;
	}
	
	public bool RegisterProduct_Subscription(string iProductID)
	{
		return false;
	}
	
	public bool IsPurchase()
	{		
		if (!IsInitialize ()) {
			return false;	
		}
		
		return mIsPurchase;
	}
	
	public bool IsPurchasingProcess()
	{			
		if (!IsInitialize ()) {
			return false;	
		}
		
		return mIsPurchasingProcess;
	}
	
	public bool RequestPurchase(string iProductID)
	{
		if (!IsInitialize ()) {
			return false;
		}
		
		if (!IsPurchase ()) {
			return false;
		}
		
		if (IsPurchasingProcess ()) {
			return false;
		}
		
		// The current counter becomes this request's payload, which later identifies the purchase
		// in OnPurchaseStateChange.
		string developerPayload = mPayload.ToString ();
		
		mIsPurchasingProcess = AndroidJNI.CallBooleanMethod (mReference_Activity, mFunction_RequestPurchase_InApp, EL_JNIUtility.MakeParams (iProductID, developerPayload));
		
		// The payload advances only when the Java call accepts the request, so a rejected
		// request's value is reused.
		if (mIsPurchasingProcess) {
			++mPayload;
			SaveInformations ();
		}
		
		return mIsPurchasingProcess;
	}
	
	public bool RestoreTransactions()
	{		
		if (!IsInitialize ()) {
			return false;
		}
		
		return false;
	}
	
	
	public bool QueryInventory()
	{			
		if (!IsInitialize ()) {
			return false;
		}
		
		if (!IsPurchase ()) {
			return false;
		}
		
		if (IsPurchasingProcess ()) {
			return false;
		}
		
		mIsPurchasingProcess = AndroidJNI.CallBooleanMethod (mReference_Activity, mFunction_QueryInventory, EL_JNIUtility.NO_PARAMS);
		
		return mIsPurchasingProcess;
	}
	
	
	private void OnBillingSupported(string iJSONParameters)
	{
		mJSONParameters.SetParameters (iJSONParameters);
		mIsPurchase = mJSONParameters.GetBool ("Supported");
	}
	
	private void OnPurchaseStateChange(string iJSONParameters)
	{
		// While the manager is disabled, state changes are neither reported nor recorded.
		if (!EL_PurchaseManager.GetInstance().Is()) {
			return;
		}
		
		mJSONParameters.SetParameters (iJSONParameters);
		
		string purchaseState = mJSONParameters.GetString (KEY_PURCHASE_STATE);
		string productID = mJSONParameters.GetString (KEY_PRODUCT_ID);
		string developerPayload = mJSONParameters.GetString ("DeveloperPayload");
		
		PurchaseInformation information;
		
		// A known payload with the same product raises an event only when it leaves the purchased
		// state, and both canceled and refunded raise PurchaseRefundedEvent. An unknown payload
		// raises PurchaseSucceededEvent only when it arrives as purchased. Example: payload "3"
		// first seen as PURCHASED fires success; a later CANCELED for "3" fires a refund; a
		// repeated CANCELED returns early.
		if (GetInformation (out information, developerPayload)) {
			if (information.ProductID == productID) {
				if (information.PurchaseState == purchaseState) {
					return;
				}
				
				if (information.PurchaseState == PURCHASE_STATE_PURCHASED) {
					if (purchaseState == PURCHASE_STATE_CANCELED) {
						EL_PurchaseManager.PurchaseRefundedEvent.Invoke (productID);
					} else if (purchaseState == PURCHASE_STATE_REFUNDED) {
						EL_PurchaseManager.PurchaseRefundedEvent.Invoke (productID);
					}
				}
			}
		} else if (purchaseState == PURCHASE_STATE_PURCHASED) {
			EL_PurchaseManager.PurchaseSucceededEvent.Invoke (productID);
		}
		
		// GetInformation returns an empty struct on a miss, so these assignments build a new
		// record; a known payload with a different product is overwritten without an event.
		information.DeveloperPayload = developerPayload;
		information.ProductID = productID;
		information.PurchaseState = purchaseState;
		
		AddInformation (information);
		SaveInformations ();
	}
	
	private void OnRequestPurchaseResponse(string iJSONParameters)
	{
		mJSONParameters.SetParameters (iJSONParameters);
		
		string productID = mJSONParameters.GetString (KEY_PRODUCT_ID);
		string responseCode = mJSONParameters.GetString ("ResponseCode");
		
		// RESULT_OK raises nothing here; success is reported when the purchase state change
		// arrives.
		if (responseCode == "RESULT_OK") {
		} else if (responseCode == "RESULT_USER_CANCELED") {
			EL_PurchaseManager.PurchaseCancelledEvent.Invoke (productID);
		} else {
			EL_PurchaseManager.PurchaseFailedEvent.Invoke (productID);
		}
		
		// Any response ends the purchase request so that a new one can start.
		mIsPurchasingProcess = false;
	}
	
	private void OnQueryInventoryFinished(string iParameter)
	{
		mIsPurchasingProcess = false;
	}
	
	
	private void Initialize()
	{
		// Clears earlier state so that a repeated Initialize from OnSetupActivity starts fresh.
		Terminate ();
		
		string activityClassName = EL_JNIUtility.CombinePackage (ACTIVITY_PACKAGE, ACTIVITY_CLASS_NAME);
		IntPtr activityClass = EL_JNIUtility.GetClass (activityClassName);
		
		// If the Java class is not found, the component stays uninitialized and every public call
		// returns false.
		if (IntPtr.Zero.Equals (activityClass)) {
			return;
		}
		
		IntPtr fieldID = AndroidJNI.GetStaticFieldID (activityClass, "sInstance", EL_JNISignature.Class (activityClassName));
		IntPtr reference = AndroidJNI.GetStaticObjectField (activityClass, fieldID);
		
		mReference_Activity = AndroidJNI.NewGlobalRef (reference);
		
		mFunction_ClearProducts = AndroidJNI.GetMethodID (activityClass, "ClearProducts", EL_JNISignature.Function ("Z"));
		mFunction_RegisterProduct_InApp = AndroidJNI.GetMethodID (activityClass, "RegisterProduct_InApp", EL_JNISignature.Function ("Z", "Ljava/lang/String;", "Z"));
		mFunction_CheckBillingSupported_InApp = AndroidJNI.GetMethodID (activityClass, "CheckBillingSupported_InApp", EL_JNISignature.Function("Z"));		
		mFunction_RequestPurchase_InApp = AndroidJNI.GetMethodID (activityClass, "RequestPurchase_InApp", EL_JNISignature.Function ("Z", "Ljava/lang/String;", "Ljava/lang/String;"));
		mFunction_QueryInventory = AndroidJNI.GetMethodID (activityClass, "QueryInventory", EL_JNISignature.Function ("Z"));
				
		mJSONParameters = new EL_JSONParameters ();
		
		mQueryInventorySeconds = 0.0f;
		
		
		// Set before the billing check; mIsPurchase stays false until OnBillingSupported reports
		// support.
		mIsInitialize = true;
		
		AndroidJNI.CallBooleanMethod (mReference_Activity, mFunction_CheckBillingSupported_InApp, EL_JNIUtility.NO_PARAMS);
	}
	
	/// <summary>
	/// Resets everything Initialize sets up, but leaves the stored purchase records and payload
	/// counter alone.
	/// </summary>
	private void Terminate()
	{
		mIsInitialize = false;
		mReference_Activity = IntPtr.Zero;
		
		mFunction_ClearProducts = IntPtr.Zero;
		mFunction_RegisterProduct_InApp = IntPtr.Zero;
		mFunction_CheckBillingSupported_InApp = IntPtr.Zero;
		mFunction_RequestPurchase_InApp = IntPtr.Zero;
		mFunction_QueryInventory = IntPtr.Zero;
		
		mJSONParameters = null;
		
		mIsPurchase = false;
		mIsPurchasingProcess = false;
		
		mQueryInventorySeconds = 0.0f;
	}
	
	
	private void Awake()
	{
		Initialize ();
		// Records are loaded separately because Initialize, which also runs on activity setup,
		// does not touch them.
		LoadInformations ();
	}
	
	private void Update()
	{
		if (!IsInitialize ()) {
			return;
		}
		
		if (!IsPurchase ()) {
			return;
		}
	
		if (IsPurchasingProcess ()) {
			return;
		}
		
		// The timer is capped at 60 seconds, so if the query call is refused, it is tried again on
		// the next idle frame; once accepted, the timer restarts from zero.
		mQueryInventorySeconds = Mathf.Min(mQueryInventorySeconds+Time.deltaTime, QUERY_INVENTORY_SECONDS);
		
		if (mQueryInventorySeconds >= QUERY_INVENTORY_SECONDS) {
			if (QueryInventory ()) {
				mQueryInventorySeconds = 0.0f;
			}
		}
	}
	
	private void OnDestroy()
	{
		Terminate ();
	}
	
	private void OnSetupActivity()
	{
		Initialize ();
	}	
	
	private void OnDestroyActivity()
	{
		Terminate ();
	}
	
	
	private void LoadInformations()
	{		
		// The PlayerPrefs defaults give payload 0 and an empty buffer on first run.
		mPayload = PlayerPrefs.GetInt (KEY_PAYLOAD, 0);
			
		mInformationCount = PlayerPrefs.GetInt (KEY_INFORMATION_COUNT, 0);
		mInformationIndex = PlayerPrefs.GetInt (KEY_INFORMATION_INDEX, 0);
		
		// The array always has full capacity; slots past the count keep null fields.
		mInformations = new PurchaseInformation[INFORMATION_MAX];

		for (int i = 0; i < mInformationCount; ++i) {
			string key = string.Format (KEY_INFORMATION_FORMAT, i);			
			mInformations [i].DeveloperPayload = PlayerPrefs.GetString (key + KEY_DEVELOPER_PAYLOAD, null);
			mInformations [i].ProductID = PlayerPrefs.GetString (key + KEY_PRODUCT_ID, null);
			mInformations [i].PurchaseState = PlayerPrefs.GetString (key + KEY_PURCHASE_STATE, null);
		}
	}
	
	private void SaveInformations()
	{			
		PlayerPrefs.SetInt (KEY_PAYLOAD, mPayload);
		
		PlayerPrefs.SetInt (KEY_INFORMATION_COUNT, mInformationCount);
		PlayerPrefs.SetInt (KEY_INFORMATION_INDEX, mInformationIndex);
		
		// Only the valid slots are written, and the count and index are saved too, so the ring
		// position carries over to the next run.
		for (int i = 0; i < mInformationCount; ++i) {
			string key = string.Format (KEY_INFORMATION_FORMAT, i);
			PlayerPrefs.SetString (key + KEY_DEVELOPER_PAYLOAD, mInformations [i].DeveloperPayload);
			PlayerPrefs.SetString (key + KEY_PRODUCT_ID, mInformations [i].ProductID);
			PlayerPrefs.SetString (key + KEY_PURCHASE_STATE, mInformations [i].PurchaseState);
		}
		
		PlayerPrefs.Save ();
	}
	
	/// <summary>
	/// Linear search by payload over the valid records; on a miss it returns false and an empty
	/// struct.
	/// </summary>
	private bool GetInformation(out PurchaseInformation oInfo, string iDeveloperPayload)
	{
		for (int i = 0; i < mInformationCount; ++i) {
			if (mInformations [i].DeveloperPayload == iDeveloperPayload) {
				oInfo = mInformations [i];
				return true;
			}
		}
		
		oInfo = new PurchaseInformation ();
		
		return false;
	}
	
	private bool UpdateInformation(PurchaseInformation iInfo)
	{
		for (int i = 0; i < mInformationCount; ++i) {
			if (mInformations [i].DeveloperPayload == iInfo.DeveloperPayload) {
				// PurchaseInformation is a struct, so changes only take effect when the copy is
				// written back into the array.
				mInformations [i] = iInfo;				
				return true;
			}
		}
		
		return false;
	}
	
	private void AddInformation(PurchaseInformation iInfo)
	{
		if (UpdateInformation (iInfo)) {
			return;
		}
		
		// Example: with 64 records and index 5, slot 5 (the oldest) is overwritten, the count
		// stays 64 and the index becomes 6; after slot 63 it wraps to 0.
		mInformations [mInformationIndex] = iInfo;
		mInformationCount = Mathf.Min (++mInformationCount, INFORMATION_MAX);
		mInformationIndex = ++mInformationIndex % INFORMATION_MAX;
	}
	
	
	private struct PurchaseInformation
	{
		public string DeveloperPayload;
		public string ProductID;
		public string PurchaseState;
	}	
}
