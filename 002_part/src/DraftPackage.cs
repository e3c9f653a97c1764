/// <summary>
/// 工房パッケージクラス
/// </summary>
[System.Serializable]
public class DraftPackage : EL_IDMapValue<int>
{
	/// <summary>
	/// Workshop package that picks a DraftID at random, weighted by Incidence; GetDraft rebuilds
	/// the weighted table on every call and picks from it uniformly.
	/// </summary>
	public int ID;
	public DraftPair[] DraftPairList;

	int mRealIncidenceLength;
	int[] mIncidenceArray;

	
	public int GetDraft()
	{
		Start();
		return mIncidenceArray[UnityEngine.Random.Range(0, this.mRealIncidenceLength)];
	}
	
	private void Start()
	{
		this.mRealIncidenceLength = 0;
		for (int i = 0; i < this.DraftPairList.Length; i++)
		{
			mRealIncidenceLength += DraftPairList[i].Incidence;
		}
		
		// Each DraftID fills Incidence slots, e.g. pairs (7,1) and (9,3) give [7,9,9,9], so 9 is
		// picked three times in four.
		this.mIncidenceArray = new int[mRealIncidenceLength];
		
		int nowIndex = 0;
		
		for (int i = 0; i < this.DraftPairList.Length; i++)
		{
			int tryCount = 0;
			while (tryCount < this.DraftPairList[i].Incidence)
			{
				this.mIncidenceArray[nowIndex] = this.DraftPairList[i].DraftID;
				tryCount++;

				nowIndex++;
			}
		}
	}

	/// <summary>
	/// EL_IDMap用IDアクセス関数
	/// </summary>
	/// <returns>パッケージID</returns>
	public int GetID() { return this.ID; }
}
