/*
 * One row of the building catalogue. The public fields are the table's data (the prices are
 * spelled as the callers spell them: BulidPrice). The unlock flag, the owned count and the draft
 * count are the player's state: they start locked and at zero, are changed through the methods
 * below and are kept by SaveLoadManager under keys made from the ID.
 */
using UnityEngine;

// 建築物データクラス
[System.Serializable]
public class Building : EL_IDMapValue<int>
{
	// ドラフト所持数の上限
	public const int DRAFT_COUNT_MAX = 999;

	public int ID;
	public string Name;
	public string Description;
	public BuildingType Type;
	// 占めるグリッド数（W方向、L方向）
	public int Width;
	public int Length;
	// 見た目の高さ（リストでの表示倍率に使う）
	public int Height;
	// ドラフトで建てる時に必要な枚数
	public int Papers;
	// 解放価格、コインで建てる時の価格
	public int UnlockPrice;
	public int BulidPrice;
	// 建設にかかる秒数
	public int BuildingSecond;
	// 珍しい建物：そのドラフトは友達に贈れる
	public bool Rare;

	private bool mIsUnlocked;
	private int mHaveCount;
	private int mDraftCount;

	public int GetID()
	{
		return ID;
	}

	// 解放済みか
	public bool IsUnlocked()
	{
		return mIsUnlocked;
	}

	public void SetUnlocked(bool iIsUnlocked)
	{
		mIsUnlocked = iIsUnlocked;
	}

	// ドラフトを友達に贈れるか
	public bool IsSendable()
	{
		return Rare;
	}

	// 所持数
	public int GetHaveCount()
	{
		return mHaveCount;
	}

	public void SetHaveCount(int iCount)
	{
		mHaveCount = Mathf.Max(iCount, 0);
	}

	// ドラフト所持数
	public int GetDraftCount()
	{
		return mDraftCount;
	}

	// Sets the count as loaded, kept within 0..DRAFT_COUNT_MAX.
	public void SetDraftCount(int iCount)
	{
		mDraftCount = Mathf.Clamp(iCount, 0, DRAFT_COUNT_MAX);
	}

	// Drafts beyond the cap are dropped.
	public void AddDraftCount(int iCount)
	{
		SetDraftCount(mDraftCount + iCount);
	}

	// The count never goes below zero.
	public void SubDraftCount(int iCount)
	{
		SetDraftCount(mDraftCount - iCount);
	}
}
