/*
 * Loads, caches and controls every menu and dialog prefab of the UI. Menus are read from Resources
 * under "Menus/<name>", instantiated under this singleton's transform and kept in a static
 * name-to-menu map; three dialogs are kept in their own static fields. Initialize must run before
 * any static method, because it sets the root transform, registers the menus already under this
 * object and scales the root's width to the screen's aspect ratio. The Boot methods load a menu or
 * dialog on first use and start it only when it is not already booted; SwitchMenu and the Destroy
 * methods terminate or remove the others.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIManager : EL_Singleton< GUIManager > {
	public static readonly Vector2 BASED_RESOLUTION = new Vector2(480.0f, 800.0f);
	public const int DIALOG_BUTTON_OK = 0;
	public const int DIALOG_BUTTON_CANCEL = 1;
	public const int DIALOG_BUTTON_YES = 2;
	public const int DIALOG_BUTTON_NO = 3;
	private const string MENU_PATH_FORMAT = "Menus/{0}";

	/// <summary>
	/// Reference aspect as width and height, set in the inspector; ResolutionAdjustment divides the
	/// screen aspect by BasedResolution.x / BasedResolution.y.
	/// </summary>
	public Vector2	BasedResolution;
	private static Transform	sTransform	= null;
	private static GARRILIX_Dialog	sCommonDialog	= null;
	private static GARRILIX_Dialog	sResultDialog	= null;
	private static GARRILIX_Dialog	sPurchaseDialog	= null;
	/// <summary>
	/// Keyed by the child object name or by the name passed to a boot or preload call; a value is
	/// null when that name's prefab failed to load.
	/// </summary>
	private static Dictionary< string, GARRILIX_Menu >	sMenuMap	= null;
	public static readonly Color NORMAL_BUTTON_COLOR	= new Color(1.0f, 1.0f, 1.0f, 1.0f);
	public static readonly Color LOCK_BUTTON_COLOR		= new Color(0.3f, 0.3f, 0.3f, 1.0f);

	/// <summary>
	/// Changed only through DialogOpen and DialogClose; none of the dialog boot methods here set
	/// it.
	/// </summary>
	private static bool mIsDialogOpen = false;
	private static bool mIsPaused = false;
	
	// Methods
	public static float GetScaleWidth() {
		// This is the x scale written by ResolutionAdjustment, the screen aspect divided by the
		// reference aspect.
		return sTransform.localScale.x;
	}
	public static string SwitchMenu(GameObject iResumeObject, string iName) {
		string lOldMenu = null;
		
		// Calls Terminate on each non-null menu whose IsBoot is false. If several match, the name
		// returned is the one enumerated last; if none match, it is null.
		foreach(KeyValuePair< string, GARRILIX_Menu > lPair in sMenuMap){
			if(lPair.Value != null && !lPair.Value.IsBoot()){
				lOldMenu = lPair.Key;
				lPair.Value.Terminate();
			}
		}
		BootMenu(iResumeObject, iName);
		
		return lOldMenu;
	}
	public static void DestroyMenus() {
		DestroyMenusBase(false);
	}
	public static void DestroyMenusForced() {
		DestroyMenusBase(true);
		// The common dialog is not in the menu map, so it is terminated here separately; the
		// result and purchase dialogs are left as they are.
		if(sCommonDialog != null){
			sCommonDialog.Terminate();
		}
	}
	private static void DestroyMenusBase(bool iForced) {
		// Keys are gathered first and removed after the loop, because removing from a Dictionary
		// while enumerating it throws InvalidOperationException.
		string[] lIndex = new string[sMenuMap.Count];
		int lIndex_count = 0;

		foreach(KeyValuePair< string, GARRILIX_Menu > lPair in sMenuMap){
			// In forced mode every entry is removed, including booted menus and null entries;
			// otherwise booted menus and null entries stay in the map.
			if(iForced == true || (lPair.Value != null && !lPair.Value.IsBoot())){

				if(lPair.Value != null){
					// Unity destroys the object at the end of the frame, after the entry has
					// already been removed from the map.
					Destroy(lPair.Value.gameObject);
				}
				lIndex[lIndex_count] = lPair.Key;
				
				lIndex_count ++;
			}
		}
		for(int i=0; i<lIndex_count; i++){
			sMenuMap.Remove(lIndex[i]);
		}
	}
	public static void DestroyMenu(string iName) {
		if(sMenuMap.ContainsKey(iName) == true){
			Destroy(sMenuMap[iName].gameObject);
			sMenuMap.Remove(iName);
		}
	}
	public static T_MENU GetMenu<T_MENU>(string iName) where T_MENU : GARRILIX_Menu {
		// Returns null both for unknown names and for names cached as null after a failed load.
		return sMenuMap.ContainsKey(iName) == true	? (T_MENU)sMenuMap[iName]	: null;
	}
	/// <summary>
	/// A failed Load still adds a null entry under the name, so later GetMenu and PreLoadMenu calls
	/// return null without retrying the load.
	/// </summary>
	public static T_MENU PreLoadMenu<T_MENU>(string iName) where T_MENU : GARRILIX_Menu {
		T_MENU lMenu = GetMenu< T_MENU >(iName);
		if(sMenuMap.ContainsKey(iName) == false){
			lMenu = Load< T_MENU >(iName);
			sMenuMap.Add(iName, lMenu);
		}
		return lMenu;
	}
	public static bool BootMenu(GameObject iResumeObject, string iName) {
		// On first use the prefab is loaded and cached. A failed load caches null, so this call
		// and every later call for that name return false.
		if(sMenuMap.ContainsKey(iName) == false){
			sMenuMap.Add(iName, Load< GARRILIX_Menu >(iName));
		}
		
		GARRILIX_Menu lContent = sMenuMap[iName];
		
		if(lContent == null){
			return false;
		}
		
		// A menu that is already running is not booted again, and the caller gets false.
		if(lContent.IsBoot() == true){
			return false;
		}
		if(lContent is GARRILIX_Menu){
			lContent.Boot(iResumeObject);
		} else {
			return false;
		}
		
		return true;
	}
	
	public static bool BootChildMenu(GARRILIX_Menu iMenu, string iName) {
		if(sMenuMap.ContainsKey(iName) == false){
			sMenuMap.Add(iName, Load< GARRILIX_Menu >(iName));
		}
		
		GARRILIX_Menu lContent = sMenuMap[iName];
		
		if(lContent == null){
			return false;
		}
		
		if(lContent.IsBoot() == true){
			return false;
		}
		if(lContent is GARRILIX_Menu){
			// The loaded menu is handed to the given parent's BootChild instead of being started
			// with Boot and a resume object.
			iMenu.BootChild(lContent);
		} else {
			return false;
		}
		
		return true;
	}
	public static bool BootCommonDialog(GameObject iResumeObject, string iMessage, params int[] iButtons) {
		// The dialog is loaded lazily. Unlike menus, a failed load leaves the field null, so the
		// next call tries Resources again.
		if(sCommonDialog == null){
			sCommonDialog = Load< GARRILIX_Dialog >("CommonDialog");
		}
		
		if(sCommonDialog == null){
			return false;
		}
		
		if(sCommonDialog.IsBoot() == true){
			return false;
		}
		// SetUp receives the message and the button ids (the DIALOG_BUTTON_* values); if it
		// returns false, the method stops before Boot.
		if(sCommonDialog.SetUp(iMessage, iButtons) == false){
			return false;
		}
		
		sCommonDialog.Boot(iResumeObject);
		return true;
	}
	public static bool BootResultDialog(GameObject iResumeObject, string iMessage, params int[] iButtons) {
		if(sResultDialog == null){
			// This follows the same flow as BootCommonDialog but uses another prefab and its own
			// cached instance, so its IsBoot check is independent of the common dialog.
			sResultDialog = Load< GARRILIX_Dialog >("FacebookDraftConfirmDialog");
		}
		
		if(sResultDialog == null){
			return false;
		}
		
		if(sResultDialog.IsBoot() == true){
			return false;
		}
		if(sResultDialog.SetUp(iMessage, iButtons) == false){
			return false;
		}
		
		sResultDialog.Boot(iResumeObject);
		return true;
	}
	public static bool IsBootPurchaseDialog() {
		return sPurchaseDialog != null	? sPurchaseDialog.IsBoot()	: false;
	}
	public static bool BootPurchaseDialog(GameObject iResumeObject, string iMessage) {
		if(sPurchaseDialog == null){
			sPurchaseDialog = Load< GARRILIX_Dialog >("PurchaseDialog");
		}
		
		if(sPurchaseDialog == null){
			return false;
		}
		
		if(sPurchaseDialog.IsBoot() == true){
			return false;
		}
		// new int[1] is a single button with id 0, which is DIALOG_BUTTON_OK.
		if(sPurchaseDialog.SetUp(iMessage, new int[1]) == false){
			return false;
		}
		
		sPurchaseDialog.Boot(iResumeObject);
		return true;
	}
	private static T_TYPE Load< T_TYPE >(string iName) where T_TYPE : GARRILIX_Menu {
		string lPath = string.Format(MENU_PATH_FORMAT, iName);
		
		// For example, the name CommonDialog gives the path "Menus/CommonDialog". The result is
		// null when no prefab with a Transform exists at that path.
		Transform lMenu = Resources.Load(lPath, typeof(Transform)) as Transform;
		
		if(lMenu == null){
			return null;
		}
		
		Transform lInstance = Instantiate(lMenu) as Transform;
		// Instantiate appends "(Clone)" to the name; copying the prefab name back keeps the
		// instance named like its prefab.
		lInstance.name = lMenu.name;
		
		// The instance is parented first so that the copied position, rotation and scale are
		// relative to the manager's transform.
		lInstance.parent = sTransform;
		lInstance.localPosition = lMenu.localPosition;
		
		lInstance.localRotation = lMenu.localRotation;
		lInstance.localScale = lMenu.localScale;
		
		lMenu = null;
		
		// Returns null when the instance has no T_TYPE component.
		return lInstance.GetComponent< T_TYPE >();
	}
	
	private void ResolutionAdjustment(){
		Vector3 lScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		// Example: a 720x1280 screen has an aspect of 0.5625 and a 480x800 base has 0.6, which
		// gives an x scale of 0.9375; y and z stay 1.
		lScale.x = ((float)Screen.width / (float)Screen.height) / (BasedResolution.x / BasedResolution.y);
		
		transform.localScale = lScale;
	}
	
	public static int GetBootMenuCount(){
		int lCount = 0;
	
		foreach(KeyValuePair< string, GARRILIX_Menu > lPair in sMenuMap){
			// Only loaded, booted menus are counted; the dialogs held in their own fields are not.
			if(lPair.Value != null && lPair.Value.IsBoot()){
				lCount ++;
			}
		}

		return lCount;
	}
	
	public static void UpdateCoinUI() {
		int lMoney = Player.GetInstance().GetMoney();
		// FindGameObjectsWithTag returns only active objects, so a hidden coin label keeps its old
		// text until this method runs again while it is shown.
		GameObject[] lCoinUIs = GameObject.FindGameObjectsWithTag("CoinUI");
		foreach(GameObject lCoinUI in lCoinUIs) {
			SpriteText lCoinText = lCoinUI.GetComponent< SpriteText >();
			if(lCoinText != null) {
				lCoinText.Text = lMoney.ToString();
			}
		}
	}
	protected override void Initialize () {
		sTransform			= transform;
		sCommonDialog		= null;
		sResultDialog		= null;
		sPurchaseDialog		= null;
		sMenuMap			= new Dictionary< string, GARRILIX_Menu >();
		
		// Menus already placed under the manager are registered by object name before any Load
		// happens; the indexer lets a later duplicate name overwrite an earlier one.
		foreach(GARRILIX_Menu lMenu in transform.GetComponentsInChildren< GARRILIX_Menu >()){
			sMenuMap[lMenu.name] = lMenu;
		}

		ResolutionAdjustment();
	}
	
	public static bool IsDialogOpen(){
		return mIsDialogOpen;
	}
	
	public static void DialogOpen(){
		mIsDialogOpen = true;
	}
	
	public static void DialogClose(){
		mIsDialogOpen = false;
	}
}
