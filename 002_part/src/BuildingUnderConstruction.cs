/*
 * The construction site put over a building that is still being built. Setup marks the state as
 * under construction with the given seconds left and registers the site with it; the site then
 * waits for the state's time to run out (or for SetForcedBuildingEnd), marks the state built and
 * removes itself. TypeModels, if set, holds one site model per BuildingType; only the one for
 * the building's type is shown.
 */
using UnityEngine;

// 建設中の建築物
public class BuildingUnderConstruction : MonoBehaviour
{
	// 建築物の種類ごとの現場のモデル（BuildingType 順）
	public GameObject[] TypeModels;

	private BuildingState mState;

	public void Setup(int iSeconds, BuildingState iState, BuildingType iType)
	{
		mState = iState;
		mState.SetIsBuilding(true);
		mState.SetLastSeconds(iSeconds);
		mState.SetUnderConstruction(this);

		if (TypeModels != null)
		{
			for (int i = 0; i < TypeModels.Length; i++)
			{
				if (TypeModels[i] != null)
				{
					TypeModels[i].SetActiveRecursively(i == (int)iType);
				}
			}
		}

		// A time that ran out while the city was not shown finishes at once.
		if (iSeconds <= 0)
		{
			SetForcedBuildingEnd();
		}
	}

	// 建設を終わらせる
	public void SetForcedBuildingEnd()
	{
		if (mState == null)
		{
			return;
		}
		mState.SetIsBuilding(false);
		mState.SetUnderConstruction(null);
		mState = null;
		Destroy(gameObject);
	}

	void Update()
	{
		if (mState != null && mState.GetLastSeconds() <= 0)
		{
			SetForcedBuildingEnd();
		}
	}
}
