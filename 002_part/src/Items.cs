/*
 * Item is one imported item record plus a runtime owned count, which its add and subtract methods
 * keep within 0..ITEM_HAVE_COUNT_MAX. Items holds the imported list, and Initialize builds an ID
 * map from it that GetItem uses for lookup.
 */
using System;
using UnityEngine;
using System.Linq;

[Serializable()]
public class Item : EL_IDMapValue< int > {
	public int		ID;
	public string	Name;
	public string	Description;
	public int		EffectValue;
	public int		Price;
	
	private int		mHasCount	= 0;
	
	// Methods
	public int GetID() {
		return ID;
	}
	public bool IsHas() {
		return mHasCount != 0;
	}
	public int GetHasCount() {
		return mHasCount;
	}
	public void AddCount(int iCount) {
		// Example: 95 + 10 clamps to 99, and 3 + -5 clamps to 0.
		mHasCount = Mathf.Clamp(mHasCount + iCount, 0, Items.ITEM_HAVE_COUNT_MAX);
	}
	public void AddHasCount() {
		mHasCount = Mathf.Min(mHasCount + 1, Items.ITEM_HAVE_COUNT_MAX);
	}
	public void SubHasCount() {
		mHasCount = Mathf.Max(mHasCount - 1, 0);
	}
	public void SetItemCount(int iHasCount) {
		// Stores the count as given, without the 0..99 clamp the other methods apply.
		mHasCount = iHasCount;
	}
}

public class Items : EL_XMLImportSingleton< Items > {
	public const int ITEM_GUTS_HEAL		= 1;
	public const int ITEM_REVENGE		= 2;
	public const int ITEM_BONUS_BOOST	= 3;
	public const int ITEM_HAVE_COUNT_MAX = 99; // アイテムのかばん上限数

	public Item[] ItemList;
	
	private static Item[]		sItems			= null;
	private static EL_IDMap<int, Item>	sItemMap;
	
	// Methods
	public static Item[] GetItems() {
		return sItems;
	}
	public static Item GetItem(int iID) {
		// Returns null for IDs that are not in the imported list.
		return sItemMap.ContainsKey(iID) ? sItemMap[iID] : null;
	}

	protected override void Initialize() {
		sItems			= ItemList;
		sItemMap		= new EL_IDMap<int, Item>(sItems);
	}
}
