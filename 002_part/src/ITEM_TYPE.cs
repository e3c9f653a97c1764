/// <summary>
/// 種類
/// </summary>
public enum ITEM_TYPE{
	/// <summary>
	/// COIN is 0 and the default; InviteItem lists the same first three names at the same values.
	/// </summary>
	COIN,		// コイン
	BUILDING,	// 建物
	AIOBJECT,	// 自動車ヘリ
};
