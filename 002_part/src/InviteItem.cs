/// <summary>
/// Matches ITEM_TYPE at 0 to 2 and adds BUILDING_DRAFT at 3.
/// </summary>
public enum InviteItem
{
	COIN,		// コイン
	BUILDING,	// 建物
	AIOBJECT,	// 自動車ヘリ
	BUILDING_DRAFT, //ドラフト ※プレゼントゲームからは付与できない
};
