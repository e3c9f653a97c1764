/// <summary>
/// Static lookup of per-day difficulty rows, filled at Initialize from the XML array into both an
/// array and an EL_IDMap keyed by ID. Each getter uses the day as the map key. For days at or past
/// the array length they fall back to the final array element, or, in GetDayDifficulty, to the map
/// entry keyed Length-1. GetDifficultyByDay returns 1.0 for days of zero or less. Initialize must
/// run before any getter.
/// </summary>
public class DayDifficultyTable : EL_XMLImportSingleton<DayDifficultyTable>
{
	/// <summary>
	/// XMLから読み込んでくる配列
	/// </summary>
	public DayDifficulty[] DayDifficultyList;

	/// <summary>
	/// 難易度クラスリスト
	/// </summary>
	static DayDifficulty[] sDayDifficultys = null;

	/// <summary>
	/// EL_IDMap型構造体リスト
	/// </summary>
	private static EL_IDMap<int, DayDifficulty> sDayDifficultyMap;

	/// <summary>
	/// クエスト日数から難易度倍率を取得する関数
	/// </summary>
	/// <param name="iDay">クエスト日数</param>
	/// <returns>難易度倍率</returns>
	public static float GetDifficultyByDay(int iDay)
	{
		// 無効な日数なら1.0fを返す
		if(iDay <= 0) return 1.0f;

		if(sDayDifficultys.Length <= iDay) {
			return sDayDifficultys[sDayDifficultys.Length - 1].DifficultyRate;

		} else {
			return sDayDifficultyMap[iDay].DifficultyRate;
		}
	}

	/// <summary>
	/// クエスト日数（IDと同等と扱う）から難易度クラスを取得する関数
	/// </summary>
	/// <param name="iDayID">クエスト日数（ID）</param>
	/// <returns>難易度クラス</returns>
	public static DayDifficulty GetDayDifficulty(int iDayID)
	{
		return sDayDifficultyMap.ContainsKey(iDayID) ? sDayDifficultyMap[iDayID] : sDayDifficultyMap[sDayDifficultys.Length-1];
	}

	/// <summary>
	/// 現在の難易度クラスを取得する関数
	/// </summary>
	/// <returns>難易度クラス</returns>
	public static DayDifficulty GetCurrentDayDifficulty()
	{
		int day = Quests.GetDay();
		if(day < 0 || sDayDifficultys.Length <= day) {
			return sDayDifficultys[sDayDifficultys.Length-1];
		} else {
			return sDayDifficultyMap[day];
		}
	}

	protected override void Initialize()
	{
		sDayDifficultys = DayDifficultyList;
		
		sDayDifficultyMap = new EL_IDMap<int, DayDifficulty>(sDayDifficultys, 0);
	}
}
