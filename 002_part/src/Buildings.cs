/*
 * The building catalogue: the rows of BuildingList (from the view) in static storage, looked up by
 * ID and by type. It also keeps which building has newly become buildable: UpdateBuildableFlags
 * (false) notes which buildings have enough drafts at the start of a puzzle, and (true) after a
 * win picks the first one that has reached its Papers since then. The 2D map and the realtor show
 * it, and RefreshBuildableID clears it.
 */
using UnityEngine;

// 建築物リソースインポートクラス
public class Buildings : EL_XMLImportSingleton<Buildings>
{
	// リソースパスフォーマット
	private const string BUILDINGS_RESOURCE_FORMAT = "Objects/Buildings/Building_{0:000}";

	public Building[] BuildingList;

	// 建築物リスト
	private static Building[] sBuildings = null;
	// 建築物マップ
	private static EL_IDMap<int, Building> sBuildingMap;
	// パズル開始時にドラフトが揃っていたか（sBuildings と同じ並び）
	private static bool[] sWasBuildable;
	// 新しく建てられるようになった建築物のID（0 = なし）
	private static int sNewBuildableID;

	// 建築物を取得する（IDが無い時、0の時はnull）
	public static Building GetBuilding(int iBuildingID)
	{
		return sBuildingMap.Get(iBuildingID);
	}

	public static Building[] GetBuildings()
	{
		return sBuildings;
	}

	// 種類ごとの建築物（テーブルの並び順）
	public static Building[] GetBuildingsByType(BuildingType iType)
	{
		int count = 0;
		foreach (Building building in sBuildings)
		{
			if (building.Type == iType)
			{
				count++;
			}
		}
		Building[] result = new Building[count];
		count = 0;
		foreach (Building building in sBuildings)
		{
			if (building.Type == iType)
			{
				result[count++] = building;
			}
		}
		return result;
	}

	// 建築物のモデルのリソース: Objects/Buildings/Building_NNN (NNN = ID)
	public static T GetBuildingResource<T>(Building iBuilding) where T : Object
	{
		if (iBuilding == null)
		{
			return null;
		}
		string path = string.Format(BUILDINGS_RESOURCE_FORMAT, iBuilding.GetID());
		return Resources.Load(path, typeof(T)) as T;
	}

	public static int GetNewBuildableID()
	{
		return sNewBuildableID;
	}

	// 新しく建てられる建物が、まず解放の必要なものか
	public static bool IsNewBuildableUnlock()
	{
		Building building = GetBuilding(sNewBuildableID);
		return building != null && !building.IsUnlocked();
	}

	public static void RefreshBuildableID()
	{
		sNewBuildableID = 0;
	}

	// false: 今の状態を記録する。true: 記録から新しく建てられるようになった物を探す
	public static void UpdateBuildableFlags(bool iIsCheck)
	{
		bool isFound = false;
		for (int i = 0; i < sBuildings.Length; i++)
		{
			bool isBuildable = IsBuildable(sBuildings[i]);
			// The first building in table order that reached its Papers wins.
			if (iIsCheck && !isFound && isBuildable && !sWasBuildable[i])
			{
				sNewBuildableID = sBuildings[i].GetID();
				isFound = true;
			}
			sWasBuildable[i] = isBuildable;
		}
	}

	// ドラフトが揃っているか
	private static bool IsBuildable(Building iBuilding)
	{
		return iBuilding.Papers > 0 && iBuilding.GetDraftCount() >= iBuilding.Papers;
	}

	protected override void Initialize()
	{
		sBuildings = BuildingList;
		sBuildingMap = new EL_IDMap<int, Building>(sBuildings, 0);
		sWasBuildable = new bool[sBuildings.Length];
		sNewBuildableID = 0;
	}
}
