/*
 * Moves one spawned creature or vehicle once Setup has placed it under the AI object root. A car
 * chains iTween path moves. Each finished path calls StartNextTweenCar, which picks the next point
 * from CONNECT_MAP at random and builds the name of the next path. ControlRotateion turns the car
 * along its motion on every tween update. A helicopter instead runs a frame-counted state machine
 * from Update: stay, turn, move forward or back, then stay again. Update does nothing until Setup
 * has set mAIObject.
 */
using System;
using UnityEngine;

// ----------------------------------------------------------------
/// <summary>
///		AIObjectコントローラークラス
/// </summary>
// ----------------------------------------------------------------
public class AIObjectController : MonoBehaviour
{

  //--------------------------------------------------------------
  /// <summary>
  ///		定数
  /// </summary>
  //--------------------------------------------------------------

  // 移動速度
  private const int MOTION_SPEED = 6;

  // 曲がり角の移動幅
  private const int MOTION_JUNCTION = 6;

  // 通路の移動幅
  private const int MOTION_PATH = 5;

  // 1Frameの移動量
  private const float CAR_FOWARD_PERFRAME = 0.05f;

  // ヘリの停止Frame数
  private const int HELICOPTER_STAY_FRAME = 450;

  // ヘリの回転Frame数
  private const int HELICOPTER_ROTATE_FRAME = 90;

  // ヘリの前進Frame数
  private const int HELICOPTER_FOWARD_FRAME = 90;

  // ヘリの前進移動距離
  private const float HELICOPTER_FOWARD_DISTANCE = 2.0f;


  //--------------------------------------------------------------
  /// <summary>
  ///		フィールド
  /// </summary>
  //--------------------------------------------------------------
	// 接続マップ
	static readonly int[][] CONNECT_MAP = new int[][]
	{						
		new int[]{1,3,7},	// 0 : BL
		new int[]{0,6,8},	// 1 : BR
		new int[]{5,6,9},	// 2 : TR
		new int[]{0,4,5},	// 3 : BC
		new int[]{3,5,6},	// 4 : CL
		new int[]{2,3,4},	// 5 : CR
		new int[]{1,2,4},	// 6 : TC
		new int[1],	// 7 : S1
		new int[]{1},		// 8 : S2
		new int[]{2},		// 9 : S3
	};

  /// <summary>
  /// Points 0 to 6 are junctions and 7 to 9 are the end points S1 to S3, as in CONNECT_MAP's rows.
  /// mPastMotion holds the name of the last path started, and its length tells which kind of path
  /// it was: 5 characters for a road such as S1_J1 or J1_J0, 6 for a turn through a junction such
  /// as S1J1J0.
  /// </summary>
  private string mPastMotion;
  private int mPastPoint;
  private int mCurrentPoint;
  private int mNextPoint;
  /// <summary>
  /// Position at the previous tween update, from which ControlRotateion gets the direction of
  /// travel.
  /// </summary>
  private Vector3 mPastPosition;

  // Transformコンポーネント
  private Transform mTransform;

  // AIObject
  private AIObject mAIObject;

  // AIObjectType
  private AIObjectType mAIObjectType;

  // AIStateType
  private AIState mAIState;

  // 発生ポイント
  private int mGenericPoint;

  // State遷移経過時間Frame
  private int mStateTimeCount;

  // State遷移時間Frame
  private int mStateTimeEnd;


  // 参照中のLocator
  private Transform mCurrentLocator;

  // Forward方向
  private Vector3 mForwardDirection;

  // 次の停止ポイント
  private Vector3 mNextStopPoint;

  // 曲がり角移動リスト
  private JunctionCurve mJunctionAction;

  // 走行中の曲がり角
  private JunctionController mCurrentJunction;

  // ヘリ停止0度or180度
  private bool mHelicopterReturn;

  // 1Frameの移動量
  private readonly Vector3 HELICOPTER_FOWARD_PERFRAME = new Vector3(0.0f, 0.0f, HELICOPTER_FOWARD_DISTANCE / HELICOPTER_FOWARD_FRAME);

  // 1Frameの回転量
  private readonly Vector3 HELICOPTER_ROTATE_PERFRAME = new Vector3(0.0f, 180.0f / HELICOPTER_ROTATE_FRAME, 0.0f);

  //--------------------------------------------------------------
  /// <summary>
  ///		メソッド
  /// </summary>
  //--------------------------------------------------------------

  /// <summary>
  ///		初期化
  /// </summary>
  public void Setup(AIObject iAIObject, int iGenericPoint)
  {
    mTransform = transform;

    mAIObject = iAIObject;
    mAIObjectType = iAIObject.Type;
    mGenericPoint = iGenericPoint;
    mStateTimeCount = 0;

    // 発生ポイントの取得
    var position = StageController.GetGenericPosition(mAIObjectType, iGenericPoint);
    // A zero vector is taken to mean no spawn position for this type and point; it is only logged,
    // and the object is still placed at the root's origin.
    if (position == Vector3.zero)
    {
      Debug.LogError("GenericPoint Nothing");
    }

    mTransform.parent = StageController.GetAIObjectRoot();
    mTransform.localPosition = position;

    // Only cars start here; a helicopter starts from its NONE state in Update, and a human does
    // nothing.
    if (iAIObject.Type == AIObjectType.CAR)
    {
      StartAIObjectCar();
    }
  }

  void Update()
  {
    if (mAIObject == null)
    {
      return;
    }

    // Counted once per frame, so every helicopter duration is in frames rather than seconds.
    mStateTimeCount++;
    
    switch (mAIObjectType)
    {
      case AIObjectType.HELICOPTER: UpdateHelicopter(); break;
      case AIObjectType.HUMAN: break;
      default: break;
    }
  }

	// 自動車　初期化
	void StartAIObjectCar()
	{
		// Spawn point n uses end point n + 7 as where the car came from and junction n as where it
		// goes. For example, n = 1 gives current 8, next 1 and the first path S1_J1.
		mCurrentPoint = mGenericPoint + 7;
		mNextPoint = mGenericPoint;

		// SがGenericPoint JがCurrent
		mPastMotion = string.Format("S{0}_J{0}", mNextPoint);

		iTween.MoveTo(gameObject, iTween.Hash(
			"path", iTweenPath.GetPath(mPastMotion),
			"speed", MOTION_SPEED,
			"easetype", iTween.EaseType.linear,
			"onupdate", "ControlRotateion",
			"oncomplete", "StartNextTweenCar"));

		// Seeds the previous position so the first ControlRotateion call measures movement from
		// the spawn point.
		mPastPosition = transform.position;
	}

	// 自動車　移動中の向き調整
	void ControlRotateion()
	{
		// Faces the car along its displacement since the last update, so it follows the curve of
		// the path.
		var direction = transform.position - mPastPosition;
		transform.LookAt (transform.position + direction);
		mPastPosition = transform.position;
	}

	// 自動車　移動完了
	void StartNextTweenCar()
	{
		string motion = string.Empty;

		// 過去の記録が通路だった場合
		if (mPastMotion.Length == 5)
		{
			// After a road the car has reached mNextPoint, so the points shift along by one.
			// Trace: after S1_J1, past is 8 and current is 1, and CONNECT_MAP[1] is {0,6,8}. If
			// index 2 gives 8, that equals past, so index 0 gives 0. The turn path becomes S1J1J0,
			// and after it the road J1_J0.
			mPastPoint = mCurrentPoint;
			mCurrentPoint = mNextPoint;

			// 最終地点だったらポイント振り分け
			if (mCurrentPoint >= 7)
			{
				// Range with int bounds excludes 3, so the car respawns at spawn point 0, 1 or 2
				// and starts over from StartAIObjectCar.
				mGenericPoint = UnityEngine.Random.Range(0,3);
				mTransform.localPosition = StageController.GetGenericPosition(AIObjectType.CAR, mGenericPoint);
				StartAIObjectCar();
				return;
			}
			// 次のポイント
			int connectIndex = UnityEngine.Random.Range (0, 3);
			mNextPoint = CONNECT_MAP [mCurrentPoint] [connectIndex];

			// そして該当ポイントが戻り道なら隣を採用
			if (mNextPoint == mPastPoint)
				mNextPoint = CONNECT_MAP [mCurrentPoint] [((connectIndex + 1) % 3)];
			
			// 現在の状況から分岐を判断
			motion += (mPastPoint >= 7) ? "S" + (mPastPoint - 7) : "J" + mPastPoint;
			motion += "J" + mCurrentPoint;
			motion += (mNextPoint >= 7) ? "E" + (mNextPoint - 7) : "J" + mNextPoint;
		} 
		// 過去の記録が曲がり角だった場合
		else if (mPastMotion.Length == 6)
		{
			// After a turn the car drives the road from its junction to the chosen next point,
			// which is named E plus the end number when it leaves the network.
			motion += "J" + mCurrentPoint;
			motion += "_";
			motion += (mNextPoint >= 7) ? "E" + (mNextPoint - 7) : "J" + mNextPoint;
		}

		mPastMotion = motion;

		iTween.MoveTo(gameObject, iTween.Hash(
			"path", iTweenPath.GetPath(motion),
			"speed", MOTION_SPEED,
			"easetype", iTween.EaseType.easeOutSine,
			"onupdate", "ControlRotateion",
			"oncomplete", "StartNextTweenCar"));
	}

	// ヘリ更新
	void UpdateHelicopter()
	{
		// States: NONE moves straight to STAY. STAY waits over 450 frames. RETURN turns 180 / 90 =
		// 2 degrees a frame about y. FORWARD moves 2.0 / 90, about 0.022, along local z each
		// frame, then goes back to STAY. Each change resets the frame count.
		switch(mAIState)
		{
			// 何もしない
			case AIState.NONE:
			mAIState = AIState.STAY;
			break;

			// ステイ
			case AIState.STAY:
			if (mStateTimeCount <= HELICOPTER_STAY_FRAME)
			{
				break;
			}
			mStateTimeCount = 0;
			mAIState = AIState.RETURN;
			// Flipped every time STAY ends, so successive forward moves alternate between +z and
			// -z and the helicopter shuttles over the same stretch.
			mHelicopterReturn = !mHelicopterReturn;
			break;

			// フォワード
			case AIState.FORWARD:
			Vector3 localPosition = mTransform.localPosition;
			localPosition += HELICOPTER_FOWARD_PERFRAME * (mHelicopterReturn ? -1.0f: 1.0f);
			mTransform.localPosition = localPosition;
			if (mStateTimeCount <= HELICOPTER_FOWARD_FRAME)
			{
				break;
			}
			mStateTimeCount = 0;
			mAIState = AIState.STAY;
			break;

			// リターン
			case AIState.RETURN:
			Vector3 localRotation = mTransform.localRotation.eulerAngles;
			localRotation += HELICOPTER_ROTATE_PERFRAME;
			mTransform.localRotation = Quaternion.Euler(localRotation);
			if (mStateTimeCount < HELICOPTER_ROTATE_FRAME)
			{
				break;
			}
			mStateTimeCount = 0;
			mAIState = AIState.FORWARD;
			break;

		default: break;
		}
	}


}
