/*
 * Drives the city scene through one static instance that Awake sets. Static helpers reach its
 * serialized roots, stop points and junctions, while instance methods move the camera between six
 * child areas named Area_00 to Area_05 or back to the main locator. Start does one of two things:
 * it rebuilds the player's saved areas and one vehicle per owned, unlocked type, or, in the Friend
 * scene, it builds the friend's buildings and schedules police cars according to how long ago that
 * city was accessed. Update eases the camera axis back to identity rotation when asked and handles
 * debug keys. Focus changes rely on a CameraTransporter on the main camera, and SetFocusToArea
 * must run before SetFocusToMain.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ステージコントローラ
/// シーンに紐づく。
/// </summary>
public class StageController : MonoBehaviour {

    /// <summary>
    /// Set in Awake. The static accessors that check it log an error and return null or zero when
    /// no controller has woken yet, while GetAreaControllers dereferences it without a check.
    /// </summary>
    private static StageController mStageController = null;

    public UserController GetUserController()
    {
        return UserInput;
    }


    /// <summary>
    /// Seconds between police car spawns in a friend's city: car i appears after i times this wait,
    /// so three cars arrive at 0, 3 and 6 seconds.
    /// </summary>
    [SerializeField] const int FriendCityAIObjectGenerateWait = 3;
    /// <summary>
    /// Minutes of absence per police car in a friend's city, capped by the next constant: 47
    /// minutes gives 3 cars and 200 minutes gives 10.
    /// </summary>
    [SerializeField] const int FriendCityAIObjectIntervalMinute = 15;
    [SerializeField] const int FriendCityAIObjectMax = 10;

    /// <summary>
    /// メインカメラ
    /// </summary>
    [SerializeField]
    public Transform MainCamera;

    /// <summary>
    /// メインカメラ・ロケータ
    /// </summary>
    [SerializeField]
    public Transform MapMainCameraLocator;

    /// <summary>
    /// カメラ・ロケータ・軸
    /// </summary>
    [SerializeField]
    public Transform CameraLocatorAxis;


    /// <summary>
    /// Set by RotateCameraToHome, and cleared by RotateCameraAround or when Update finishes easing
    /// the axis to identity. It is static so callers without an instance can request the return.
    /// </summary>
    private static bool sIsRotateCameraToHome;
    private static Quaternion sRotateCameraToHome;
    public static bool IsRotateCameraToHome()
    {
        return sIsRotateCameraToHome;
    }

    public static StageController Get()
    {
        return mStageController;
    }

    /// <summary>
    /// Requires the singleton to exist. The result includes every AreaController under the stage,
    /// preset areas too, so callers filter by name.
    /// </summary>
    public static AreaController[] GetAreaControllers()
    {
        return mStageController.GetComponentsInChildren<AreaController>();
    }

    public AreaController GetAreaControler()
    {
        return mCurrentArea;
    }

    public AreaController GetAreaControllerByIndex(int iIndex)
    {
        // The name is zero-padded to two digits, so index 3 looks up child Area_03. There is no
        // range check, and a missing child makes the GetComponent call throw.
        string lAreaName = string.Format("Area_{0:00}", iIndex);
        Transform lArea = this.transform.FindChild(lAreaName);
        return lArea.GetComponent<AreaController>();
    }


    /// <summary>
    /// AIObject用ルート
    /// </summary>
    [SerializeField]
    public Transform AIObjectRoot;

    /// <summary>
    /// ユーザ・インターフェース
    /// </summary>
    [SerializeField]
    public UserController UserInput;

    /// <summary>
    /// 街の環境
    /// </summary>
    [SerializeField]
    public EnvironmentController CityEnvironment;

    /// <summary>
    /// マップ背景のAI用・停止ポイント（車）
    /// </summary>
    [SerializeField]
    public Transform[] GenericPoints_Car;

    /// <summary>
    /// マップ背景のAI用・停止ポイント（ヘリ）
    /// </summary>
    [SerializeField]
    public Transform[] GenericPoints_Helicopter;

    /// <summary>
    /// 交差点コントローラ
    /// </summary>
    [SerializeField]
    public JunctionController[] Junctions;

    //マスターダミーデータ（床、ビル全種、道路）
    private GameObject[] mDummys;

    //現在フォーカスされているグリッド
    private AreaController mCurrentArea;

    //指定のエリアＩＤに対するメインカメラのオフセット値
    private readonly Vector3 CAMERA_PADDING_ORIGIN = new Vector3(0, 21, -30.5f);

    //警察車両ID
    private const int PLICE_CAR_ID = 6;

    //AI用ロケーター＆軸オブジェクト名
    private const string AREA_CAMERA_AXIS = "CameraLocatorAxis";
    private const string AREA_CAMERA_LOCATOR = "CameraLocator";



    /// <summary>
    /// 主要オブジェクト（表示系）および各オブジェクトの初期化を行う
    /// </summary>
    void Awake()
    {
        sIsRotateCameraToHome = false;

        mStageController = this;
        mCurrentArea = null;
    }

    public void MoveCameraToArea(int aAreaIndex)
    {
        // Only six areas exist, indices 0 to 5.
        if ((aAreaIndex < 0) || (Areas.AREA_COUNT <= aAreaIndex))
        {
            Debug.LogError("Invalid Area ID");
            return;
        }

        string lAreaName = string.Format("Area_{0:00}", aAreaIndex);
        Transform lArea = this.transform.FindChild(lAreaName);

        // Resets the locator to the fixed offset and moves the axis onto the area's local
        // position. The camera then sits at that offset from the chosen area, with no animated
        // transport.
        MapMainCameraLocator.localPosition = CAMERA_PADDING_ORIGIN;
        CameraLocatorAxis.localPosition = lArea.localPosition;
    }
    public void SetFocusToArea(int aAreaIndex)
    {
        // The previously focused area is deactivated first, even when the index then fails the
        // range check.
        if (mCurrentArea != null)
        {
            mCurrentArea.SetActive(false);
        }

        if ((aAreaIndex < 0) || (Areas.AREA_COUNT <= aAreaIndex))
        {
            Debug.LogError("Invalid Area ID");
            return;
        }

        string lAreaName = string.Format("Area_{0:00}", aAreaIndex);

        Transform lArea = this.transform.FindChild(lAreaName);
        // Each area child must contain CameraLocatorAxis with a CameraLocator under it; the
        // transporter carries the main camera to that locator.
        Transform lCameraLocator = lArea.FindChild(AREA_CAMERA_AXIS).FindChild(AREA_CAMERA_LOCATOR);

        // メインカメラにエリアを移動
        CameraTransporter lCameraTransporter = MainCamera.GetComponent<CameraTransporter>();
        lCameraTransporter.Transporting(lCameraLocator);

        // The focus is recorded even for a locked area, so SetFocusToMain can deactivate it later.
        // Only unlocked areas are activated and given a cursor and area input.
        mCurrentArea = lArea.GetComponent<AreaController>();

        if (Areas.GetAreaUnLockState(aAreaIndex))
        {
            mCurrentArea.SetActive(true);

            // Area information uses a one-based ID while child names are zero-based, so index 2
            // uses Area_02 and information ID 3.
            AreaInformation lInfo = Areas.GetAreaInformation(aAreaIndex + 1);

            mCurrentArea.SetCursorAt(lInfo.LocatorX, lInfo.LocatorZ);

            mStageController.UserInput.SetAreaUpdate(true);
        }
    }

    public void SetFocusToMain()
    {
        // Dereferences the current area without a null check, so SetFocusToArea must have run at
        // least once before this.
        mCurrentArea.SetActive(false);

        // メインカメラにメインを移動
        CameraTransporter lCameraTransporter = MainCamera.GetComponent<CameraTransporter>();
        lCameraTransporter.Transporting(MapMainCameraLocator);

        mStageController.UserInput.SetAreaUpdate(false);
    }

    public bool IsFocusChanging()
    {
        var lCameraTransporter = MainCamera.GetComponent<CameraTransporter>();
        // An enabled transporter is read as a camera move still in progress.
        return lCameraTransporter.enabled;
    }

    /// <summary>
    /// AIObjectの生成を行う
    /// </summary>
    /// <param name="aAIObjectID">AIObjectID</param>
    public void GenerateAIObject(int aAIObjectID, int aPositionIndex)
    {
        Transform lRefPrefab = AIObjects.GetAIObjectResource<Transform>(aAIObjectID);

        // The clone's scale is copied from the prefab explicitly, and setup then receives the
        // object's data and its stop point index.
        Transform lInstance = Instantiate(lRefPrefab) as Transform;
        lInstance.localScale = lRefPrefab.localScale;

        var lController = lInstance.GetComponent<AIObjectController>();

        lController.Setup(AIObjects.GetAIObject(aAIObjectID), aPositionIndex);

        // COLLIDER
        lInstance.GetChild(0).gameObject.AddComponent<BoxCollider>();

        // 剛体
        lInstance.GetChild(0).gameObject.AddComponent<Rigidbody>();
        // The collider and rigidbody go on the first child, so every AI prefab needs at least one
        // child. Gravity is off and position and rotation are frozen, so physics provides
        // collisions without moving the object.
        Rigidbody body = lInstance.GetComponentInChildren<Rigidbody>();
        body.useGravity = false;
        body.isKinematic = false;
        body.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezePositionY;
    }

    public static Transform GetAIObjectRoot()
    {
        if (mStageController == null)
        {
            Debug.LogError("StageController Not Exist");
            return null;
        }

        return mStageController.AIObjectRoot;
    }

    public static Vector3 GetGenericPosition(AIObjectType iAIType, int aPositionIndex)
    {
        if (mStageController == null)
        {
            Debug.LogError("StageController Not Exist");
            return Vector3.zero;
        }

        // Stays zero for HUMAN, for a type the switch does not handle, or for an index outside the
        // matching array.
        Vector3 lPosition = Vector3.zero;

        switch (iAIType)
        {
            case AIObjectType.CAR:
                {
                    if ((0 <= aPositionIndex) && (aPositionIndex < mStageController.GenericPoints_Car.Length))
                    {
                        lPosition = mStageController.GenericPoints_Car[aPositionIndex].localPosition;
                    }
                    break;
                }
            case AIObjectType.HELICOPTER:
                {
                    if ((0 <= aPositionIndex) && (aPositionIndex < mStageController.GenericPoints_Helicopter.Length))
                    {
                        lPosition = mStageController.GenericPoints_Helicopter[aPositionIndex].localPosition;
                    }
                    break;
                }
            case AIObjectType.HUMAN:
                break;
        }

        // ポイント箱置き忘れ対策
        if (lPosition == Vector3.zero)
        {
            // A zero result is treated as a missing stop point, so a point placed exactly at the
            // origin is also reported.
            Debug.LogError("Position not found");
        }

        return lPosition;
    }

    public static JunctionController[] GetJunctions()
    {
        if (mStageController == null)
        {
            Debug.LogError("StageController Not Exist");
            return null;
        }

        return mStageController.Junctions;
    }


    /// <summary>
    /// エリアにフォーカスする
    /// </summary>
    /// <param name="iEnable">trueでエリアモード。falseで、フリック回転モード</param>
    public static void SetAreaFocusMode(bool iEnable)
    {
        if (mStageController == null)
        {
            Debug.LogError("StageController Not Exist");
            return;
        }

        mStageController.UserInput.SetAreaUpdate(iEnable);
    }

    /// <summary>
    /// カメラを中心点に戻す
    /// </summary>
    public static void RotateCameraToHome()
    {
        // Only raises the flag; Update then eases the camera axis toward identity each frame.
        sIsRotateCameraToHome = true;
    }

    /// <summary>
    /// 初回起動処理
    /// </summary>
    void Start()
    {
        SwitchPresetBuilding();

        // The Friend branch builds another user's city from downloaded data, and the other branch
        // restores the player's own saved city.
        if (SceneManager.GetLoadSceneName() == "Friend")
        {
            //フレンドのデータを読み込む
            StartForFriendScene();
        }
        else
        {
            //データをロードしながら起動時のフラグ設定を一度だけ回して地形を生成する
            AreaController[] lAreaControllers = GetAreaControllers();
            foreach (AreaController lAreaController in lAreaControllers)
            {
                // Areas whose name ends in Preset are neither loaded nor built.
                if (lAreaController.transform.name.EndsWith("Preset"))
                {
                    // プリセットは生成しない
                    continue;
                }

                // State must be loaded before buildings are instantiated from it.
                lAreaController.LoadAreaBuildingState();
                lAreaController.InstantiateAreaBuildings();
            }

            //環境生成
            CityEnvironment.UpdateEnvironment();

            // 保有しているAIを生成
            for (int i = 1; i <= AIObjects.GetAIObjectCount(); ++i)
            {
                // IDs run from 1 to the count inclusive. Each unlocked type with a nonzero owned
                // count gets exactly one instance, whatever the count, at stop point 0, 1 or 2,
                // because the integer Random.Range excludes its upper bound.
                AIObject loAIObject = AIObjects.GetAIObject(i);
                if (!loAIObject.IsUnlocked())
                {
                    continue;
                }

                if (loAIObject.GetHaveCount() == 0)
                {
                    continue;
                }

                GenerateAIObject(i, Random.Range(0, 3));
            }
        }
    }

    public void UpdateAIObjectStatus()
    {
        Transform lRoot = transform.FindChild("AIObjectRoot");
        // Everything below the AIObjectRoot child is destroyed. Destroy takes effect at
        // the end of the frame, so the regenerated objects briefly coexist with the old ones.
        Transform[] lAIObjects = lRoot.GetComponentsInChildren<Transform>();
        for (int i = 0; i < lAIObjects.Length; ++i)
        {
            if (lAIObjects[i] != lRoot)
            {
                Destroy(lAIObjects[i].gameObject);
            }
        }

        // 保有しているAIを生成
        for (int i = 1; i <= AIObjects.GetAIObjectCount(); ++i)
        {
            // Same filter and placement as in Start.
            AIObject loAIObject = AIObjects.GetAIObject(i);
            if (!loAIObject.IsUnlocked())
            {
                continue;
            }

            if (loAIObject.GetHaveCount() == 0)
            {
                continue;
            }

            GenerateAIObject(i, Random.Range(0, 3));
        }
    }

    /// <summary>
    /// フレンドビーム時用の起動最初期処理
    /// </summary>
    void StartForFriendScene()
    {
        //建物情報を設定
        CityData lCityData = CommunicationManager.GetCityData();
        // Without city data no buildings are built, but police cars and friend mode are still set
        // up.
        if(lCityData != null)
        {
            BuildingState[][] lStatus = lCityData.GetBuildingStatus();
            AreaController[] lAreaControllers = GetAreaControllers();
            foreach (AreaController lAreaController in lAreaControllers)
            {
                // Preset areas are not built, as in the player's own city.
                if (lAreaController.transform.name.EndsWith("Preset"))
                {
                    continue;
                }

                // The area index comes from the child's name, so Area_04 reads slot 4 of the
                // status array; every other area child must follow that naming.
                int lAreaID = int.Parse(lAreaController.name.Replace("Area_", string.Empty));
                lAreaController.LoadAreaBuildingState(lStatus[lAreaID]);
                lAreaController.InstantiateAreaBuildings();
            }
        }

        #region AIObject生成
        Debug.Log(CommunicationManager.GetLoadedUserCode());
        // The count depends on the time since the friend's city was last accessed.
        int lFriendCityAIObjectCount = GetFriendCityAIObjectCount(CommunicationManager.GetLoadedUserCode());

        for (int i = 0; i < lFriendCityAIObjectCount; ++i)
        {
            // Each car gets its own coroutine, so all spawns are scheduled at once and fire at 0,
            // 3, 6 seconds and so on.
            RequestNextAIObject(i * FriendCityAIObjectGenerateWait);
        }
        #endregion AIObject生成

        UserInput.SetFriendMode(true);

    }

    /// <summary>
    /// 知り合いの街用モードのAIObject数を算出する。
    /// </summary>
    /// <param name="iUserCD"></param>
    /// <returns></returns>
    int GetFriendCityAIObjectCount(string iUserCD)
    {
        System.DateTime lAccessTime = AccessTimeManager.GetAccessTime(iUserCD);
        System.TimeSpan lTimeSpan = System.DateTime.Now - lAccessTime;
        // Truncated to whole minutes. A future access time gives a zero or negative count, so the
        // spawn loop then runs no times.
        int lMinute = (int)lTimeSpan.TotalMinutes;

        return Mathf.Min(FriendCityAIObjectMax, lMinute / FriendCityAIObjectIntervalMinute);
    }

    /// <summary>
    /// aWaitTime秒後AIObjectを配置します
    /// </summary>
    /// <param name="aWaitTime"></param>
    public void RequestNextAIObject(int aWaitTime)
    {
        StartCoroutine(RequestNextAIObjectInner(aWaitTime));
    }
    IEnumerator RequestNextAIObjectInner(int aWaitTime)
    {
        yield return new WaitForSeconds(aWaitTime);

        // After the wait, a police car is spawned at a random stop point from 0 to 2.
        GenerateAIObject(PLICE_CAR_ID, Random.Range(0, 3));
    }

    public void SwitchPresetBuilding()
    {
    }

    /// <summary>
    /// カメラを回転させる
    /// この回転は終了処理などなしに無限に回る
    /// </summary>
    /// <param name="iDegree"></param>
    public void RotateCameraAround(float iDegree)
    {
        // Manual rotation cancels any pending return to home.
        sIsRotateCameraToHome = false;

        GamePhase loGamePhase = GamePhase.MAP3D_STAGE;

        switch (loGamePhase)
        {
            case GamePhase.MAP3D_STAGE:
                {
                    // The amount is added to the axis's Y Euler angle, which Quaternion.Euler
                    // reads as degrees. There is no bound, so repeated calls keep turning.
                    Vector3 lEulerAngle = CameraLocatorAxis.localRotation.eulerAngles;
                    lEulerAngle += new Vector3(0, iDegree, 0);
                    CameraLocatorAxis.localRotation = Quaternion.Euler(lEulerAngle);
                }
                break;
            case GamePhase.MAP3D_AREA:
                mCurrentArea.RotateCameraAround(iDegree);
                break;
        }
    }

    void Update()
    {
        if (sIsRotateCameraToHome)
        {
            // The factor is 3 times the frame time, so at 30 frames per second about a tenth of
            // the remaining rotation is covered each frame, and the motion slows as it nears home.
            CameraLocatorAxis.localRotation = Quaternion.Lerp(
                CameraLocatorAxis.localRotation,
                Quaternion.identity,
                3f * Time.deltaTime);

            // The flag clears only when the measured angle reaches exactly zero.
            if (Quaternion.Angle(CameraLocatorAxis.localRotation, Quaternion.identity) == 0)
            {
                sIsRotateCameraToHome = false;
            }
        }

        // DEBUG

        #region マップ状態出力
        if (Input.GetKeyDown(KeyCode.A))
        {
            // Key A prints each area's map state and key B dumps building states; neither is
            // limited to particular builds.
            __DebugPrintMapStates();
        }
        #endregion

        #region ビルデータ出力
        if (Input.GetKeyDown(KeyCode.B))
        {
            __DebugDumpBuildingStates();
        }
        #endregion
        // DEBUG
    }


    #region デバッグ用
    public void __DebugDumpBuildingStates()
    {
        // Walks all six areas by index, so every child from Area_00 to Area_05 must exist.
        for (int i = 0; i < Areas.AREA_COUNT; ++i)
        {
            GetAreaControllerByIndex(i).__DebugDumpBuildingStatus();
        }
    }
    public void __DebugPrintMapStates()
    {
        for (int i = 0; i < Areas.AREA_COUNT; ++i)
        {
            GetAreaControllerByIndex(i).__DebugPrintMapState();
        }
    }
    #endregion
}
