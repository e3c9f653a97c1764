/*
 * Reads touches on the 3D map and turns them into actions in three modes. Area mode, switched on
 * by SetAreaUpdate(true), moves a grid cursor for the building editor; otherwise world mode lets a
 * tap on an area's purchase window open a buy dialog. Friend mode, switched on by
 * SetFriendMode(true), runs in addition and knocks over tapped AI objects. Each mode first
 * raycasts through the UI camera against the UI layers, so touches on the UI are left to it. The
 * purchase completes in OnDialogFinish, which charges money, unlocks the area and shows a result
 * dialog. The camera and map menu stay disabled until an OK or No result.
 */
using UnityEngine;

//==============================================================================

/** ring */
public class UserController : MonoBehaviour
{
    //--------------------------------------------------------------------------------
    //	^X^
    //--------------------------------------------------------------------------------                
    /** qbg fBbg1 */
    const int HIT_EFFECT_CAR_CRUSH   = 500;
    const int WAIT_TIME_NEXT_OBJECT = 5;

    //--------------------------------------------------------------------------------
    //	\ MonoBehaviour o[
    //--------------------------------------------------------------------------------
    public Transform CameraPadding3DMain;
    /// <summary>
    /// Replaced by the area controller's camera locator when area mode is switched on.
    /// </summary>
    public Transform CameraPadding3DArea;
    /// <summary>
    /// Instantiated at each AI object hit in friend mode.
    /// </summary>
    public Transform FireBallResource;

    //--------------------------------------------------------------------------------
    //	[Jo[ϐ
    //--------------------------------------------------------------------------------
    private readonly Vector2 TOUTH_PADDING_VECTOR = new Vector2(0, 60);
    /// <summary>
    /// Indexed by how many areas are already unlocked. With two unlocked, the next area costs
    /// 30000.
    /// </summary>
    private readonly int[  ] UNLOCK_PRICE_COUNT   = new int[] { 10000, 20000, 30000, 40000, 50000, 0};

    /** J[\vRg[`F */
    bool mIsCursorControl;
    /** J[am */
    bool mIsCameraMove;
    /** n̂ID */
    int mPurchaseID;
    /** pñAb */
    AreaInformation mTargetArea;
    /** pn̊whbZ[WP */
    string mAreaPurchaseMessage;
    /** Ɓi[hFOU */
    bool mIsAreaActive;
    /** t[h[h */
    bool mIsFriendMode;
    /** _CAO[ */
    bool mIsOpenDialog;

    //UI}XN
    LayerMask	mUILayerMask;
    //nC[g}XN
    LayerMask	mGroundLayerMask;
    //AIIuWFNg}XN
    LayerMask	mAIObjectLayerMask;
    //]}XN
    LayerMask	mPurchaseWindowLayerMask;


    /** X NW[ */
    Menu_FriendCity mMenu;

    /** X NW[ */
    ScreenScroll mScreenScroll;

    /** m[hۑ(Ԃ4 */
    GamePhase mPhase;

    /** AR^[ */
    AreaController mAreaController;

    /** wĩX^bt tւ̎Q */
    Menu_BuildingEdit mEditor;

	//	a@^̂CAƃAł@^
	public static bool		sIsAreaDialogOpen	=	false;

    //--------------------------------------------------------------------------------
    /** ú¡ﾟ */
    void Awake()
    {	
		// Hits on either UI layer count as touching the UI.
		this.mUILayerMask				=	Game.GetLayerMask(Game.LAYER_UI ,Game.LAYER_UI_BLOCK_LAYCAST); 
        this.mGroundLayerMask			=   Game.GetLayerMask(Game.LAYER_GROUND);
        // The ScreenScroll is expected on this same object.
        this.mScreenScroll              =   GetComponent<ScreenScroll>();
        this.mAIObjectLayerMask         =   Game.GetLayerMask( Game.LAYER_AIOBJECT );
        this.mPurchaseWindowLayerMask   =   Game.GetLayerMask(Game.LAYER_AREA_PURCHASE_WINDOW);
        this.mIsAreaActive              =   false; 
        this.mIsFriendMode              =   false;
        // Set later by SetGamePhase or SetAreaUpdate. Area mode needs it before the first grid
        // hit.
        this.mAreaController            =   null;
    }

    //--------------------------------------------------------------------------------
    /** X@\ */
    void Update()
    {
        // Area and world handling exclude each other, and friend handling runs on top of whichever
        // one runs.
        if( mIsAreaActive == true )
            Map3DAreaViewControl();
        else
            Map3DWorldViewControl();
        
        if( mIsFriendMode == true )
            MapFriendViewControl();
    }
    
    //--------------------------------------------------------------------------------
    /** }bv3D[h[h */
    private void Map3DAreaViewControl()
    {
        //--------------------------------------------------------------------------------
        // ͐
        //--------------------------------------------------------------------------------
		if(TutorialManager.IsTutorial()==true)
		{
			Menu_TutorialDialog	screen	=	GUIManager.GetMenu<Menu_TutorialDialog>("TutorialDialog");
			// During the tutorial, area input pauses while the tutorial dialog is showing.
			if(screen!=null && screen.IsBoot()==true)
			{
				return;
			}
		}
        //--------------------------------------------------------------------------------
        // ͏擾
        //--------------------------------------------------------------------------------
    	EL_InputManager.Touch	iTouch = default(EL_InputManager.Touch);
    	// With no touch, cursor control ends, so the next touch must begin off the UI to take the
    	// cursor again.
    	if(!EL_InputManager.GetTouch(out iTouch))
    	{
        	//	^bulj
    		mIsCursorControl	=	false;
    		return;
    	}
        //--------------------------------------------------------------------------------
        // UI[h̐XNC
        //--------------------------------------------------------------------------------
        mEditor = GUIManager.GetMenu<Menu_BuildingEdit>("Menu_BuildingEdit");

        Ray ray = UIManager.instance.uiCameras[0].camera.ScreenPointToRay(iTouch.position);
        // Once a touch owns the cursor it keeps it even over the UI. Otherwise only a touch not on
        // the UI gets here.
        if( (mIsCursorControl == true)||(Physics.Raycast(ray, float.PositiveInfinity, (int)mUILayerMask) == false) )
        {
            //	̑Ȃuĩ
            mScreenScroll.ScrollActive(false);
        
            // Control starts only on Began, so a touch that began on the UI and slid off does not
            // move the cursor.
            if( mIsCursorControl == true || iTouch.phase == TouchPhase.Began )
            {
                mIsCursorControl	=	true;

                //warj̈ꕔ̂Ń^bvʒuύX
                Vector2 TouchPosition = iTouch.position + TOUTH_PADDING_VECTOR;
                
                ray = Camera.main.ScreenPointToRay  ( TouchPosition );
                
                RaycastHit RayResult;
                if( Physics.Raycast    ( ray, out RayResult, float.PositiveInfinity, (int)mGroundLayerMask ) == true )
                {
                    // The collider name carries the cell: two digits at index 5 and 6 give X, and
                    // two at index 8 and 9 give Y. A name with non-digits in those places leaves
                    // the cursor unchanged.
                    string HitName = RayResult.collider.name;

                    int GridX;
                    if(int.TryParse(HitName.Substring( 5 ,2) ,out GridX) == false)   return;
                    
                    int GridY;
                    if(int.TryParse(HitName.Substring( 8, 2) ,out GridY) == false)   return;

		            mAreaController.SelectGrid(GridX,GridY);		
		            mEditor.OnUpdateAreaCursor();     
                }
            }
        }
        else
        {
            //UIuĩ
            mScreenScroll.ScrollActive(true);
        }

        // The finish is reported on release even when the last raycast missed the ground.
        if(mIsCursorControl == true)
        {
            if(iTouch.phase == TouchPhase.Ended )
            {
                mEditor.OnFinishAreaCursor();
            }
        }
                
    }

    //--------------------------------------------------------------------------------
    /** }bv3DEh[h */
	private void Map3DWorldViewControl()
	{
        //--------------------------------------------------------------------------------
        // ͐
        //--------------------------------------------------------------------------------
		if(TutorialManager.IsTutorial()==true)
		{
			// World-view input is ignored for the whole tutorial.
			return;
		}
        //--------------------------------------------------------------------------------
        // ͏擾
        //--------------------------------------------------------------------------------
		EL_InputManager.Touch	iTouch = default(EL_InputManager.Touch);
		if(EL_InputManager.GetTouch(out iTouch))
		{
			if(iTouch.phase == TouchPhase.Began)
			{
				// Each new touch starts as a possible tap, and any Moved frame marks it as a drag.
				mIsCameraMove	=	false;
			}
			else
			{				
                // A finger that moved was turning the camera, so its release is no tap.
                if(iTouch.phase == TouchPhase.Moved)
                {
                    mIsCameraMove	=	true;
                }
                // A tap counts only on release, without movement, and when GUIManager reports
                // exactly one booted menu.
                if( mIsCameraMove == false && iTouch.phase == TouchPhase.Ended && GUIManager.GetBootMenuCount() == 1)
                {
                    Ray ray = UIManager.instance.uiCameras[0].camera.ScreenPointToRay ( iTouch.position );
                 
                    // Taps on the UI are left to the UI.
                    if(false == Physics.Raycast (ray, float.PositiveInfinity, (int)mUILayerMask))
                	{        			
                        //bJƃ[hĂɂ
                		ray = Camera.main.ScreenPointToRay (  iTouch.position );
                		
                        RaycastHit RayResult;
                		if(Physics.Raycast (ray, out RayResult, float.PositiveInfinity, (int)mPurchaseWindowLayerMask))
                    	{
							// A second purchase tap is ignored while the buy dialog is open.
							if(this.mIsOpenDialog)
							{
        						return;
							}
							Menu_BuildingEdit _edit	=	GUIManager.GetMenu<Menu_BuildingEdit>("Menu_BuildingEdit");
        					if( _edit != null && _edit.IsBoot() )       return; 
                			
                            string HitName = RayResult.collider.name;
                            // The window's number comes from its name: "AreaPurchaseWindow_4"
                            // gives 4. The area looked up is one higher, 5, which matches the ID -
                            // 1 used when unlocking.
                            if( int.TryParse( HitName.Replace("AreaPurchaseWindow_", string.Empty), out mPurchaseID ) == false )   return;  

							// Set only now that the dialog opens, so its result clears it.
							this.mIsOpenDialog	=	true;
                    	  
							this.mTargetArea = Areas.GetAreaInformation(mPurchaseID + 1);

                            string TextFormat 	= GameStrings.GetString("Message_ConfirmBuyArea");
                            // The price shown is the one for the current unlock count.
                            string Text        	= string.Format( TextFormat, GetAreaUnlockPrice(), mTargetArea.Name );
								
							UserController.sIsAreaDialogOpen = true;
                            GUIManager.BootCommonDialog(gameObject, Text, new int[] {GUIManager.DIALOG_BUTTON_YES,GUIManager.DIALOG_BUTTON_NO});

                            // The camera and map menu stay disabled until an OK or No result
                            // re-enables them.
                            this.GetComponent<CameraManager>().SetEnable( false );
                            GUIManager.GetMenu<Menu_3DMapMain>("Menu_3DMapMain").SetEnable(false);
						}
					}
                }
			}
		}
	}

    //--------------------------------------------------------------------------------
    /** Ă݃\bh */
    private int GetAreaUnlockPrice()
    {
        // Counts the true entries and uses the count as the table index. For example, {true, true,
        // false, ...} gives 30000.
        bool[] Unlocks = Areas.GetAreaUnLockStatus();
        
        int UnlockedCount = 0;    
        for(  int i = 0; i < Unlocks.Length; i++  )
        {
            if( Unlocks[i] == true ) UnlockedCount++;    
        }
        
        return UNLOCK_PRICE_COUNT[UnlockedCount];
    }

    //--------------------------------------------------------------------------------
    /** }bv3DEh[hڎx[XɖɐÄGĂ鎞B
        Dialog̃[h܂ő҂Ԃɓ͏OKǉ
        Update[v */
	private void OnDialogFinish ( GARRILIX_Dialog iDialog)
	{
		//Nݔ
		int _dialg_num			=	iDialog.GetResult();
		// Cleared for every result, so the next purchase tap can open a dialog.
		this.mIsOpenDialog		=	false;
		// Result 2 is the Yes button; its success message dialog reports 0, which then re-enables
		// the camera.
		if(_dialg_num == GUIManager.DIALOG_BUTTON_YES)
		{
			//OK{Xs
            Player player = EL_Singleton<Player>.GetInstance();
            // The price is checked and charged before SetUnlock, because unlocking raises the
            // count and with it the price this same call would return.
            if( player.IsHaveEnoughMoney( this.GetAreaUnlockPrice() ) == true )
            {
                //_wBbZ[W
                string TextFormat   = GameStrings.GetString( "Message_BuyAreaDone" );
                mAreaPurchaseMessage  = string.Format( TextFormat, mTargetArea.Name );

                //҂Az
                player.SubMoney(this.GetAreaUnlockPrice());
            
                //A]ŃWbN
                Areas.SetUnlock( this.mTargetArea.ID - 1 );

                //t@N^[
                AreaPurachaseWindowRoot PurchaseRoot = GameObject.Find("PurchaseDialogs").GetComponent<AreaPurachaseWindowRoot>(); 
                // The windows and the city environment are refreshed so the unlocked area shows at
                // once.
                PurchaseRoot.SetAndDisplayAllWindow(); 
                StageController.Get().CityEnvironment.UpdateEnvironment();
            }
            else
            {
                //DtHbZ[W
                mAreaPurchaseMessage = GameStrings.GetString( "Message_NotEnoughMoneyRealtor" );
            }
			// The result message is shown both after a purchase and when money is short.
			this.AreaPurchaseDialogResult();
		}
		if(_dialg_num == GUIManager.DIALOG_BUTTON_OK || _dialg_num ==GUIManager.DIALOG_BUTTON_NO)
		{
			GetComponent<CameraManager>().SetEnable(true);
			GUIManager.GetMenu <Menu_3DMapMain>("Menu_3DMapMain") . SetEnable (true);
			sIsAreaDialogOpen	=	false;
		}
	}

    //--------------------------------------------------------------------------------
    private void AreaPurchaseDialogResult ()
	{
        //҂AbZ[W\
		bool _is_open	=	GUIManager.BootCommonDialog(gameObject, mAreaPurchaseMessage, new int[]{GUIManager.DIALOG_BUTTON_OK});
		
        //őOɕ\ĂȂԊuĂmߕ\Ă
		if(_is_open	==	false)
		{
			// While the dialog cannot open yet, this retries every 0.25 seconds by calling the
			// method by name. Renaming the method stops the retry.
			this.Invoke("AreaPurchaseDialogResult",0.25f);
		}
	}

    //--------------------------------------------------------------------------------
    /** t[hɂ}bv̐ */
    private void MapFriendViewControl()
    {        
        //--------------------------------------------------------------------------------
        // ͏擾
        //--------------------------------------------------------------------------------
    	EL_InputManager.Touch iTouch = default(EL_InputManager.Touch);
    	// Friend mode acts on every frame that has a touch, in any phase.
    	if(!EL_InputManager.GetTouch(out iTouch))
    	{
        	//	^bulj
    		return;
    	}        
        //--------------------------------------------------------------------------------
        // uĩ
        //--------------------------------------------------------------------------------           
        Ray ray = UIManager.instance.uiCameras[0].camera.ScreenPointToRay ( iTouch.position );
        if(Physics.Raycast (ray, float.PositiveInfinity, (int)mUILayerMask))
        {
            //UI
            mScreenScroll.ScrollActive(false);
        }
        else
        {
            //̑Ȃuĩ
            mScreenScroll.ScrollActive(true);
        }
        //--------------------------------------------------------------------------------
        // ΏۂɂȂĂIuWFNgq[gcA_CAudɂЂ΂
        //--------------------------------------------------------------------------------
        ray = Camera.main.ScreenPointToRay (  iTouch.position );
		RaycastHit RayResult;
		if( Physics.Raycast ( ray, out RayResult, float.PositiveInfinity, (int)mAIObjectLayerMask)) 
    	{
			// The parent of the hit collider is treated as the whole object.
			Transform parent = RayResult.collider.transform.parent;        
	        
			Rigidbody[] children = parent.GetComponentsInChildren<Rigidbody>();

            //e{[׍ 2jÁ̂ŏIft[̂݃qbg悤ɂ
            Transform MyFireBall =(Transform)Instantiate( FireBallResource );
            MyFireBall.position = parent.position;
            // Its tween is stopped so physics alone moves it.
            iTween.Stop(parent.gameObject);

            Rigidbody rigbody;
            // Only the first rigidbody found under the parent is freed. It is pushed with force
            // 500 from the hit transform's position, with radius 1.
            rigbody = children[0];
            rigbody.constraints =RigidbodyConstraints.None;
            rigbody.useGravity = true;
            rigbody.AddExplosionForce( HIT_EFFECT_CAR_CRUSH,RayResult.transform.position ,1);
                
            //qbgObÎq[gƂɂ
            Transform [] transforms = parent.GetComponentsInChildren<Transform>();
            foreach(Transform child in transforms)
            {
                // Moving every part to the ground layer takes the object out of the AI raycast, so
                // it is counted once while it falls. It is destroyed after 3 seconds.
                child.gameObject.layer = Game.LAYER_GROUND;
            }
            Destroy( parent.gameObject , 3f);

            //JEg
            if (mMenu == null)
            {
                // Fetched here on first need if SetFriendMode has not set it.
                mMenu = GUIManager.GetMenu <Menu_FriendCity> ( "Menu_FriendCity" );
            }
            mMenu.AddCrashCount(); 
		} 
    }
    
    //--------------------------------------------------------------------------------
    /// ̑ݒ(Xe[gƂɌĂ
    public void SetGamePhase( GamePhase iPhase )
    {
		this.mPhase = iPhase;
		
		// Only the MAP3D_AREA phase fetches the area controller.
		switch(this.mPhase)
		{
		case	GamePhase.MAP3D_AREA:
			this.mAreaController	=	StageController.Get().GetAreaControler();
			break;
		}
    }
        
    //--------------------------------------------------------------------------------
    /// ̐ݒ
    public void SetAreaUpdate(bool iEnable)
    {
        this.mIsAreaActive  = iEnable;
		// Switching area mode off turns screen scrolling back on, since area mode may have left it
		// off.
		if( iEnable == true )
		{
			this.mAreaController	=	StageController.Get(). GetAreaControler();
			this.CameraPadding3DArea = this.mAreaController.GetCameraLocator();
		}
		else
		{
	        this.mScreenScroll.ScrollActive(true);
		}
    }
    
    //--------------------------------------------------------------------------------
    /// tYlnݒ(@{@ܺ̎ܓޘAPIɁj
    public void SetFriendMode(bool iEanble)
    {
        mIsFriendMode     = iEanble;
        mMenu = GUIManager.GetMenu <Menu_FriendCity> ( "Menu_FriendCity" );
    }

    //--------------------------------------------------------------------------------
    /// m[hĶ͂ɃLXg蔻悷ꍇ͗Â
    public static bool IsAreaaDialogOpen()
    {
        // Static, so other code can ask without a reference to this component.
        return sIsAreaDialogOpen;
    }
}
