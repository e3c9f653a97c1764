/// <summary>
/// 受け取り予定のプレゼント情報
/// </summary>
public enum ReceivedItemType
{
	/// <summary>
	/// There is no NONE member, so an unassigned field reads INVITE (0).
	/// </summary>
	INVITE,		// 招待ボーナス
	ACTIVITY,	// 定期ボーナス
	PRESENT,	// NCプレゼント
};
