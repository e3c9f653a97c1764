// 工房パッケージテーブルクラス
public class DraftPackageTable : EL_XMLImportSingleton<DraftPackageTable>
{
	/// <summary>
	/// XMLから読み込んでくる配列
	/// </summary>
	public DraftPackage[] DraftPackageList;

	/// <summary>
	/// Both statics are set only in Initialize, so the getters need it to have run first.
	/// </summary>
	private static EL_IDMap<int,DraftPackage> sDraftPackageMap;
	private static DraftPackage[] sDraftPackageList = null;

	public static DraftPackage GetDraftPackage(int ID)
	{
		// Returns null for an unknown ID instead of throwing.
		return sDraftPackageMap.ContainsKey(ID) ? sDraftPackageMap[ID] : null;
	}

	public static int GetDraftPackageCount()
	{
		return sDraftPackageList.Length;
	}

	protected override void Initialize()
	{
		sDraftPackageList = this.DraftPackageList;
		// Keyed by each package's GetID.
		sDraftPackageMap = new EL_IDMap<int, DraftPackage>(sDraftPackageList, 0);
	}
}
