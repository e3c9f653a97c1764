/*
 * Drives a first-run tutorial as a linear state machine: the TUTORIAL enum lists the steps in
 * order, mTutorialIndex holds the current one, and each Update builds "Tutorial_" plus the step
 * name and sends it as a message so the matching method runs. A step method either waits, by
 * returning unchanged or by setting mInterval to poll later, or calls NextExecute, which advances
 * the index and sets a delay counted in Update calls. Steps show dialog text keyed by the same
 * name, limit input through a static button-name filter read by FilteringButtonName, and point at
 * controls with one reused arrow. Start decides from the save whether the tutorial runs, and
 * Tutorial_EndClean records completion and stops it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

using Object = UnityEngine.Object;

public class TutorialManager : EL_Singleton<TutorialManager> {


	/// <summary>
	/// Declaration order is the run order, since NextExecute only adds one to the index. Each name
	/// must match a method Tutorial_&lt;name&gt; and is also the GameStrings key for that step's
	/// text, so renaming or reordering an entry changes both which method runs and which text is
	/// shown.
	/// </summary>
	public enum TUTORIAL 
	{
		OpeningWait,
		Tutor_Serif01,
		Tutor_Serif02,
		Tutor_Serif03,
		Tutor_Serif04,

		SystemUnlockFirstArea,

		SerifHowToGetMoney,
		OpenBuildingMenu,
		OpenBuildingMenuReady,
		OpenBuildingMenuReadyWait,
		WaitBuildingMenuOpening,

		BuildingMenuDescribe,

		GetBuyBuildingMoney,
		BuyBuidlingID1,
	
		BuildingDialogOpenWait,
		BuildingDialogOpenReady,
		BuildingDialogWillClose,

		BuildingAdvice,
		BuildingDialogOpenWillBuildReady,
		BuildingDialogOpenWillBuildClose,
		BuildingDone,
		BuildingBoostDescribe,
		BuildingBack,


		HowToGetDrafts,
		SerifMoveQuestMap,

		SystemMoveQuestMap,
		DisableSystemMoveQuestMap,
		SystemMovedQuestMap,
		SerifDescribeQuestMap,
		SerifAdviceTapQuestIcon,
		DisableAdviceTabQuestIcon,
		SerifStaminaDescribe_1,
		SerifStaminaDescribe_2,
		SerifStaminaDescribe_2_Disable,
		WaitSerifDescribeQuestDialog,
		SerifDescribeQuestDialog,
		WaitPressStartButton,

		PuzzleStart,
		PuzzleDescribeSystem,
		PuzzleDescribeChain,
		DisablePuzzleDescribeChain,
		PuzzleAttackCheck,
		PuzzleAttack,
		PuzzleDescribeEnemyAttack,

		PuzzleAttackBig,
		PuzzleAttackBigReady,
		PuzzleAttackBigWait,

		PuzzleDamaged,
		PuzzleHealReady,
		PuzzleHealWait,

		PuzzleDescribeBonusPanel1,
		PuzzleDescribeBonusPanel2,
		PuzzleDescribeSkillPanel,
		PuzzleSkillReady,
		PuzzleSkillWait,
		PuzzleAdviceSkillAttack,
		PuzzleSkillAttackReady,
		PuzzleSkillAttackWait,
		PuzzleDescribeskillAttack,
		PuzzleContinueSelf,
		PuzzleContinueSelfWait,
		BackToQuest,

		Is2DMapMainOpenWait,
		QuestReGenerate,
		SerifQuestRegenerated,
		AdviceOpenStatusMenu,
		AdviceOpenStatusMenuWait,
		AdviceOpenStatusMenuReady,
		AdviceOpenStatusMenuClose,
		IsOpen2DMapMenuButtons,
		OpenStatusMenuWait,
		OpenStatusMenu,
		OpenStatusMenuAfter,
		OpenSkillPowerUpDialogMenuWait,
		AdviceSkillLevelup,
		Check_TutorialSetNewSkill,
		Show_SetNewSkillControl,
		CheckPowerUpedEquipSkill,
		BuildingDoneReady,

		End,
		EndClean,
	};


	/// <summary>
	/// Board panel indexes lit in the skill-panel step; the 11 entries match the
	/// SetTutorialValidCombo(11) call in Tutorial_PuzzleSkillReady, and every index must lie inside
	/// the board's panel array.
	/// </summary>
	private readonly int[] SkillIconsIndexes = new int[] {
		6, 14,15, 22, 30,31, 38, 46, 52,53,54};

	/// <summary>
	/// Update subtracts 1/30 from the wait on each call, so 0.4 lasts about 12 Update calls.
	/// </summary>
	private const float DEFAULT_WAIT_TIME = 0.4f;

	
	//=========================================================================
	// member
	//=========================================================================
	float mInterval;
	/// <summary>
	/// Current step, cast to TUTORIAL on dispatch; only NextExecute changes it.
	/// </summary>
	int mTutorialIndex;
	/// <summary>
	/// True while the tutorial runs; Update does nothing when it is false, and IsTutorial reports
	/// it to other code.
	/// </summary>
	bool mIsBoot;
	bool mIsBlockAnotherInput;
	bool mIsPuzzleBoardActive;
	/// <summary>
	/// A completed tap in the current step: set only when an Ended phase follows a recorded Began,
	/// and cleared by NextExecute.
	/// </summary>
	bool mIsTouch;
	/// <summary>
	/// Remembers a Began phase across Update calls until the matching Ended arrives.
	/// </summary>
	bool mIsTouchBegan;
	/// <summary>
	/// Rebuilt on every dispatch; step methods pass it to GameStrings as the key of their dialog
	/// text.
	/// </summary>
	string mTutorialName;

	/// <summary>
	/// Clears input and boot flags; Start then sets mIsBoot from the save.
	/// </summary>
	protected override void Initialize()
	{
		mIsBoot = false;
		mIsBlockAnotherInput = false;
		mIsTouch = false;
		mIsTouchBegan = false;
	}

	public Transform TutorialArrowResource = null;
	bool mIsCameraMoveToArea1 = false;

	/// <summary>
	/// When set in the inspector, Start marks the tutorial finished in the save and stops it, after
	/// the normal start logic has already run.
	/// </summary>
	public bool __Debug_Tutorial_Disable = false;


	/// <summary>
	/// One arrow instance shared by every step, created on the first SetArrow; the static reference
	/// outlives a single component.
	/// </summary>
	static Transform sArrow = null;

	/// <summary>
	/// Button names currently let through by FilteringButtonName; null until a step sets it.
	/// </summary>
	static string[] sNameFilter = null;
	/// <summary>
	/// Static so other code can ask without holding the instance; false when no instance exists.
	/// </summary>
	static public bool IsTutorial()
	{
		TutorialManager aTutorialManager = EL_Singleton<TutorialManager>.GetInstance();
		
		if( aTutorialManager != null && aTutorialManager.mIsBoot )
		{
			return true;
		}
		return false;
	}
	
	static public bool IsTutorialBlocking()
	{
		TutorialManager aTutorialManager = EL_Singleton<TutorialManager>.GetInstance();
		
		if( aTutorialManager != null && aTutorialManager.mIsBlockAnotherInput)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Looks the menu up by name and does nothing if it is not loaded.
	/// </summary>
	static public void SetEnableMenu( bool iEnable, string iMenuName )
	{
		GARRILIX_Menu aMenu = GUIManager.GetMenu<GARRILIX_Menu>( iMenuName );
		if( aMenu != null )
			aMenu.SetEnable( iEnable );
	}

	/// <summary>
	/// Turns raw touch phases into a tap flag. Because Update calls this only after the wait has
	/// run out, a touch whose Began phase falls inside the wait is not recorded, so a tap must
	/// start after the wait ends.
	/// </summary>
	private	void	GetTouchState()
	{
		mIsTouch = false;
		EL_InputManager.Touch aTouch = new EL_InputManager.Touch();
		if ( EL_InputManager.GetTouch( out aTouch ) )
		{
			if(	mIsTouchBegan && aTouch.phase == TouchPhase.Ended )
			{
				mIsTouch = true;
				mIsTouchBegan = false;
			}
			
			if(	aTouch.phase == TouchPhase.Began )
			{
				mIsTouchBegan = true;
			}
			
		}
		
	}
	
	void	Start()
	{

		// The tutorial runs only when the save says it is unfinished; otherwise the component is
		// disabled so Update is no longer called.
		mIsBoot = !SaveLoadManager.IsTutorialFinish;

		if(!mIsBoot)
		{
			enabled = false;
		}
		else
		{
			// The tutorial starts with full stamina; a finished one keeps the saved stamina.
			Stamina.FullHeal();
		}


		if(__Debug_Tutorial_Disable)
		{
			mIsBoot = false;
			SaveLoadManager.TutorialFinish();
		}

	}
	
	private void Update()
	{

		if( !mIsBoot )
		{
			return;
		}
		
		// The title scene pauses the tutorial without losing its step.
		if( SceneManager.GetLoadSceneName() == "Title" )
		{
			return;
		}
		
		// Counts down a fixed 1/30 per Update call rather than by elapsed time, so a wait of 2
		// lasts 60 Update calls whatever the frame rate.
		mInterval -= 1.0f / 30.0f;
		if( mInterval > 0.00f ) {
			return;
		}
		else if (mInterval <= 0.0f)
		{
			// A step that returns without setting mInterval is therefore dispatched again on the
			// very next Update.
			mInterval = 0.0f;
		}

		GetTouchState();
		
		// The cast yields the enum name, so index 0 gives "Tutorial_OpeningWait".
		mTutorialName = "Tutorial_" + ((TUTORIAL)mTutorialIndex).ToString();

		// Calls the method of that name on this GameObject's components; with DontRequireReceiver
		// a missing method raises no error and the step simply never advances.
		SendMessage( mTutorialName, SendMessageOptions.DontRequireReceiver );
	}
		


	/// <summary>
	/// Loads the shared tutorial dialog on first use, fills it with the given text and boots it.
	/// </summary>
	private void EnableMessage( string aMessage )
	{
		Menu_TutorialDialog aMenu = GUIManager.GetMenu<Menu_TutorialDialog>("TutorialDialog"); 
		if( aMenu == null )
		{
			GUIManager.PreLoadMenu<Menu_TutorialDialog>("TutorialDialog");
			aMenu = GUIManager.GetMenu<Menu_TutorialDialog>("TutorialDialog"); 
		}
		aMenu.Setup(aMessage);
		GUIManager.BootMenu(null,"TutorialDialog");
	}


	/// <summary>
	/// Does nothing when the dialog is not loaded.
	/// </summary>
	private void DisableMessage()
	{
		Menu_TutorialDialog aMenu = GUIManager.GetMenu<Menu_TutorialDialog>("TutorialDialog"); 
		if( aMenu != null ) {
			aMenu.Terminate();
		}
	}


	private void NextExecute()
	{
		NextExecute( DEFAULT_WAIT_TIME );
	}


	/// <summary>
	/// Advances exactly one step and sets the delay before the next dispatch; clearing mIsTouch
	/// keeps the tap that ended this step from also satisfying the next.
	/// </summary>
	private void NextExecute(float iWaitTime )
	{
		mInterval = iWaitTime;
		mTutorialIndex++;
		mIsTouch = false;
	}


	private void CloseDialog()
	{
		GARRILIX_Dialog aDialog = GUIManager.GetMenu<GARRILIX_Dialog>("CommonDialog" );
		if( aDialog != null )
		{
			aDialog.Terminate();
		}

	}

	//------------------------------------------------------

	void Tutorial_OpeningWait()
	{
		// Waits 2, about 60 Update calls, before the first line of dialog.
		NextExecute(2);
	}

	
	void Tutorial_Tutor_Serif01()
	{
		// Polls each Update until the 3D map menu exists, then disables it so the map cannot be
		// used while the opening lines play.
		Menu_3DMapMain aMenu = GUIManager.GetMenu<Menu_3DMapMain>("Menu_3DMapMain");
		if (aMenu == null)
		{
			return;
		}
		aMenu.SetEnable(false);

		EnableMessage (GameStrings.GetString(mTutorialName) );
		NextExecute();
	}


	//--------------------------
	void Tutorial_Tutor_Serif02()
	{
		if( mIsTouch )
		{
			EnableMessage (GameStrings.GetString(mTutorialName) );
			NextExecute();
		}
	}


	//--------------------------
	void Tutorial_Tutor_Serif03()
	{
		if( mIsTouch )
		{
			EnableMessage (GameStrings.GetString(mTutorialName) );
			NextExecute();
		}
	}

	
	//--------------------------
	void Tutorial_Tutor_Serif04()
	{
		if( mIsTouch )
		{
			EnableMessage (GameStrings.GetString(mTutorialName) );
			
			// Set before the coroutine starts so Tutorial_SystemUnlockFirstArea can hold until the
			// camera arrives.
			mIsCameraMoveToArea1 = true;
			StartCoroutine(Process_CameraMoveArea1());
			
			NextExecute();
		}
	}

	/// <summary>
	/// Moves the camera axis a fixed 0.6666667 units per frame toward a point in the first area,
	/// keeping its height; once the remaining distance is under one step it snaps to the point, so
	/// from 10 units away it takes about 15 frames.
	/// </summary>
	IEnumerator Process_CameraMoveArea1()
	{
		float aMoveSpeed = 0.6666667f;
		Vector3 aMovePoint = new Vector3( -24.5f, 0.0f, 10.0f );
		Transform aCameraTransform = GameObject.FindWithTag("CameraAxis").transform;
		aMovePoint.y = aCameraTransform.position.y;

		while (true)
		{
			Vector3 aPosition = aCameraTransform.position;
			Vector3 aTo = aMovePoint - aPosition;
			
			if(aTo.magnitude < aMoveSpeed)
			{
				aCameraTransform.position = aMovePoint;
				break;
			}
			
			aCameraTransform.position = aPosition + aTo.normalized * aMoveSpeed;
			
			yield return null;
		}

		mIsCameraMoveToArea1 = false;
		yield break;
	}

	//--------------------------
	void Tutorial_SystemUnlockFirstArea()
	{
		if( mIsTouch )
		{
			// A tap while the camera is still moving is dropped, because GetTouchState clears
			// mIsTouch on the next dispatch; the player must tap again after it arrives.
			if( mIsCameraMoveToArea1 )
				return;

			EnableMessage (GameStrings.GetString(mTutorialName) );

			// Unlocks area 0, then refreshes the purchase windows and city environment so they
			// reflect the unlock.
			Areas.SetUnlock( 0 );
			AreaPurachaseWindowRoot aPurchaseWindowRoot = GameObject.Find( "PurchaseDialogs" ).GetComponent<AreaPurachaseWindowRoot>();
			aPurchaseWindowRoot.SetAndDisplayAllWindow();
			StageController.Get().CityEnvironment.UpdateEnvironment();

			NextExecute();
		}

	}


	//--------------------------
	void Tutorial_SerifHowToGetMoney()
	{
		if( mIsTouch )
		{
			EnableMessage (GameStrings.GetString(mTutorialName) );

			NextExecute();          
		}

	}


	//--------------------------
	
	void Tutorial_OpenBuildingMenu()
	{
		if( mIsTouch )
		{
			EnableMessage (GameStrings.GetString(mTutorialName) );
			
			
			// From here only these two button names pass FilteringButtonName.
			SetNameFilter( new string[] { "Button_MenuOpen", "Button_Building"} );
			NextExecute();
		}
		
	}

	//--------------------------

	Menu_Realtor mMenuBuilding = null;
	Menu_BuildingDialog mDialog = null;
	void Tutorial_OpenBuildingMenuReady()
	{

		if( mIsTouch )
		{
			DisableMessage();
			
			SetEnableMenu(true,"Menu_3DMapMain");
			m3DMapMain = GUIManager.GetMenu<Menu_3DMapMain>( "Menu_3DMapMain" );
			// SetArrow resets rotation and scale, so the arrow sits on the menu-open button with
			// just this offset.
			SetArrow( GetChildRecursively( "Button_MenuOpen", m3DMapMain.transform ) , new Vector3( 0.00f, 50.0f, -30.00f ) );
			
			NextExecute();
		}
		
	}

	Menu_3DMapMain m3DMapMain = null;

	/// <summary>
	/// Holds until the button scroll has opened, then moves the arrow to the building button.
	/// </summary>
	void Tutorial_OpenBuildingMenuReadyWait()
	{
		if( !m3DMapMain.IsScrollButtonOpen() ) {
			return;
		}
		SetArrow( GetChildRecursively( "Button_Building", m3DMapMain.transform ) , new Vector3( 0.00f, 50.0f, -30.00f ) );
		NextExecute();
	}

	/// <summary>
	/// Retries every 0.3, about 9 Update calls, until the building menu is loaded, then waits 1
	/// before describing it.
	/// </summary>
	void Tutorial_WaitBuildingMenuOpening()
	{
		mMenuBuilding = GUIManager.GetMenu<Menu_Realtor>("Menu_Building");
		if( mMenuBuilding == null ) {
			mInterval = 0.3f;
			return;
		}
		NextExecute(1);
	}

	void Tutorial_BuildingMenuDescribe()
	{
		EnableMessage (GameStrings.GetString(mTutorialName) );
		NextExecute();
	}


	//--------------------------
	void Tutorial_GetBuyBuildingMoney()
	{
		if( mIsTouch )
		{	
			Player aPlayer = EL_Singleton<Player>.GetInstance();
			// Money is given in the same call that advances, so it is granted once per run of this
			// step.
			aPlayer.AddMoney( 800 );
			
			EnableMessage (GameStrings.GetString(mTutorialName) );
			NextExecute();
		}
	}

	
	//--------------------------
	void Tutorial_BuyBuidlingID1()
	{
		if( mIsTouch )
		{
			DisableMessage();

			// Only the first list item and the build money control pass the filter while the arrow
			// points at that item.
			SetNameFilter( new string[]{"ListItemButton_001", "BuildMoney" } );

			Menu_Realtor aMenu = GUIManager.GetMenu<Menu_Realtor>("Menu_Building");
			Transform aTransform = GetChildRecursively( "ListItemButton_001", aMenu.transform );
			SetArrow( aTransform, new Vector3( 0f, 70f, -30f ) );
			
			NextExecute();
		}

	}

	Menu_BuildingDialog mBuildingDialog = null;
	void Tutorial_BuildingDialogOpenWait()
	{
		// Polls every 0.3 until the building dialog exists; then only the unlock money control
		// passes the filter.
		mBuildingDialog = GUIManager.GetMenu<Menu_BuildingDialog>("Menu_BuildingDialog");
		if( mBuildingDialog == null ) {
			mInterval = 0.3f;
			return;
		}
		SetNameFilter( new string[] { "UnlockMoney"} );
		NextExecute();
	}

	//--------------------------
	void Tutorial_BuildingDialogOpenReady()
	{
		if( mIsTouch )
		{
			DisableMessage();
			
			NextExecute();
		}
		
	}

	void Tutorial_BuildingDialogWillClose()
	{
		// Caches the dialog in mDialog the first time it is found, then waits each Update for it
		// to report its tutorial close.
		if( mDialog == null ) {
			mDialog = GUIManager.GetMenu<Menu_BuildingDialog>("Menu_BuildingDialog");
			if( mDialog == null ) {
				mInterval = 0.3f;
				return;
			}
		}

		if( !mDialog.GetTutorialDialogClose() ) {
			return;
		}
		
		EnableMessage (GameStrings.GetString(mTutorialName) );
		NextExecute();
	}

	void Tutorial_BuildingAdvice()
	{	
		if( mIsTouch )
		{
			SetNameFilter( new string[]{"ListItemButton_001", "BuildMoney" } );
			DisableMessage();
			
			NextExecute();
		}
	}

	void Tutorial_BuildingDialogOpenWillBuildReady()
	{
		// Stores the edit menu in mMenuEdit once it exists; Tutorial_BuildingDone and
		// Tutorial_BuildingBack use it without null checks, so this step must come first.
		mMenuEdit = GUIManager.GetMenu<Menu_BuildingEdit>("Menu_BuildingEdit"); 
		if( mMenuEdit == null ) {
			mInterval = DEFAULT_WAIT_TIME;
			return;
		}
		EnableMessage (GameStrings.GetString(mTutorialName) );
		NextExecute();
	}
	

	void Tutorial_BuildingDialogOpenWillBuildClose()
	{
		if( mIsTouch )
		{
			SetNameFilter( new string[]{ "Button_Yes", "Button_OK" } );
			DisableMessage();
			NextExecute();
		}
		
	}


	Menu_BuildingEdit mMenuEdit = null;
	//--------------------------
	
	void Tutorial_BuildingDone()
	{
		// Once the edit menu is no longer booted it is disabled and the result is described.
		if( !mMenuEdit.IsBoot() )
		{
			mMenuEdit.SetEnable(false);
			EnableMessage (GameStrings.GetString(mTutorialName) );

			NextExecute();
		}
	}


	//--------------------------
	void Tutorial_BuildingBoostDescribe()
	{
		if( mIsTouch ) {
			EnableMessage (GameStrings.GetString(mTutorialName) );
			NextExecute();
		}
	}


	//--------------------------
	void Tutorial_BuildingBack()
	{
		if( mIsTouch ) {
			DisableMessage();
			
			// Forces the tutorial building to its built state, closes the edit and building menus
			// and returns to an enabled 3D map.
			StageController.Get().GetAreaControler().BuildingStatusForceBuiltTutorial();
          
			mMenuEdit.Terminate();

			Menu_Realtor aBuild = GUIManager.GetMenu<Menu_Realtor>("Menu_Building");
			if( aBuild!=null){
				aBuild.Terminate();
			}

			GUIManager.BootMenu(null,"Menu_3DMapMain");
			GARRILIX_Menu aMenu3DMap  = GUIManager.GetMenu<Menu_3DMapMain>("Menu_3DMapMain");
			aMenu3DMap.SetEnable(true);

			GameObject aSkyAnchor = GameObject.Find( "SkyAnchor" );
			Transform  aSky = aSkyAnchor.transform.GetChild( 0 );
			aSky.localPosition = new Vector3( -22.00f, 0.00f, -10.00f );

			NextExecute();
		}
		
		

	}


	//--------------------------
	void Tutorial_HowToGetDrafts()
	{
		if( mIsTouch )
		{
			EnableMessage (GameStrings.GetString(mTutorialName) );
			NextExecute();
		}
	}


	//--------------------------
	void Tutorial_SerifMoveQuestMap( )
	{
		if( mIsTouch )
		{
			EnableMessage (GameStrings.GetString(mTutorialName) );
			NextExecute();
		}
	}

	//--------------------------
	void Tutorial_SystemMoveQuestMap( )
	{
		if( mIsTouch )
		{
			EnableMessage (GameStrings.GetString(mTutorialName) );
			SetNameFilter( new string[]{"Button_QuestMap" } );

			SetEnableMenu(true,"Menu_3DMapMain");
			GARRILIX_Menu aMenu = GUIManager.GetMenu<GARRILIX_Menu>( "Menu_3DMapMain" );
			SetArrow( GetChildRecursively( "Button_QuestMap", aMenu.transform ), new Vector3( 0.00f, 80.0f, -50.00f ) );
			NextExecute();
		}
	}


	void Tutorial_DisableSystemMoveQuestMap()
	{
		if( mIsTouch )
		{
			DisableMessage();
			
			NextExecute();
		}
	}

	void Tutorial_SystemMovedQuestMap()
	{
		// Advances once GetLoadSceneName reports "Quest"; a filter holding only string.Empty lets
		// no named button through during the change.
		if((SceneManager.GetLoadSceneName() == "Quest"))
		{
			SetNameFilter( new string[]{string.Empty} );
			NextExecute(1.4f);
		}
	}



	//--------------------------
	void Tutorial_SerifDescribeQuestMap()
	{
		
		if( mIsTouch )
		{
			EnableMessage (GameStrings.GetString(mTutorialName) );
			NextExecute();
		}
	}

	//--------------------------
	void Tutorial_SerifAdviceTapQuestIcon()
	{
		if( mIsTouch )
		{
			// Only the first quest icon passes the filter.
			SetNameFilter( new string[]{ "Quest_00" } );
			EnableMessage( GameStrings.GetString( mTutorialName ) );

			NextExecute();
		}
	}

	void Tutorial_DisableAdviceTabQuestIcon()
	{
		if( mIsTouch )
		{
			DisableMessage();
			
			NextExecute();
		}
	}

	void Tutorial_SerifStaminaDescribe_1()
	{
		EnableMessage (GameStrings.GetString(mTutorialName) );

		GARRILIX_Menu aMenu = GUIManager.GetMenu<GARRILIX_Menu>( "Menu_2DMapMain" );
		SetArrow( GetChildRecursively( "StaminaGauge", aMenu.transform ), new Vector3( 130.00f, 15.00f, -50f ) );
		// Rotated after SetArrow because SetArrow resets rotation to identity; swapping the two
		// lines would lose the turn.
		sArrow.localRotation = Quaternion.Euler( 0.00f, 0.00f, 270.00f );

		NextExecute(1);
	}

	void Tutorial_SerifStaminaDescribe_2()
	{
		if( mIsTouch )
		{
			EnableMessage (GameStrings.GetString(mTutorialName) );
			
			NextExecute(1);
		}
	}
	
	void Tutorial_SerifStaminaDescribe_2_Disable()
	{
		if( mIsTouch )
		{
			UnsetArrow();


			DisableMessage();
			NextExecute();
		}
	}

	//--------------------------

	void Tutorial_WaitSerifDescribeQuestDialog()
	{
		// Waits with no extra delay until the quest dialog is loaded, then gives it 1.2 before
		// describing it.
		GARRILIX_Menu aDialog = GUIManager.GetMenu<GARRILIX_Menu>( "Menu_QuestDialog" );
		if( aDialog == null ) {
			return;
		}

		NextExecute(1.2f);
	} 


	void Tutorial_SerifDescribeQuestDialog()
	{
		EnableMessage (GameStrings.GetString(mTutorialName) );
		NextExecute();
	}


	void Tutorial_WaitPressStartButton()
	{
		if( mIsTouch ){
			DisableMessage();
			SetNameFilter( new string[]{"Start" } );
			
			NextExecute();
		}
	}


	//============================

	GameObject mPuzzleBoardObject = null;
	Panel[] mPanels;
	PuzzleUserController mPuzzleUser = null;
	//--------------------------

	void Tutorial_PuzzleStart()
	{
		// Waits for the Puzzle scene, then stores the board's panels and user controller for the
		// later steps and makes every panel inactive until a step enables some.
		if( SceneManager.GetLoadSceneName() != "Puzzle" )
		{
			return;
		}


		SetNameFilter( new string[]{string.Empty } );

		mPuzzleBoardObject = GameObject.FindGameObjectWithTag( "PuzzleBoard" );
		BoardController aBoardController = mPuzzleBoardObject.GetComponent<BoardController>();
		mPuzzleUser = mPuzzleBoardObject.GetComponent<PuzzleUserController>();


		mPanels = aBoardController.GetBoardPanels();
		foreach( Panel aPanel in mPanels )
		{
			aPanel.SetTutorialActive( false );
		}


		NextExecute(2.5f);

	}

	void Tutorial_PuzzleDescribeSystem()
	{
		if( mIsTouch )
		{
			EnableMessage( GameStrings.GetString( mTutorialName ) );
		
			NextExecute();
		};
	}


	//--------------------------
	void Tutorial_PuzzleDescribeChain()
	{
		if( mIsTouch )
		{
			EnableMessage (GameStrings.GetString(mTutorialName) );
			NextExecute();
		}
	}

	void Tutorial_DisablePuzzleDescribeChain()
	{
		if( mIsTouch )
		{
			DisableMessage();
			
			// Dims every panel, then enables and undims panels 3, 11 and 19 as the only ones to
			// use.
			foreach( Panel aPanel in mPanels )
			{ 
				aPanel.SetColorDown( true );
			}
			
			
			mPanels[ 3].SetTutorialActive(true);	
			mPanels[11].SetTutorialActive(true);	
			mPanels[19].SetTutorialActive(true);

			
			mPanels[ 3].SetColorDown(false);	
			mPanels[11].SetColorDown(false);	
			mPanels[19].SetColorDown(false);
			
			NextExecute();
		}
	}

	
	//--------------------------
	void Tutorial_PuzzleAttackCheck()
	{

		// Advances when the flush check flag is clear, restoring colours and disabling the three
		// panels again.
		if( !mPuzzleUser.IsFlushChecked() )
		{
			foreach( Panel aPanel in mPanels )
			{
				aPanel.SetColorDown( false );
			}


			mPanels[ 3].SetTutorialActive(false);	
			mPanels[11].SetTutorialActive(false);	
			mPanels[19].SetTutorialActive(false);

			NextExecute(2);
		}
	}


	//--------------------------
	void Tutorial_PuzzleAttack()
	{

		// Arms the flush check flag; the wait steps poll until IsFlushChecked turns false, which
		// this class never sets itself, so another component has to clear it.
		mPuzzleUser.SetFlushChecked();
		
		EnableMessage (GameStrings.GetString(mTutorialName) );
		NextExecute();
	}


	//--------------------------
	void Tutorial_PuzzleDescribeEnemyAttack( )
	{
		if( mIsTouch )
		{
			EnableMessage (GameStrings.GetString(mTutorialName) );
			NextExecute();
		}
	}


	//--------------------------
	void Tutorial_PuzzleAttackBig()
	{
		if( mIsTouch )
		{


			EnableMessage (GameStrings.GetString(mTutorialName) );
			NextExecute();
		}
	}

	void Tutorial_PuzzleAttackBigReady()
	{
		
		if( mIsTouch )
		{
			DisableMessage();



			foreach( Panel aPanel in mPanels )
			{ 
				aPanel.SetColorDown( true );
			}
			// Indexes 32 to 39 are eight panels, matching the valid combo count of 8 set below.
			for( int i= 32; i < 40; i++ )
			{
				mPanels[i].SetTutorialActive( true );
				mPanels[i].SetColorDown(false);
			}


			mPuzzleUser.SetTutorialValidCombo(8);
			
			NextExecute();
		}
	}



	void Tutorial_PuzzleAttackBigWait()
	{
		// The clear of 8 lasts 90 frames, longer than the 2 s before PuzzleDamaged re-arms the
		// flag, so the step also waits for the clear to end; otherwise the running clear resets
		// the flag and PuzzleHealWait passes without the heal chain.
		if( mPuzzleUser.IsFlushChecked() == false && mPuzzleUser.IsTerminatable() )
		{
			foreach( Panel aPanel in mPanels )
			{
				aPanel.SetColorDown( false );
			}
			for( int i= 32; i < 40; i++ )
			{
				mPanels[i].SetTutorialActive(false);
			}
			
			NextExecute(2);
		}
	}

	void Tutorial_PuzzleDamaged()
	{
		mPuzzleUser.SetFlushChecked();

		// Arms the flag for the heal chain and sets a valid combo of 3, matching the three panels
		// lit in Tutorial_PuzzleHealReady.
		mPuzzleUser.SetTutorialValidCombo(3);

		EnableMessage (GameStrings.GetString(mTutorialName) );
		NextExecute();
	}

	void Tutorial_PuzzleHealReady()
	{
		if( mIsTouch )
		{
		    DisableMessage();



			foreach( Panel aPanel in mPanels )
			{ 
				aPanel.SetColorDown( true );
			}
			
			
			mPanels[39].SetTutorialActive(true);	
			mPanels[47].SetTutorialActive(true);	
			mPanels[55].SetTutorialActive(true);

			
			mPanels[39].SetColorDown(false);	
			mPanels[47].SetColorDown(false);	
			mPanels[55].SetColorDown(false);
			
			NextExecute();
		}

	}

	void Tutorial_PuzzleHealWait()
	{
		if( mPuzzleUser.IsFlushChecked() == false )
		{
			foreach( Panel aPanel in mPanels )
			{
				aPanel.SetColorDown( false );
			}
			
			mPanels[39].SetTutorialActive(false);	
			mPanels[47].SetTutorialActive(false);	
			mPanels[55].SetTutorialActive(false);
			
			NextExecute(2);
		}		
			
	}

	void Tutorial_PuzzleDescribeBonusPanel1()
	{
		mPuzzleUser.SetFlushChecked();
		
		EnableMessage (GameStrings.GetString(mTutorialName) );
		NextExecute();
	}

	
	
	//--------------------------
	void Tutorial_PuzzleDescribeBonusPanel2()
	{
		if( mIsTouch )
		{
			EnableMessage (GameStrings.GetString(mTutorialName) );
			NextExecute();
		}
	}

	//--------------------------
	void Tutorial_PuzzleDescribeSkillPanel()
	{
		if( mIsTouch )
		{
			EnableMessage (GameStrings.GetString(mTutorialName) );
			NextExecute();
		}
	}

	void Tutorial_PuzzleSkillReady()
	{
		if( mIsTouch )
		{
			DisableMessage();


			foreach( Panel aPanel in mPanels )
			{ 
				aPanel.SetColorDown( true );
			}


			// Lights the 11 panels listed in SkillIconsIndexes and undims them.
			foreach( int aPanelIndex in SkillIconsIndexes )
			{
				mPanels[ aPanelIndex ].SetTutorialActive(true);
				mPanels[ aPanelIndex ].SetColorDown(false);
			}


			mPuzzleUser.SetTutorialValidCombo(11);
			
			NextExecute();
		}

	}

	void Tutorial_PuzzleSkillWait()
	{
		if( mPuzzleUser.IsFlushChecked() == false )
		{
			foreach( Panel aPanel in mPanels )
			{
				aPanel.SetColorDown( false );
			}
			
			
			foreach( int aPanelIndex in SkillIconsIndexes )
			{
				mPanels[ aPanelIndex ].SetTutorialActive(false);
			}
			

			NextExecute(2);
		}		
	}

	void Tutorial_PuzzleAdviceSkillAttack()
	{
		mPuzzleUser.SetFlushChecked();
		// Re-arms the flag and sets a combo of 3 before the skill attack is explained.
		mPuzzleUser.SetTutorialValidCombo(3);

		EnableMessage (GameStrings.GetString(mTutorialName) );
		NextExecute();
	}
	
	Menu_Puzzle mMenuPuzzle=null;
	void Tutorial_PuzzleSkillAttackReady()
	{
		
		if( mIsTouch )
		{
			DisableMessage();

			SetNameFilter( new string[]{ "SkillButton_Attack(Clone)" } );

			mMenuPuzzle = GUIManager.GetMenu<Menu_Puzzle>("Menu_Puzzle");

			SetArrow( GetChildRecursively( "SkillButton_Attack(Clone)", mMenuPuzzle.transform ) , new Vector3( 80.00f, 00.00f, -20.00f ) );
			// The arrow is found again by the name Instantiate gave it under the puzzle menu and
			// turned by -90, after SetArrow has reset its rotation.
			Transform aArrow = GetChildRecursively( "TutorialArrow(Clone)", mMenuPuzzle.transform );
			aArrow.localRotation = Quaternion.Euler( new Vector3( 0.00f, 0.00f, -90.00f ) );
			
			NextExecute();
		}
	}
	
	void Tutorial_PuzzleSkillAttackWait()
	{
		// Polls each Update until the puzzle menu reports the skill took effect, then clears the
		// filter.
		if( mMenuPuzzle.GetTutorialSkillAffected() == false )
		{
			return;
		}

		SetNameFilter( new string[] {string.Empty} );
		NextExecute(1.4f);
	}

	void Tutorial_PuzzleDescribeskillAttack()
	{
		EnableMessage (GameStrings.GetString(mTutorialName) );
		UnsetArrow();
		NextExecute();
	}

   
	void Tutorial_PuzzleContinueSelf()
	{
		if( mIsTouch )
		{
			EnableMessage (GameStrings.GetString(mTutorialName) );
			NextExecute();
		}
	}




	void Tutorial_PuzzleContinueSelfWait()
	{
		if( mIsTouch )
		{
			DisableMessage();
			
			
			// Every panel becomes usable so the player finishes the puzzle alone.
			foreach( Panel aPanel in mPanels )
			{
				aPanel.SetTutorialActive( true );
			}
			


			SetNameFilter( new string[]{ "SkillButton_Attack(Clone)" });

			NextExecute();
		}
	}


	
	void Tutorial_BackToQuest()
	{
		// Waits for the Quest scene, clears the filter and gives the map 2.5, about 75 Update
		// calls.
		if( SceneManager.GetLoadSceneName() == "Quest" )
		{
			SetNameFilter( new string[]{string.Empty } );

			NextExecute(2.5f);
		}
	}

	Menu_2DMapMain mMenu2DMapMain = null;
	void Tutorial_Is2DMapMainOpenWait()
	{
		// Polls each Update until the 2D map menu exists; later steps use mMenu2DMapMain without
		// null checks.
		mMenu2DMapMain = GUIManager.GetMenu<Menu_2DMapMain>("Menu_2DMapMain");
		if( mMenu2DMapMain != null )
		{
			NextExecute();
		}
	}

	void Tutorial_QuestReGenerate()
	{
		// Waits until the map reports its quests were regenerated.
		if( mMenu2DMapMain.IsQuestRegenerated() )
		{
			NextExecute( 1.0f );
		}
	}


	void Tutorial_SerifQuestRegenerated()
	{
		EnableMessage (GameStrings.GetString( mTutorialName ) );
		NextExecute();
	}

	void Tutorial_AdviceOpenStatusMenu()
	{
		if( mIsTouch )
		{
			EnableMessage( GameStrings.GetString( mTutorialName ) );
			NextExecute();
		}
	}


	void Tutorial_AdviceOpenStatusMenuWait()
	{
		if( mIsTouch )
		{
			EnableMessage( GameStrings.GetString( mTutorialName ) );
			NextExecute();
		}
	}
	

	void Tutorial_AdviceOpenStatusMenuReady()
	{
		if( mIsTouch )
		{
			SetNameFilter( new string[]{"MenuOpen", "Status"} );
			
			EnableMessage( GameStrings.GetString( mTutorialName ) );
			NextExecute();
		}
	}
	
	
	void Tutorial_AdviceOpenStatusMenuClose()
	{
		if( mIsTouch )
		{
			DisableMessage();


			// Points at the menu-open button of the 2D map; the next step moves the arrow once the
			// buttons are open.
			SetArrow( GetChildRecursively( "Button_MenuOpen", mMenu2DMapMain.transform ) , 
				new Vector3( 00.00f, 80.0f, -20.00f ) );
		

			NextExecute();
		}

	}

	Menu_Status mMenuStatus = null;
	void Tutorial_IsOpen2DMapMenuButtons()
	{
		if( !mMenu2DMapMain.IsOpenMenuButtons() ) {
			return;
		}
		SetArrow( GetChildRecursively( "Button_Status", mMenu2DMapMain.transform ) , 
			new Vector3( 00.00f, 80.0f, -20.00f ) );
		NextExecute();
	}

	void Tutorial_OpenStatusMenuWait()
	{
		
	    // Retries every 0.3 until the status menu is loaded, then removes the arrow and waits 1.
	    mMenuStatus = GUIManager.GetMenu<Menu_Status>("Menu_Status");

		if( mMenuStatus== null ) {
			mInterval = 0.3f;
			return;
	    }

		UnsetArrow();

		NextExecute(1);


	}

	Menu_SkillPowerUpDialog mSkillPowerUpDialog = null;

	void Tutorial_OpenStatusMenu()
	{
		// Only the five plus buttons pass the filter while this text is shown.
		SetNameFilter( new string[] {
			"Plus_01","Plus_02","Plus_03","Plus_04","Plus_05"
		});
		EnableMessage( GameStrings.GetString( mTutorialName ) );
		NextExecute();
	}

	
	void Tutorial_OpenStatusMenuAfter()
	{
		if( mIsTouch )
		{
			DisableMessage();
			NextExecute();
			// Looked up right after advancing; if it is not loaded yet, the next step keeps
			// retrying.
			mSkillPowerUpDialog = GUIManager.GetMenu<Menu_SkillPowerUpDialog>("Menu_SkillPowerUpDialog");
		}
	}

	void Tutorial_OpenSkillPowerUpDialogMenuWait()
	{
		if( mSkillPowerUpDialog == null ) {
			mSkillPowerUpDialog = GUIManager.GetMenu<Menu_SkillPowerUpDialog>("Menu_SkillPowerUpDialog");
			if( mSkillPowerUpDialog == null ) {
				return;
			}
		}
		NextExecute();
	}
	
	void Tutorial_AdviceSkillLevelup()     
	{
		// Waits until the power-up dialog reports a skill point was used, then waits 2.
		if( mSkillPowerUpDialog.IsUseSkillPoint() )
		{
			EnableMessage( GameStrings.GetString( mTutorialName ) );
			NextExecute( 2.0f );
		}
	}

	void Tutorial_Check_TutorialSetNewSkill()
	{
		if( mIsTouch )
		{
			NextExecute();
		}
	}

	/// <summary>
	/// Instantiated in Tutorial_Show_SetNewSkillControl and destroyed in
	/// Tutorial_BuildingDoneReady.
	/// </summary>
	Transform BridgeTutorialArrowObject;
	/// <summary>
	/// Index of the first skill found with a non-zero level; stays unchanged if none is found.
	/// </summary>
	int       UpGradedSkillIndex = 0;

	void Tutorial_Show_SetNewSkillControl()
	{

		Menu_Status aMenuStatus = GUIManager.GetMenu<Menu_Status>("Menu_Status");


		int[] SkillLvs = EL_Singleton<Player>.GetInstance().GetSkillLvs();
		// Starts at 1, so index 0 is never chosen; levels {1, 0, 2, ...} give index 2.
		for(int i=1;i<SkillLvs.Length;i++)
		{
			if(SkillLvs[i] !=0)
			{
				UpGradedSkillIndex = i;
				break;
			}	
		}



		Transform BridgeTutorialArrowResource = (Transform)Resources.Load("GUI/BridgeTutorialArrow",typeof(Transform));
		BridgeTutorialArrowObject = (Transform)Instantiate(BridgeTutorialArrowResource);
		
		BridgeTutorialArrow aBridgeTutorialArrow = BridgeTutorialArrowObject.GetComponent<BridgeTutorialArrow>();
		
		

		aBridgeTutorialArrow.Speed = 4.0f;
		
		
		Transform aTopTransform = aMenuStatus.gameObject.transform;
		// Formats the index with two digits, so 2 gives "Skill_02".
		Transform SourceTransform = FindChildRecursively(aTopTransform, string.Format("Skill_{0:00}",UpGradedSkillIndex));
		Transform DestinationTransform =FindChildRecursively(aTopTransform, "EquipSkillB");
		
		aBridgeTutorialArrow.AddRouteNode(SourceTransform);
		aBridgeTutorialArrow.AddRouteNode(DestinationTransform);
		
		// Parented to the source slot so it moves with the menu.
		BridgeTutorialArrowObject.parent = SourceTransform;
	

		EnableMessage (GameStrings.GetString(mTutorialName) );
		// Waits 5, about 150 Update calls, before checking the equipped skill.
		NextExecute(5);

		DisableMessage();
		
	}

	/// <summary>
	/// Returns the first transform named iName among iRoot and its active descendants, or null; the
	/// same search as GetChildRecursively with the arguments swapped.
	/// </summary>
	Transform FindChildRecursively(Transform iRoot , string iName)
	{
		Transform[] TransformChildren = iRoot.GetComponentsInChildren<Transform>();
		foreach(Transform child in TransformChildren)
		{
			if(iName == child.name)
				return child;
		}
		return null;
	}

	void Tutorial_CheckPowerUpedEquipSkill()
	{


		// Polls each Update until the player has that skill equipped, looked up by its name.
		if(!EL_Singleton<Player>.GetInstance().IsEquipmentSkill(Skills.GetPlayerSkillNameBySkillID(UpGradedSkillIndex)))
		return;




		EnableMessage (GameStrings.GetString(mTutorialName) );
		NextExecute(1);

	}

	//--------------------------------

	void Tutorial_BuildingDoneReady()
	{
		if( mIsTouch )
		{

		    DisableMessage();
			
			EnableMessage( GameStrings.GetString(mTutorialName) );


			Menu_Status aMenu = GUIManager.GetMenu<Menu_Status>( "Menu_Status" );
			if( aMenu != null )
			{
				aMenu.Terminate();
			}
			
			// Relies on Tutorial_Show_SetNewSkillControl having created the bridge arrow.
			Destroy (BridgeTutorialArrowObject.gameObject);

			NextExecute();
		}
	}
		
		
	void Tutorial_End() 
	{
		EnableMessage(GameStrings.GetString(mTutorialName));
		NextExecute();
	}

	void Tutorial_EndClean()
	{
	    if(mIsTouch)
		{
			DisableMessage();
			
			// Clearing mIsBoot stops Update from dispatching, so this runs once; the finish flag
			// is then saved and a follow-up flow is booted with the TUTORIAL_FINISH entry point.
			mIsBoot = false;
			SaveLoadManager.TutorialFinish();
			SaveLoadManager.Save();
			FacebookTutorialManager.Boot(FacebookTutorialManager.EntryPoint.TUTORIAL_FINISH);
		}
	}
	

	/// <summary>
	/// Marks the tutorial finished and reruns Start on the instance, which reads the flag, clears
	/// mIsBoot and disables the component.
	/// </summary>
	public static void TutorialOnOffImmidiate( bool iEnable )
	{
		SaveLoadManager.TutorialFinish();
		EL_Singleton<TutorialManager>.GetInstance().Start();	
	}

	/// <summary>
	/// Returns the name when it is in the current filter, else string.Empty; with a null filter
	/// every name gives string.Empty.
	/// </summary>
	static public string FilteringButtonName( string aButtonName )
	{
		if( sNameFilter != null )
		{
			foreach( string aNameFileter in sNameFilter )
			{
				if( aButtonName == aNameFileter )
				{
					return aButtonName;
				}
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Replaces the whole filter; each caller passes a new array.
	/// </summary>
	void SetNameFilter( string[] aNewFilter )
	{
		sNameFilter = aNewFilter;
	}

	Transform GetChildRecursively( string iName, Transform iRoot  )
	{
		foreach( Transform aChild in iRoot.GetComponentsInChildren<Transform>() ) {
			if( aChild.name == iName ) {
				return aChild;
			}
		}
		return null;
	}

	void SetArrow( Transform iParent ) {
		SetArrow( iParent, Vector3.zero );
	}

	/// <summary>
	/// Creates the arrow on first use, then reparents it and resets local scale, rotation and
	/// position to the given offset, so any rotation a step wants must be set afterwards.
	/// </summary>
	void SetArrow( Transform iParent, Vector3 iPosition)
	{
		if( sArrow == null ) {
			sArrow = (Transform)Instantiate( TutorialArrowResource );
		}
		sArrow.parent = iParent;
		sArrow.localScale = Vector3.one;
		sArrow.localPosition = iPosition;
		sArrow.localRotation = Quaternion.identity;
		sArrow.gameObject.SetActiveRecursively(true);
	}

	/// <summary>
	/// Hides the arrow by zero scale and a far local offset instead of destroying it, so SetArrow
	/// can reuse the same instance.
	/// </summary>
	void UnsetArrow()
	{
		if( sArrow == null ) {
			return;
		}

		sArrow.localScale = Vector3.zero;
		sArrow.localPosition = new Vector3( 0.00f, 0.00f,-600 );
	}
}
