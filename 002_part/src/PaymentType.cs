/// <summary>
/// Payment kinds: COIN is 0 and the default, and DRAFT is 1.
/// </summary>
public enum PaymentType {
	COIN,	// コイン
	DRAFT,	// ドラフト
};
