/*
 * Holds one city's saved state as 6 areas of 50 building slots each, one unlock flag per area, and
 * the held counts of 9 AI objects. The state is filled from the live game by SetMyCityData or from
 * a JSON string by Decode. Encode flattens it into string-to-int pairs and serializes them with
 * MiniJSON, and Decode reads the same key scheme back. Decode only overwrites fields of
 * BuildingState objects that already exist, so the slots must be allocated first, as the
 * constructor does.
 */
using System.Collections.Generic;
using MiniJSON;

public class CityData {

	public const int AREA_MAX	 		= 6;
	public const int BUILDNG_MAX 		= 50;
	public const int AIOBJECT_MAX 		= 9;

	private const string KEY_AREA_UNLOCK	= "AreaUnlock_{0}";
	private const string KEY_AIOBJECT		= "AIObject_{0}";
	private const string KEY_AREA			= "Area_{0}";
	private const string KEY_BUILDING		= "Building_{0:00}";

	private const string KEY_ID 			= "ID";
	private const string KEY_W				= "W";
	private const string KEY_L				= "L";
	private const string KEY_DIRECTION		= "D";

	/// <summary>
	/// Indexed [area][slot]; the constructor fills every slot with a fresh BuildingState so Decode
	/// can write into it.
	/// </summary>
	private BuildingState[][] mBuildingStatus;
	private int[] mAIObjectStatus;
	private bool[] mAreaUnlocked;	//エリアの解放状態

	public CityData()
	{
		mBuildingStatus = new BuildingState[AREA_MAX][];
		for(int i = 0; i < AREA_MAX; ++i)
		{
			mBuildingStatus[i] = new BuildingState[BUILDNG_MAX];
			for(int j = 0; j < BUILDNG_MAX; ++j)
			{
				mBuildingStatus[i][j] = new BuildingState();
			}
		}

		mAIObjectStatus		= new int[AIOBJECT_MAX];

		mAreaUnlocked		= new bool[AREA_MAX];
	}

	public BuildingState[][] GetBuildingStatus()
	{
		return mBuildingStatus;
	}

	public int[] GetAIObjectStatus()
	{
		return mAIObjectStatus;
	}

	public bool[] GetAreaStatus()
	{
		return mAreaUnlocked;
	}
	
	//レベル算出
	public int CalculatePoint()
	{
		int lSum = 0;

		return lSum;
	}

	//自分の街をセットする
	public void SetMyCityData()
	{
		//エリアロック更新
		mAreaUnlocked = Areas.GetAreaUnLockStatus();

		//エリア毎にビルのデータを取得
		mBuildingStatus = new BuildingState[AREA_MAX][];
		for(int i = 0; i < AREA_MAX; ++i)
		{
			// Each area's array is taken as returned, so its length and null slots come from
			// Areas.GetAreaBuildings.
			mBuildingStatus[i] = Areas.GetAreaBuildings(i);
		}

		//AIデータを取得
		mAIObjectStatus = new int[AIOBJECT_MAX];
		AIObject[] lAI = AIObjects.GetAIObjects();
		// Assumes GetAIObjects returns at least AIOBJECT_MAX entries; fewer would throw
		// IndexOutOfRangeException.
		for(int i = 0; i < AIOBJECT_MAX; ++i)
		{
			mAIObjectStatus[i] = lAI[i].GetHaveCount();
		}
	}

	//JSON文字列に変換する
	public string Encode()
	{
		//フラット化する
		Dictionary<string, int> lFlat = new Dictionary<string, int>();

		for(int i = 0; i < AREA_MAX; ++i)
		{
			//アンロック情報をセット
			lFlat.Add(string.Format(KEY_AREA_UNLOCK, i), mAreaUnlocked[i] ? 1 : 0);

			//エリア毎にロード
			string lAreaKey = string.Format(KEY_AREA, i);
			int j = 0;
			for(j = 0; j < BUILDNG_MAX; ++j)
			{
				if(mBuildingStatus[i][j] == null)	//nullチェック（データが破損している場合がある）
				{
					continue;
				}

				//ビルごとにキーをセットする
				string lBuilding = lAreaKey + string.Format(KEY_BUILDING, j);
				lFlat.Add(lBuilding + KEY_ID	, mBuildingStatus[i][j].mBuildingID);
				lFlat.Add(lBuilding + KEY_L		, mBuildingStatus[i][j].mPositionL);
				lFlat.Add(lBuilding + KEY_W		, mBuildingStatus[i][j].mPositionW);
				// The Direction enum is stored as its integer value and cast back in Decode.
				lFlat.Add(lBuilding + KEY_DIRECTION, (int)mBuildingStatus[i][j].mDirection);

			}
		}

		//AIデータを取得
		for(int i = 0; i < AIOBJECT_MAX; ++i)
		{
			string lKey = string.Format(KEY_AIOBJECT, i);
			lFlat.Add(lKey, mAIObjectStatus[i]);
		}

		return Json.Serialize(lFlat);
	}

	//JSON文字列から変換
	public void Decode(string iJSONString)
	{
		// The JSON is expected to be a top-level object; MiniJSON returns it as a string-to-object
		// dictionary.
		Dictionary<string, object> lFlat = (Dictionary<string, object>) Json.Deserialize(iJSONString);
		for(int i = 0; i < AREA_MAX; ++i)
		{
			//アンロック情報を設定する
			string unlockKey = string.Format(KEY_AREA_UNLOCK, i);
			// A missing key reads as 0, so an area absent from the JSON becomes locked.
			mAreaUnlocked[i] = GetParameter(lFlat, unlockKey) == 1 ? true : false;

			//エリア毎にロード
			string lAreaKey = string.Format(KEY_AREA, i);
			int j = 0;
			for(j = 0; j < BUILDNG_MAX; ++j)
			{
				// As in Encode, a null slot is skipped and the later slots are still read.
				if(mBuildingStatus[i][j] == null)
				{
					continue;
				}

				//ビルごとにセットする
				string lBuilding = lAreaKey + string.Format(KEY_BUILDING, j);
				mBuildingStatus[i][j].mBuildingID	= GetParameter(lFlat, lBuilding + KEY_ID);
				mBuildingStatus[i][j].mPositionL	= GetParameter(lFlat, lBuilding + KEY_L);
				mBuildingStatus[i][j].mPositionW	= GetParameter(lFlat, lBuilding + KEY_W);
				// A slot whose keys are all missing gets building ID 0, position 0,0 and the
				// direction with value 0.
				mBuildingStatus[i][j].mDirection	= (Direction)GetParameter(lFlat, lBuilding + KEY_DIRECTION);
			}
		}

		//AIの所持数をセットする
		for(int i = 0; i < AIOBJECT_MAX; ++i)
		{
			string lAIKey = string.Format(KEY_AIOBJECT, i);
			// Counts not present in the JSON are reset to 0 rather than kept.
			mAIObjectStatus[i] = GetParameter(lFlat, lAIKey);
		}
	}

	private static int GetParameter(Dictionary<string, object> iParameters, string iKey)
	{
		// MiniJSON yields whole numbers as boxed long, and a boxed long can't be unboxed straight
		// to int, so it is unboxed to long first and then narrowed.
		return iParameters.ContainsKey(iKey)
			? (int)(long)iParameters[iKey]
			: 0;
	}
}
