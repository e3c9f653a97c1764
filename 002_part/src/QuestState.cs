/// <summary>
/// クエストの状態情報<br/>
/// ※並び順は重要。ソート時に使う
/// </summary>
public enum QuestState {
	/// <summary>
	/// Values run 0 to 2, so an ascending sort lists unopened quests before challenged ones and
	/// challenged before cleared.
	/// </summary>
	UNOPEND,	// 未開放
	CHALLENGED,	// 挑戦済
	CLEARED,	// クリア
};
