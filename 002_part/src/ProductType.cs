/// <summary>
/// Shop product kinds; GOLD is 0, and the three ITEM_ entries are 1 to 3.
/// </summary>
public enum ProductType {
	GOLD,		// 金貨
	ITEM_GUTS,	// 根性
	ITEM_REVENGE,	// 復讐
	ITEM_BONUS,	// ボーナス
};
