/*
 * Manages one area's building grid and its visuals. A width-by-length int grid maps each cell to a
 * slot in the area's BuildingState array, or -1 when the cell is blank. Awake fills the grid with
 * blanks and disables the component. LoadAreaBuildingState then supplies the slot array, and
 * InstantiateAreaBuildings (or its coroutine form) spawns the stored buildings and stamps their
 * footprints into the grid. SetActive(true) creates the cursor and ground chips. SelectGrid,
 * SetCursorAt and SetSelectBuilding move a cursor and a held building, and PutCurrentBuilding and
 * TrashBuilding write or clear grid cells and recolour the chips.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// エリアの展開（グリッドとか）や見渡し回転の制御クラス
public class AreaController : MonoBehaviour
{
	// カーソルの大きさのデフォルト
    private const float CURSOR_SIZE_Y = 10.0f;
	// グリッドの状態が空のとき
	private const int   GRID_BLANK = -1;
	// グリッドの個数
	private const int   GRID_COUNT = 20;
	// グリッドの大きさ
	private const float GRID_SIZE  = 1.0f;
	// 小さい建築物の大きさ
	private const int   SMALL_BUILDING_SIZE = 4;
	// 建築物の最大数
	private const int   BUILDING_MAX = 100;
	// 建築物がドラッグ状態のときの高さ
	private const float OBJECT_WAITSTATE_HEIGHT = 4.0f;
	// 建築物の設置状態決定中の高さ
	private const float OBJECT_DECIDESTATE_HEIGHT = 0.0f;
	// グリッドの高さ
	private const float GRID_HEIGHT = 0.15f;
	// グリッドカーソルのリソース
	private const string GRID_CURSOR_PUT_RESOURCE  = "Objects/UI/Grid_StatePut";
	// グリッドカーソルのリソース
	private const string GRID_CURSOR_TRASH_RESOURCE = "Objects/UI/Grid_StateTrash";
	// グリッドパネルのリソース
	private const string GRID_BASE_PANEL_RESOURCE   = "Objects/UI/Grid_BasePanel";
	// グリッドパネルのスケール
	private readonly Vector3 ONE_GRIDPANEL_SCALE = new Vector3(GRID_SIZE, 0.2f, GRID_SIZE);
	
	// カメラを注視点中心に回転させるためのLocatorの親となる Axis
	public Transform CameraLocatorAxis;
	
	// カメラをどこに置くかの、基準点
	public Transform CameraLocator;
	
	// Area のマッピング情報
	public AreaMapping Mapping;

	// 建築物を設置する際、地面のグリッドの見た目となるリソース
	public Transform BasePanelResource;
	
	// 建築物の建設リソース
	public Transform UnderconstructionResource;
	
	// 建物の1グリッドパネルのデフォルト表示マテリアル
	public Material DefaultColliderMaterial;
	
	// 建物の1グリッドパネルが使用されている時の表示マテリアル
	public Material UsedColliderMaterial;
	
	// 建物の設置のとき使われる静的なid
    private static int sBuildingID = 0;

	// 建築物を手に持っているか
	private bool mHasBuilding       = false;
	// エリアの構築が準備された？
	private bool mIsSetup           = false;
	// エリアが解放された？
	private bool mIsUnlocked        = false;
	// グリッド選択カーソルのパネル
	private Transform mGridCursor   = null;
	// カーソルの幅
	private int mCursorSizeW   	    = 0;
	// カーソルの奥行き
	private int mCursorSizeL   	    = 0;
	// カーソルが選択しているグリッドの座標
	private int mCursorPositionW    = 0;
	// カーソルが選択しているグリッドの座標
	private int mCursorPositionL    = 0;
	// 置いている建築物の向き
	private Direction mCursorDirection = Direction.NORTH;
	// 選択中の建築物
	private Building mCurrentBuilding = null;
	// おいてる建築物
	private Transform mBuildingObject = null;
	// 自分の座標
	private Transform mTransform = null;
	// グリッド情報
	private int[,] mGridLocateState;
	// エリアの建築物の情報
	private BuildingState[] mAreaBuildings;
		
	// 起動時
    void Awake()
    {
		mCursorPositionL = 0;
		mCursorPositionW = 0;
		mCursorSizeW = 1;
		mCursorSizeL = 1;
		mCursorDirection = Direction.NORTH;
		mCurrentBuilding = null;
		mTransform = transform;
		// The child named CameraLocatorAxis replaces whatever the inspector assigned, so
		// RotateCameraAround always turns this child.
		CameraLocatorAxis = mTransform.FindChild("CameraLocatorAxis");
		
		// エリアのマッピング情報がnullなときはエラー
        if(Mapping == null) {
			Debug.LogError("AreaController#Awake Failed AreaMapping is null");
			return;
		}
		
		// グリッド情報を作る
		mGridLocateState = new int[Mapping.AreaWidth, Mapping.AreaLength];
		// A new int array is all zeros, which would read as slot 0. Every cell is therefore set to
		// GRID_BLANK (-1) before any building is stamped in.
		for(int w = 0; w < Mapping.AreaWidth; w++) {
			for(int l = 0; l < Mapping.AreaLength; l++) {
				mGridLocateState[w, l] = GRID_BLANK;
			}
		}
		
		// The component starts disabled, so the first SetActive(true) gets past its "already in
		// that state" check, and Update runs only while the area is active.
		base.enabled = false;
    }
	
	// エリアの情報をセットする
	public void LoadAreaBuildingState()
	{
		// The name must follow "Area_XX". Substring(5, 2) takes the two digits after "Area_", so
		// "Area_03" gives 3. For indexes outside 0 to AREA_COUNT-1, Areas.GetAreaBuildings returns
		// null.
		int index = int.Parse(this.name.Substring(5, 2));//Area_XX
		mAreaBuildings = Areas.GetAreaBuildings(index);
		mIsSetup = true;
	}
	
	/// <summary>
	/// This overload takes the slot array directly instead of parsing the object name.
	/// </summary>
	public void LoadAreaBuildingState(BuildingState[] iBuildings)
	{
		// Only the array reference is stored, so PutCurrentBuilding and TrashBuilding write
		// straight into the caller's array.
		mAreaBuildings = iBuildings;
		mIsSetup = true;
	}
	
	public void InstantiateAreaBuildings()
	{
        if (!mIsSetup) {
            Debug.LogError("Area not setup yet.");
            return;
        }
		// Skips null slots and zero building IDs, so buildings after a gap are instantiated too.
		for(int i = 0; i < mAreaBuildings.Length; i++) {
			if(mAreaBuildings[i] == null || mAreaBuildings[i].mBuildingID == 0) {
				continue;
			}
			// Passing i means the grid cells store this slot index, which later lookups use to
			// reach mAreaBuildings.
			BuildingByData(i, mAreaBuildings[i]);	
		}
	}
	
	/// <summary>
	/// Places one building per frame; like the synchronous version it skips empty slots.
	/// </summary>
	public IEnumerator InstantiateAreaBuildingsAsync()
	{
        if (!mIsSetup) {
            Debug.LogError("Area not setup yet.");
            yield break;
        }
		int index = 0;
		while(index < mAreaBuildings.Length) {
			if(mAreaBuildings[index] != null && mAreaBuildings[index].mBuildingID != 0) {
				BuildingByData(index, mAreaBuildings[index]);
			}
			// The yield also runs for empty slots, so an array of N slots always takes N frames to
			// finish.
			yield return null;
			
			index++;
		}
	}
	
	public Transform GetCameraLocator()
	{
		// Looks the locator up by child path on each call rather than using the CameraLocator
		// field.
		return mTransform.FindChild("CameraLocatorAxis").FindChild("CameraLocator");
	}
	
	// 建築物を置く処理
	private void BuildingByData(int iIndex, BuildingState iState)
	{
		// 建設物の実体化と、グリッドへの反映
		int w = Buildings.GetBuilding(iState.mBuildingID).Width;
		// The footprint is the definition's Width by Length. It marks cells from (mPositionW,
		// mPositionL) up to, but not including, (mPositionW + w, mPositionL + l) with the slot
		// index.
		int l = Buildings.GetBuilding(iState.mBuildingID).Length;
		for(int i = 0; i < w; i++) {
			for(int j = 0; j < l; j++) {
				mGridLocateState[i + iState.mPositionW, j + iState.mPositionL] = iIndex;
			}
		}
		Transform building = iState.InstantiateAndStore();
		// Child 0 is treated as the pickable model and is given a BoxCollider if it has none.
		GameObject buildingObject = building.GetChild(0).gameObject;
	    if(buildingObject.GetComponent<BoxCollider>() == null) {
    		buildingObject.AddComponent<BoxCollider>();
	    }
		// Setting name through the component renames the child object, for example to
		// "PutBuilding_7" for slot 7 (no padding).
		buildingObject.GetComponent<BoxCollider>().name = "PutBuilding_" + iIndex;
		building.parent = mTransform;
		// Centres the building on its footprint. Position W = 2 with width 3 gives x = 2 + 1.5 =
		// 3.5. z is negated, so grid length runs along -Z.
		float x = iState.mPositionW * GRID_SIZE + w / 2.0f;
		float z = iState.mPositionL * GRID_SIZE + l / 2.0f;
		Vector3 buildingPosition = new Vector3(x, 0.0f, -z);
		// Each step of the Direction value adds 90° around Y.
		building.localRotation = Quaternion.Euler(new Vector3(0.0f, (int)iState.mDirection * 90.0f, 0.0f));
		building.localPosition = buildingPosition;
		
		// A building still under construction gets a construction object at the same local
		// position and parent, set up with the remaining seconds from GetLastSeconds.
		if(iState.GetIsBuilding()) {
			Vector3 localPosition = building.localPosition;

			// 建設中を建設
			Transform parentTransform = building.parent;
			Transform underconstructionObject = (Transform)Instantiate(UnderconstructionResource);
			underconstructionObject.name = building.name;
			BuildingUnderConstruction control = underconstructionObject.GetComponent<BuildingUnderConstruction>();
			control.Setup(iState.GetLastSeconds(), iState, Buildings.GetBuilding(iState.mBuildingID).Type);
			underconstructionObject.parent = parentTransform;
			underconstructionObject.localScale = Vector3.one;
			underconstructionObject.localPosition = localPosition;
		}
	}
	
	// エリアのアクティブ状態セット
	public void SetActive(bool iActive)
	{
		// Without mapping data the area is forced off and nothing is created.
		if(Mapping == null) {
			Debug.LogError(name + " not set AreaMapping");
			enabled = false;
			return;
		}
		
		// Repeating the current state does nothing, so the cursor and chips are never created
		// twice.
		if(enabled == iActive) {
			return;
		}
		
		enabled = iActive;
		
		if(iActive) {
			Transform cursorResource = (Transform)Resources.Load(GRID_CURSOR_PUT_RESOURCE, typeof(Transform));
			mGridCursor = (Transform)Instantiate(cursorResource);
			mGridCursor.parent = mTransform;
			mGridCursor.localScale = Vector3.one;
			mGridCursor.localPosition = Vector3.zero;
			
			// Chips come from the current grid. The cursor keeps its last stored size, which is
			// 1×1 after Awake.
			MakeGroundChipCollider();
			UpdateCursor(mCursorSizeW, mCursorSizeL);
			
			// This path removes "Area_" and parses the rest, so "Area_03" gives 3. That index is
			// used to read the unlock flag, which SetSelectBuilding checks.
			int index = int.Parse(this.name.Replace("Area_", string.Empty));
			mIsUnlocked = Areas.GetAreaUnLockState(index);
		}
		else {
			// エリアのクローズ時に行う処理
			
			// 建築物を含む個別のオブジェクトを消す
			mCurrentBuilding = null;
			// The held building is discarded on close, but placed buildings stay.
			mHasBuilding = false;
			if(mGridCursor != null) {
				Destroy(mGridCursor.gameObject);
			}
			if(mBuildingObject != null) {
				Destroy(mBuildingObject.gameObject);
			}
			
			// 地面のグリッドの見た目を消す
			Transform[] children = GetComponentsInChildren<Transform>();
			int size = children.Length;
			for(int i = 0; i < size; i++) {
				if(children[i].name.StartsWith("Chip_")) {
					Destroy(children[i].gameObject);
				}
			}
		}
	}
	
	//-------------------------------------------------
	// 地面のグリッドのコライダを作る
	private void MakeGroundChipCollider()
	{
		if(Mapping != null) {
			int length = Mapping.AreaLength;
			int width  = Mapping.AreaWidth;
			for(int l = 0; l < length; l++) {
				for(int w = 0; w < width; w++) {
					// Sites is flattened with index l * width + w. With width 5, cell (w = 2, l =
					// 3) reads Sites[17]. Only cells that are sites get a chip.
					if(Mapping.Sites[l * width + w]) {
						Transform cursorPanel = (Transform)Instantiate(BasePanelResource);
						cursorPanel.parent = mTransform;
						cursorPanel.localScale = ONE_GRIDPANEL_SCALE;
						cursorPanel.localRotation = Quaternion.identity;
						// Two-digit names such as "Chip_02_03" are how UpdateGroundChipCollider
						// finds each chip again.
						cursorPanel.name = string.Format("Chip_{0:00}_{1:00}", w, l);
						float x = w + GRID_SIZE / 2.0f;
						float z = l + GRID_SIZE / 2.0f;
						cursorPanel.gameObject.AddComponent<BoxCollider>();
						cursorPanel.gameObject.layer = Game.LAYER_GROUND;
						cursorPanel.localPosition = new Vector3(x, 0.3f, -z);
						Transform child = cursorPanel.GetChild(0);
						// The starting colour depends only on whether the cell holds a slot index.
						// Unlike the update pass, moving buildings are not treated as free here.
						child.renderer.material = DefaultColliderMaterial;
						if(mGridLocateState[w, l] != GRID_BLANK) {
							child.renderer.material = UsedColliderMaterial;
						}
					}
				}
			}
		}
	}
	
	//-------------------------------------------------
	// 地面のグリッドのコライダの状態を更新する
	public void UpdateGroundChipCollider()
	{
		// Chips exist only while the area is active, so the lookup by name below needs this guard.
		if(!enabled) {
			return;
		}
		
		if(Mapping != null) {
			// マッピング情報とグリッド使用状況を突き合わせて、状態を更新する。
			int length = Mapping.AreaLength;
			int width  = Mapping.AreaWidth;
			for(int l = 0; l < length; l++) {
				for(int w = 0; w < width; w++) {
					if(Mapping.Sites[l * width + w]) {
						string chipName = string.Format("Chip_{0:00}_{1:00}", w, l);
						Transform cursorPanel = mTransform.FindChild(chipName);
						Transform child = cursorPanel.GetChild(0);
						if(mGridLocateState[w, l] != GRID_BLANK) {
							// A cell owned by a moving building is coloured as free. This matches
							// CanPutCurrentBuilding, which allows placement over it.
							BuildingState buildingState = mAreaBuildings[mGridLocateState[w, l]];
							// バグ回避：Nullチェック
							if(buildingState == null || buildingState.IsMoving()) {
								child.renderer.material = DefaultColliderMaterial;
							}
							else {
								child.renderer.material = UsedColliderMaterial;
							}
						}
						else {
							child.renderer.material = DefaultColliderMaterial;
						}
					}
				}
			}
		}
	}
	
	//-------------------------------------------
void Update()
	{
		// Debug keys: B dumps every slot and A prints the grid, checked each frame while enabled.
		if(Input.GetKeyDown(KeyCode.B)) {
			__DebugDumpBuildingStatus();
		}
		if(Input.GetKeyDown(KeyCode.A)) {
			__DebugPrintMapState();
		}
	}
	
	//-------------------------------------------
	// エリアを回転させるには、axisを回転させるのです
	public void RotateCameraAround(float iDegree)
	{
		// The current angles are read back and only Y is changed. Going from 350° by +20 gives
		// 370°, which Quaternion.Euler treats the same as 10°.
		Vector3 eulerAngle = CameraLocatorAxis.localRotation.eulerAngles;
		// The argument is added to Euler angles, which Unity reads in degrees.
		eulerAngle = eulerAngle + new Vector3(0,iDegree,0);
		CameraLocatorAxis.localRotation = Quaternion.Euler(eulerAngle);
	}


	//-------------------------------------------------
    // カーソルの大きさを更新する
	public void UpdateCursor(int iCursorSizeW, int iCursorSizeL)
	{
		if(mGridCursor == null) {
			Debug.LogError("Cursor Not Found!!!");
			return;
		}
		
		// The size is stored first because SetCursorAt centres the cursor using it.
		mCursorSizeW = iCursorSizeW;
		mCursorSizeL = iCursorSizeL;
	
		// Only X and Z follow the footprint. The height scale stays at CURSOR_SIZE_Y.
		Vector3 cursorScale = new Vector3((float)iCursorSizeW, CURSOR_SIZE_Y, (float)iCursorSizeL);
		mGridCursor.localScale = cursorScale;
		
		SetCursorAt(mCursorPositionW, mCursorPositionL);
	}
	
	//-------------------------------------------------
    // カーソルの位置を更新する
	public void SetCursorAt(int iIndexW, int iIndexL)
	{
		if(mGridCursor == null) {
			Debug.LogError("Cursor Not Found!!!");
			return;
		}
		
		mCursorPositionW = iIndexW;
		mCursorPositionL = iIndexL;

		// カーソルの位置をセットする時、
		// カーソルの大きさによって行う微調整
		float x = mCursorPositionW + mCursorSizeW / 2.0f;
		float z = mCursorPositionL + mCursorSizeL / 2.0f;
		Vector3 cursorPosition = new Vector3(x, GRID_HEIGHT, -z);
		mGridCursor.localPosition = cursorPosition;
		
		// Keeps any held building moving with the cursor.
		BuildingFollowCursor();
	}
	
	//-------------------------------------------------
	// グリッドを選択するメソッド
	public void SelectGrid(int iIndexW, int iIndexL)
	{
		if(mGridCursor == null) {
			return;
		}
		
		// 置くか、壊すかの違いで選択されるグリッドも異なる
		if(mHasBuilding) {
			// 建築物を持っているときはカーソルを移動するだけ
			SetCursorAt(iIndexW, iIndexL);
		}
		else {
			// 選択したグリッドに建築物があれば、その建築物全体を選択する
			int  width = 1;
			int length = 1;
			
			BuildingState buildingState = GetBuildingStateOnGrid(iIndexW, iIndexL);
			if(buildingState != null) {
				iIndexW = buildingState.mPositionW;
				iIndexL = buildingState.mPositionL;
				Building building = Buildings.GetBuilding(buildingState.mBuildingID);
				width  = building.Width;
				length = building.Length;
			}
			// Clicking cell (5, 5) of a 2×2 building at (4, 4) moves the cursor to (4, 4) with
			// size 2×2. UpdateCursor then places it through SetCursorAt.
			mCursorPositionW = iIndexW;
			mCursorPositionL = iIndexL;
			UpdateCursor(width, length);
		}
	}
	
	//-------------------------------------------------
	// グリッド情報の取得をしてみた
	public BuildingState GetBuildingStateOnGrid(int iPositionW, int iPositionL)
	{
		// エリア外のグリッドならnull
		if(Mapping.AreaWidth <= iPositionW) {
			return null;
		}
		
		if(Mapping.AreaLength <= iPositionL) {
			return null;
		}
		
		int index = mGridLocateState[iPositionW, iPositionL];
		if(index == GRID_BLANK) {
			return null;
		}
		
		return mAreaBuildings[index];
	}
	
	// カーソルのあったグリッドの情報を返す処理って事
	public BuildingState GetBuildingStateOnCursor() {
		return GetBuildingStateOnGrid(mCursorPositionW, mCursorPositionL);
	}
	
	// カーソルのあったグリッドの情報のコピーを返す
	public BuildingState GetBuildingStateCopyOnCursor() {
		BuildingState state = GetBuildingStateOnCursor();
		// Hands out Clone() of the stored state instead of the state itself, or null when the
		// cursor cell is empty.
		return (state != null) ? state.Clone() : null;
	}
	
	//-------------------------------------------------
	// カーソルのあるグリッドの建築物を返す
	public GameObject GetBuildingOnCursor()
	{
		// 今、手に建築物持ってなくて、
		// しかも、建築物のドラッグ中でないとき、
		if(mHasBuilding) {
			return null;
		}
		if(mCurrentBuilding != null)
		{
			return null;
		}
		// その時、カーソルの場所から建築物を持ち出してみることです
		int number = mGridLocateState[mCursorPositionW, mCursorPositionL];
		GameObject building = null;
		// －１じゃないときは建築物がそこにある
		if(number != GRID_BLANK) {
			building = GetBuildingFromBuildingStates(number);
		}
		return building;
	}

	//-------------------------------------------------
	// カーソルの場所から建築物を持ち出してゴミ箱に直接突っ込む
	public void TrashBuildingOnCursor()
	{
		// 今、手に建築物持ってなくて、
		// しかも、建築物のドラッグ中でないとき、
		if(mHasBuilding) {
			return;
		}
		if(mCurrentBuilding != null)
		{
			return;
		}
		// TrashBuilding finds the slot by comparing this GameObject against each slot's mBuilding.
		GameObject buildingObject = GetBuildingOnCursor();
		if(buildingObject != null) {
			TrashBuilding(buildingObject);
		}
	}

	//-------------------------------------------------
	// 置く建築物のBuildingIDをセットする
	public void SetSelectBuilding(int iBuildingID)
	{
		// エリアがアンロックされた時だけ選択、処理を行うべき
		if(!mIsUnlocked) {
			return;
		}
		
		// 建築物がない場合のカーソルの大きさ
		int width = 1;
		int length = 1;
		
		// 置く建築物の情報を後で使うためセットしておく
		mCurrentBuilding = Buildings.GetBuilding(iBuildingID);	
		if(mCurrentBuilding != null) {
			mHasBuilding = true;
			width  = mCurrentBuilding.Width;
			length = mCurrentBuilding.Length;
		}
		else {
			mHasBuilding = false;
		}
		// The old held object is destroyed before the new one is made. UpdateCursor then resizes
		// the cursor and repositions the object.
		MakeCurrentBuilding();
		UpdateCursor(width, length);
		BuildingFollowCursor();
	}
	
	//-------------------------------------------------
	// 建築を実体化する
	private void MakeCurrentBuilding()
	{
		// Runs even when deselecting, so choosing an unknown ID clears any previously held object.
		if(mBuildingObject != null) {
			Destroy(mBuildingObject.gameObject);
		}
		if(!mHasBuilding) {
			return;
		}
		
		Transform resource = Buildings.GetBuildingResource<Transform>(mCurrentBuilding);
		mBuildingObject = (Transform)Instantiate(resource);
		
		mBuildingObject.GetChild(0).gameObject.AddComponent<BoxCollider>();
		// The model is named after the slot it would take if put down now. For example, if slot 3
		// is the first empty slot, the name is "PutBuilding_3".
		mBuildingObject.GetChild(0).gameObject.GetComponent<BoxCollider>().name = "PutBuilding_" + GetEmptyIndex();
		mBuildingObject.parent = mTransform;
		// This uses the cursor size from before UpdateCursor runs in SetSelectBuilding. The
		// follow-up positioning there then corrects it to the new footprint.
		float x = mCursorPositionW * GRID_SIZE + mCursorSizeW / 2.0f;
		float z = mCursorPositionL * GRID_SIZE + mCursorSizeL / 2.0f;
		// A held building hovers at OBJECT_WAITSTATE_HEIGHT (4) above the grid.
		Vector3 buildingPosition = new Vector3(x, OBJECT_WAITSTATE_HEIGHT, -z);
		mBuildingObject.localPosition = buildingPosition;
	}
	
	//-------------------------------------------------
	// 現在置こうとしている建築物の実体を動かす メソッドです
	// ほぼそのままカーソルに付随して動きます
	private void BuildingFollowCursor()
	{
		// 置くか、置かないかで状態は異なる
		if(!mHasBuilding) {
			return;
		}
		
		// 存在しないはずの場合にエラーを吐く
		if(mBuildingObject == null) {
			Debug.LogError("mHasBuilding(bool) and mBuildingObject(GameObject) are contradictory !!!");
			return;
		}
		
		// 実体を表示するorカーソルに連動して動かす
		float x = mCursorPositionW * GRID_SIZE + mCursorSizeW / 2.0f;
		float z = mCursorPositionL * GRID_SIZE + mCursorSizeL / 2.0f;
		Vector3 buildingPosition = new Vector3(x, OBJECT_WAITSTATE_HEIGHT, -z);
		mBuildingObject.localPosition = buildingPosition;
	}
	
	//-------------------------------------------------
	// 回転角度をセットする
	public void BuildingRotate(Direction iDirection)
	{
		if(!mHasBuilding) {
			return;
		}
		
		if(mBuildingObject == null) {
			return;
		}
		
		// The stored direction goes into the BuildingState on placement. The cursor footprint is
		// not swapped by rotation.
		mCursorDirection = iDirection;
		mBuildingObject.localRotation = Quaternion.Euler(new Vector3(0.0f, (int)iDirection * 90.0f, 0.0f));
	}
	

	//-------------------------------------------------
	// 建築物がエリアより大きいかを返す
	public bool IsHugeBuildingToArea()
	{
		if(mCurrentBuilding == null) {
			return false;
		}
		
		// Compares the unrotated Length and Width against the area's dimensions.
		if(Mapping.AreaLength < mCurrentBuilding.Length) {
			return true; // huge
		}

		if(Mapping.AreaWidth  < mCurrentBuilding.Width) {
			return true; // huge
		}		
		return false;	// ok array size bigger than building size.
	}

	//-------------------------------------------------
	// 置ける場所だったら何もしないで、戻り値で教えてくれるメソッド。
	public bool CanPutCurrentBuilding()
	{
		// Checks every cell of the cursor rectangle. With area width 10, a cursor at (8, 0) of
		// width 3 reaches w = 10 and is rejected.
		int endPositionW = mCursorPositionW + mCursorSizeW;
		int endPositionL = mCursorPositionL + mCursorSizeL;
		for(int w = mCursorPositionW; w < endPositionW; w++) {
			if(Mapping.AreaWidth <= w) {
				// 他のエリアに影響が出るので置けません
				return false;
			}
			for(int l = mCursorPositionL; l < endPositionL; l++) {
				// 他のエリアに影響が出るので置けません
				if(Mapping.AreaLength <= l) {
					return false;
				}
	
				// 他の建築物に影響が出るので置けません
				if(mGridLocateState[w, l] != GRID_BLANK) {
					// Cells of a building that is being moved count as free, so it can be set down
					// overlapping its old place.
					BuildingState buildingState = mAreaBuildings[mGridLocateState[w, l]];
					if(!buildingState.IsMoving()) {
						return false;
					}
				}
				
				// 設置できない場所なので置けません
				if(!Mapping.Sites[l * Mapping.AreaWidth + w]) {
					return false;
				}
			}
		}

		return true;
	}
	
	//-------------------------------------------------
	// 選択中の建築物を置く
	public void PutCurrentBuilding(bool iIsMove)
	{
		if(!mHasBuilding) {
			return;
		}

		if(!CanPutCurrentBuilding()) {
			return;
		}
		
		// 空いているインデックスに登録する
		int emptyIndex    = GetEmptyIndex();
		// GetEmptyIndex returns BUILDING_MAX (100) when none of the first 100 slots is null. In
		// that case nothing is placed.
		if(emptyIndex == BUILDING_MAX) {
			return;
		}
		mAreaBuildings[emptyIndex] = new BuildingState(mCurrentBuilding.GetID(), mCursorPositionW, mCursorPositionL, mCursorDirection);
		// Linking the GameObject is what lets TrashBuilding find this slot later.
		mAreaBuildings[emptyIndex].mBuilding = mBuildingObject.gameObject;
		// 置くセル数だけ、外側のforで回して、
		for(int w = 0; w < mCursorSizeW; w++) {
			for(int l = 0; l < mCursorSizeL; l++) {
				// グリッドに建築物を登録する
				int nowBuildingW = w + mCursorPositionW;
				int nowBuildingL = l + mCursorPositionL;
				// Overwrites cells, including any still marked by a moving building.
				mGridLocateState[nowBuildingW, nowBuildingL] = emptyIndex;
			}
		}
		
		// 建設中の建築物を作るために必要なものです
		// 親を持っておき、
		Transform parentTransform = mBuildingObject.parent;
		// 建築物を地面の高さに下ろす
		Vector3 localPosition = mBuildingObject.localPosition;
		// Lowers the building from hover height to the ground (0).
		localPosition.y = OBJECT_DECIDESTATE_HEIGHT;
		mBuildingObject.localPosition = localPosition;
		
		// A move restores a finished building. A new building instead gets a construction object
		// timed with the full BuildingSecond.
		if(iIsMove) {
			// 移動の場合は、"建て中でない"にする。
			mAreaBuildings[emptyIndex].SetIsBuilding(false);
			mAreaBuildings[emptyIndex].SetMoving(false);
		}
		else {
			// 建て中の建築物を作る処理だそ
			Transform underconstructionObject = (Transform)Instantiate(UnderconstructionResource);
			underconstructionObject.name = mBuildingObject.name;
			BuildingUnderConstruction control = underconstructionObject.GetComponent<BuildingUnderConstruction>();
			control.Setup(mCurrentBuilding.BuildingSecond, mAreaBuildings[emptyIndex], mCurrentBuilding.Type);
			underconstructionObject.parent = parentTransform;
			underconstructionObject.localScale = Vector3.one;
			underconstructionObject.localPosition = localPosition;
		}
		
		// The object is now referenced from its slot. Clearing the hand stops BuildingFollowCursor
		// from moving it.
		mBuildingObject = null;
		mHasBuilding = false;
		mCurrentBuilding = null;
		UpdateGroundChipCollider();
	}
	
	//-------------------------------------------------
	// 建築物をごみ箱に捨てるメソッド
	public bool TrashBuilding(GameObject aBuildingObject)
	{
		if(aBuildingObject == null) {
			return false;
		}

		//aBuildingObject と 一致する　Building を探す
		int index = BUILDING_MAX;
		// Linear search of slots 0 to 99, matching by GameObject equality. Empty slots are
		// skipped.
		for(int i = 0; i < BUILDING_MAX; i++) {
			if(mAreaBuildings[i] == null) {
				continue;
			}
			if(mAreaBuildings[i].mBuilding.Equals(aBuildingObject)) {
				index = i;
				break;
			}
		}

		if(index == BUILDING_MAX) {
			Debug.LogError("Can't Trash Building. Not Exist that Building !!!");
			return false;
		}

		BuildingState buildingState = mAreaBuildings[index];
		int startW = buildingState.mPositionW;
		int startL = buildingState.mPositionL;
		// Clears exactly the Width by Length rectangle that placement stamped.
		int endW = buildingState.mPositionW + Buildings.GetBuilding(buildingState.mBuildingID).Width;
		int endL = buildingState.mPositionL + Buildings.GetBuilding(buildingState.mBuildingID).Length;
		for(int w = startW; w < endW; w++) {
			for(int l = startL; l < endL; l++) {
				mGridLocateState[w, l] = GRID_BLANK;
			}
		}
		
		mAreaBuildings[index].TrashBuildingState();
		// Nulling the slot lets GetEmptyIndex hand it out again.
		mAreaBuildings[index] = null;
		
		UpdateGroundChipCollider();
		return true;
	}

	//-------------------------------------------------
	// 自分の空いてるIndexを返すメソッド
	private int GetEmptyIndex()
	{
		// Returns the first null slot. If slots 0 and 1 are filled and 2 is null, it returns 2. It
		// returns BUILDING_MAX when none is free.
		int ret = 0;
		for(; ret < BUILDING_MAX; ret++) {
			if(mAreaBuildings[ret] == null) {
				break;
			}
		}
		return ret;
	}

	//-------------------------------------------------
	// 管理番号から建築物のオブジェクトを得よう
	private GameObject GetBuildingFromBuildingStates(int aIndex)
	{
		// Accepts only slot indexes 0 to BUILDING_MAX-1. Anything else logs and returns null.
		if(aIndex < 0 || BUILDING_MAX <= aIndex) {
			Debug.LogError("Cant Get BuildingState !!!");
			return null;
		}
		
		if(mAreaBuildings[aIndex] == null) {
			Debug.LogError("BuildingState Not Exist !!!");
			return null;
		}
		
		return mAreaBuildings[aIndex].mBuilding;
	}
	
	// チュートリアル用に、先頭の建て中の建築物の建設を完了させる
	public void BuildingStatusForceBuiltTutorial()
	{
		// Acts only on slot 0.
		mAreaBuildings[0].GetUnderConstruction().SetForcedBuildingEnd();
	}
	
	// エリアのセットアップ状態を知る
	public bool IsSetup()
	{
		return mIsSetup;
	}

	//-------------------------------------------------
	// 以下デバッグ用

//-------------------------------------------------
	public void __DebugPrintMapState()
	{
		string dbgMap = "Building State " + transform.name + "\n";
		for(int l = 0; l < Mapping.AreaLength; l++) {
			for(int w = 0; w < Mapping.AreaWidth; w++) {
				// Each row is one length index with two characters per cell: "--" when blank, a
				// two-digit slot number, or "**" for non-site cells, which overrides the other
				// two. A row might read "--05**".
				string cell = (mGridLocateState[w, l] == GRID_BLANK) ? ("--") : (mGridLocateState[w, l].ToString("D2"));
				if(Mapping.Sites[l * Mapping.AreaWidth + w] == false) {
					cell = "**";
				}
				dbgMap += cell;
			}
			dbgMap += "\n";
		}
		Debug.Log(dbgMap);
	}
	
	//-------------------------------------------------
	public void __DebugTraceCursorState()
	{
		Debug.Log("mCursorPositionW    : " + mCursorPositionW );
		Debug.Log("mCursorPositionL    : " + mCursorPositionL );
		Debug.Log("mCursorSizeW        : " + mCursorSizeW     );
		Debug.Log("mCursorSizeL        : " + mCursorSizeL     );
		Debug.Log("mCurrentBuilding.ID : " + mCurrentBuilding.GetID());	
	}
	
	//-------------------------------------------------
	public void __DebugDumpBuildingStatus() {
		string dbgWindow = string.Empty;
		dbgWindow += "/ * DumpBuildingStatus ========================= \n";
		// Writes one line per slot, "null" for empty slots.
		for(int i = 0; i < mAreaBuildings.Length; i++) {
			dbgWindow += string.Format("  - No.{0:00}", i);
			if(mAreaBuildings[i] != null) {
				dbgWindow += string.Format("(W:{0:00},L:{1:00},ID:{2:000},Direction:{3}) Name : {4}\n",
					mAreaBuildings[i].mPositionW,
					mAreaBuildings[i].mPositionL,
					mAreaBuildings[i].mBuildingID,
					mAreaBuildings[i].mDirection,
					mAreaBuildings[i].mBuilding == null ? "null" : mAreaBuildings[i].mBuilding.name
				);
			}
			else {
				dbgWindow += "null\n";
			}
		}
		Debug.Log(dbgWindow);
	}
	
}
