/*
 * Keeps the imported player growth entries as static data and looks them up by player level once
 * Initialize has built the map.
 */
using UnityEngine;

public class PlayerGrowthTable : EL_XMLImportSingleton<PlayerGrowthTable>
{
	public PlayerGrowth[]	PlayerGrowthList;

	private static PlayerGrowth[]	sPlayerGrowthList = null;

	private static EL_IDMap<int,PlayerGrowth> sPlayerGrowthMap;
	
	
	public static PlayerGrowth
	GetGrowthInfo(int iPlayerLv)
	{
		if (sPlayerGrowthMap.ContainsKey(iPlayerLv)) {
			return sPlayerGrowthMap[iPlayerLv];
		}
		// An unknown level falls back to the entry keyed by the list length; for example, with 50
		// entries, level 99 returns entry 50.
		return sPlayerGrowthMap[sPlayerGrowthList.Length];
	}

	public static int GetPlayerGrowthMax()
	{
		return sPlayerGrowthList.Length;
	}

	//EL_XMLImportSingleton
	protected override void Initialize()
	{
		sPlayerGrowthList = PlayerGrowthList;
		sPlayerGrowthMap = new EL_IDMap<int,PlayerGrowth>(sPlayerGrowthList, 0);
	}
}
