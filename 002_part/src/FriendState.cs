/// <summary>
/// Values are fixed at 0 to 3, so reordering the entries leaves each number's meaning unchanged.
/// </summary>
public enum FriendState {
	REQUESTING = 0,	// 自分がリクエスト発行した(いいね申請中)
	PENDING = 1,	// 自分にリクエストがきてる(待機中)
	FRIEND = 2,		// 友達だよー
	NONE = 3,		// 何でもないよー
};
