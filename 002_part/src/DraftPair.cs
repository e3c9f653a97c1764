/// <summary>
/// 工房のID割合クラス
/// </summary>
[System.Serializable]
public class DraftPair {
	public	int DraftID;
	/// <summary>
	/// Weight relative to the other pairs in the same package; 0 removes the pair.
	/// </summary>
	public int Incidence;
}
