/*
 * Manages one purchase window per area. Awake hides all the windows. SetAndDisplayAllWindow walks
 * area indexes 0 to AREA_COUNT-1: each locked area's window is shown with its name and a "SELL!"
 * label, and each unlocked area's window is hidden.
 */
using UnityEngine;

public class AreaPurachaseWindowRoot : MonoBehaviour {
	
	// ウインドウの無表示のIDです。
	public const int NO_DISPLAY = 0;
	
	public Transform[] PurchaseWindows;
	
	// 起動時
	void Awake()
	{
		foreach( Transform window in PurchaseWindows )
		{
			window.gameObject.SetActiveRecursively( false );
		}
	}
	
	public void SetupAndDisplayWindow( int iWindowID )
	{
		// ウインドウ番号が範囲外の場合、なし。
		if(iWindowID < NO_DISPLAY || 
		   PurchaseWindows.Length <= iWindowID ) 
		{
			return;
		}
		Transform window = PurchaseWindows[iWindowID];
		
		// ウインドウのゲームオブジェクトを有効にしておきます。
		window.gameObject.SetActiveRecursively(true);
		
		// 各ページ共通なオブジェクトにパラメータを設定していきます！
		SpriteText areaNameText = window.FindChild("AreaName").GetComponent<SpriteText>();
		SpriteText priceText    = window.FindChild("Price")   .GetComponent<SpriteText>();
		bool isUnlocked = Areas.GetAreaUnLockState(iWindowID);
if(isUnlocked == false) {
			// Window index i matches lock index i, but information IDs start at 1, so area 0 reads
			// ID 1.
			AreaInformation areaInfo = Areas.GetAreaInformation(iWindowID + 1);
			areaNameText.Text = areaInfo.Name.ToString();
			priceText.Text    = "SELL!";
}
else {
	window.gameObject.SetActiveRecursively(false);// 解放済みのエリアは見えなくします
}
	}
	public void SetAndDisplayAllWindow()
	{
		for(int i = 0; i < Areas.AREA_COUNT; i++) {
			SetupAndDisplayWindow(i);
		}
	}
}
