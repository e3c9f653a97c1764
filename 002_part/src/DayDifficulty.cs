/// <summary>
/// XMLに保持する難易度クラス
/// </summary>
[System.Serializable]
public class DayDifficulty : EL_IDMapValue<int>
{
	/// <summary>
	/// Serializable per-day difficulty row loaded from XML; GetID exposes ID as the EL_IDMap key,
	/// and DayDifficultyTable looks rows up with the day number as that key.
	/// </summary>
	public int ID;
	public int Day;

	public int StartQuestID;
	public int Cost;
	public int Quest;
	public int CoinMax;
	public int DraftNorma;
	public int DraftMax;
	public int DraftPackageID;
	public float DifficultyRate;
	public int ClearBonus;

	public int CounterLv;
	public int PanelChangeLv;
	public int PanelDisableLv;
	public int PanelLockLv;
	public int PanelPetrifyLv;
	public int PowerUpLv;
	public int TimebombLv;

	
	// EL_IDMap用IDアクセス関数
	public int GetID() { return ID; }
};
