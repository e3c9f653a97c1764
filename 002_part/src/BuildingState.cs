/*
 * One building placed in an area: its ID, the grid cell of its corner (W, L), its direction, and
 * whether it is still under construction with how many seconds are left. The remaining time is
 * kept as a finishing time on the game clock, so it keeps running while the city scene is not
 * loaded; it may be negative once the time has passed. mBuilding is the placed model, and
 * TrashBuildingState destroys it together with its construction site.
 */
using UnityEngine;

// エリアに置かれた建築物の状態
public class BuildingState
{
	public int mBuildingID;
	public int mPositionW;
	public int mPositionL;
	public Direction mDirection;
	// 置かれている建築物のモデル
	public GameObject mBuilding;

	// 建設中か
	private bool mIsBuilding;
	// 建設が終わるゲーム内時刻
	private float mFinishTime;
	// 移動のために持ち上げられているか
	private bool mIsMoving;
	// 建設中の現場
	private BuildingUnderConstruction mUnderConstruction;

	// 空の状態（ID 0）
	public BuildingState()
	{
		mDirection = Direction.NORTH;
	}

	public BuildingState(int iBuildingID, int iPositionW, int iPositionL, Direction iDirection)
	{
		mBuildingID = iBuildingID;
		mPositionW = iPositionW;
		mPositionL = iPositionL;
		mDirection = iDirection;
	}

	// Member-wise copy; the copy refers to the same model and construction site.
	public BuildingState Clone()
	{
		return (BuildingState)MemberwiseClone();
	}

	// 建築物のモデルを生成して覚えておく
	public Transform InstantiateAndStore()
	{
		Transform resource = Buildings.GetBuildingResource<Transform>(Buildings.GetBuilding(mBuildingID));
		Transform building = (Transform)Object.Instantiate(resource);
		mBuilding = building.gameObject;
		return building;
	}

	public bool IsMoving()
	{
		return mIsMoving;
	}

	public void SetMoving(bool iIsMoving)
	{
		mIsMoving = iIsMoving;
	}

	public bool GetIsBuilding()
	{
		return mIsBuilding;
	}

	public void SetIsBuilding(bool iIsBuilding)
	{
		mIsBuilding = iIsBuilding;
	}

	// 残りの建設秒数（建設中でなければ0）。端数は切り上げる
	public int GetLastSeconds()
	{
		if (!mIsBuilding)
		{
			return 0;
		}
		return (int)System.Math.Ceiling(mFinishTime - Time.time);
	}

	public void SetLastSeconds(int iSeconds)
	{
		mFinishTime = Time.time + iSeconds;
	}

	// 建設中の現場（無ければnull）
	public BuildingUnderConstruction GetUnderConstruction()
	{
		return mUnderConstruction;
	}

	// BuildingUnderConstruction registers itself here while it stands.
	public void SetUnderConstruction(BuildingUnderConstruction iUnderConstruction)
	{
		mUnderConstruction = iUnderConstruction;
	}

	// 建築物を撤去する：モデルと建設現場を消す
	public void TrashBuildingState()
	{
		if (mUnderConstruction != null)
		{
			Object.Destroy(mUnderConstruction.gameObject);
		}
		if (mBuilding != null)
		{
			Object.Destroy(mBuilding);
		}
		mUnderConstruction = null;
		mBuilding = null;
		mIsMoving = false;
	}
}
