/*
 * Holds shared data for every area in statics behind a singleton. Initialize allocates the lock
 * flags and per-area building arrays and builds an ID map from the inspector records. Setup later
 * replaces both arrays wholesale. Lock and building accessors take an area index from 0 to
 * AREA_COUNT-1, while information IDs are that index plus 1. HasBuildingCount and
 * GetNextUnlockArea derive their results from these arrays.
 */
using UnityEngine;

//-------------------------------------------------------------
// ちょっと汎用的なシングルトンです
public class Areas : EL_XMLImportSingleton<Areas>
{
	//全体として共有されている値
	public const int AREA_COUNT = 6;
	public const int BUILDING_MAX = 50;
	//インスペクターで設定されるエリア情報
	public AreaInformation[] AreaInformationList;
	
	//共有データ
	private static EL_IDMap<int, AreaInformation> sAreaInformationMap;//エリアのデータ管理辞書インスタンス
	private static bool[] sLockStatus;								//エリアのアンロック状態
	private static BuildingState[][] sAreaBuildings;

	private static bool sIsSetup = false;
	private static AreaInformation[] sAreaInformationList = null;
	
	// 初期化のためのメソッド。
	protected override void Initialize()
	{
		// サーバーからデータが送られて、セットされて、設定変わるとかありえる部分には初期化が必要です。
		sLockStatus = new bool[AREA_COUNT];
		// The inner arrays stay null until Setup supplies them, so GetAreaBuildings returns null
		// before that.
		sAreaBuildings = new BuildingState[AREA_COUNT][];
		
		// インスペクターで設定されたエリア情報を共有データにする
		sAreaInformationList = AreaInformationList;
		
		sAreaInformationList = AreaInformationList;
		// Both the list and the lookup map come from the inspector array, so GetAreaInformation
		// works only after Initialize.
		sAreaInformationMap = new EL_IDMap<int, AreaInformation>(sAreaInformationList, 0);
	}
	
	// ロック状態とエリアの建築物をセットする
	public static void Setup(bool[] iLockStatus, BuildingState[][] iAreaBuildings)
	{
		// The arrays are stored by reference. An AreaController given one of these inner arrays
		// writes its placements straight into it.
		sLockStatus    = iLockStatus   ;
		sAreaBuildings = iAreaBuildings;
	}

	
	// area Informationを取得する処理
	public static AreaInformation GetAreaInformation(int iAreaInfomationID)
	{
        return sAreaInformationMap.ContainsKey(iAreaInfomationID) ? sAreaInformationMap[iAreaInfomationID] : null;
	}
	
	// ロックの状態を保持してるやつなのでアンロックの処理の時に使う、ということです。
	public static void SetUnlock(int aIndex) {
		sLockStatus[aIndex] = true;
	}
	
	// エリアの状態を取得する処理
	public static bool[] GetAreaUnLockStatus() { return sLockStatus; }
	
	// 各エリアのロック状態を取得する処理
	public static bool GetAreaUnLockState(int iIndex)
	{
		if(iIndex < 0 || AREA_COUNT <= iIndex) {
			Debug.LogError("Not exist that area");
		}
		return sLockStatus[iIndex];
	}

	// 特定のエリア情報を取得する処理
	public static BuildingState[] GetAreaBuildings(int iIndex)
	{
		if(iIndex < 0 || AREA_COUNT <= iIndex) {
			return null;
		}
		return sAreaBuildings[iIndex];
	}
	
	// 特定のエリアのビルディングを持ってるかの処理
	public static int HasBuildingCount(int aIndex)
	{
		// Null slots are not counted, so [A, null, B] gives 2.
		if(sAreaBuildings[aIndex] == null) {
			return 0;
		}
		int count = 0;
		foreach(BuildingState state in sAreaBuildings[aIndex]) {
			if(state == null) {
				continue;
			}
			count++;
		}
		return count;
	}
	
	// 次に解放可能なエリアを知らせる機能
	public static int GetNextUnlockArea()
	{
		// GetUnlockStatusとGetAreaInformationの突き合わせが必要な事柄だそうです。
		int minUnlockNumber = 7;
		for(int i = 0; i < sLockStatus.Length; i++) {
			if(sLockStatus[i] == false && GetAreaInformation(i + 1).UnlockNumber < minUnlockNumber) {
				minUnlockNumber = GetAreaInformation(i + 1).UnlockNumber;
			}
		}
		if(minUnlockNumber == 7) {
			return 0;
		}
		int index = 0;
		for(int i = 0; i < AREA_COUNT; i++) {
			// If several locked areas share the minimum, the last one wins; the result is an
			// information ID starting at 1, and 0 means none.
			if(sLockStatus[i] == false && GetAreaInformation(i + 1).UnlockNumber == minUnlockNumber) {
				index = i + 1;
			}
		}
		return index;
	}
}
