/*
 * Keeps one board cell: the content object it shows, that content's type, and the lock, petrify,
 * time bomb and selection state that goes with it. When a cell is empty, ReceiveUpperContent pulls
 * the nearest content down the UpperPanel chain through SlidePanelContent, or asks the
 * BoardController for new content, and Update then animates a fall and a short bounce before the
 * new type takes effect. A time bomb counts down once per CountDownTimeBomb call and passes its
 * damage to PuzzleSystem, either on explosion or when it is cancelled through its fuse neighbour.
 * GetConnectableIndex and IsNextPanel answer the neighbour and type-match questions used when
 * connecting panels.
 */
using UnityEngine;
using System.Collections;

public class Panel : MonoBehaviour {
    /// <summary>
    /// Neighbour cells indexed by direction; entries may be null, and every loop over this array
    /// skips null entries. GetConnectableIndex returns an index into it, and the time bomb fuse
    /// direction is read as an index into it.
    /// </summary>
    public Panel[]  NextPanels;
    /// <summary>
    /// Next cell upward; ReceiveUpperContent follows this chain until it reaches null.
    /// </summary>
    public Panel    UpperPanel;

    /// <summary>
    /// Written through SetSelected, which ignores empty panels, and cleared whenever the type
    /// becomes NONE.
    /// </summary>
    public bool mSelected;

    public const	int		NO_CONNECTABLE		= -1;
    /// <summary>
    /// Local y offsets applied one per frame after content lands; the final 0 leaves the content at
    /// rest.
    /// </summary>
    private	readonly	int[]	BOUND_TABLE			= {12, 20, 24, 20, 12, 0};

    /// <summary>
    /// Seconds for both the shrink and the grow tween in ChangePanelContent.
    /// </summary>
    private	const	float	CHANGE_TIME			= 0.4f;
    private	const	string	LOCK_OBJECT_PATH	= "Effect/EFF_Panel_Lock";
    private	const	string	PETRIFIED_OBJECT_PATH	= "Effect/EFF_Panel_Petrify";
    private	const	string	TIMEBOMB_OBJECT_PATH	= "Effect/EFF_Panel_TimeBomb";
    private	const	string	WILDCARD_OBJECT_PATH	= "Effect/EFF_Panel_WildCard";
    private	const	string	EffectUnlockPath	= "Effect/EFF_Panel_Unlock";

    private const	string	TIMEBOMB_EFFECT_PATH	= "Effect/EFF_Panel_TimeBombAction";
    private const	string	FUSE_OBJECT_PATH	= "Objects/PuzzlePanels/TimebombFuse";

    private const	int		FREEFALL_ACCELERATION		= 10;
    /// <summary>
    /// Fall step per frame; it starts at 10 and grows by 10 each frame, so content 100 units above
    /// lands after four frames: 90, 70, 40, 0.
    /// </summary>
    private			int		mAddFallSpeed				= FREEFALL_ACCELERATION;
    private const	int		FREEFALL_SPEED              = 10;
    public			float	FALLSPEED_NEXT_CONTENT      = 25.0f;

    /// <summary>
    /// Local offset for the lock object and the type marker effects placed under the content.
    /// </summary>
    private readonly	Vector3   LOCKSTATE_PANEL_POSITION  = new Vector3( 0.0f, 0.0f, -20.0f ) ;
    /// <summary>
    /// Dark tint used by SetNeutralized and SetColorDown; ORIGINAL_COLOR undoes it.
    /// </summary>
    private readonly	Color     NEUTRALIZED_COLOR        = new Color( 0.1f, 0.1f, 0.1f, 1.0f ) ;
    private readonly	Color     ORIGINAL_COLOR           = new Color( 1.0f, 1.0f, 1.0f, 1.0f ) ;

    /// <summary>
    /// Old content that shrinks during ChangePanelContent and is destroyed by
    /// DestroyPastContentPanel.
    /// </summary>
    private				GameObject  mPastContent;
    private				Transform	mContentImage;
    private				PanelType	mType;
    private				BoardController mBoard;
    /// <summary>
    /// Index of the next BOUND_TABLE entry while a bounce runs.
    /// </summary>
    private				int			mBoundCount;
    /// <summary>
    /// Bomb count, damage, count display and fuse direction belong to the content and move with it
    /// in SlidePanelContent.
    /// </summary>
    protected			int			mLastTimeBombCount;
    protected			int			mTimeBombDamage;
    protected			SpriteText	mLastTimeBombCountDisplay;
    protected			PanelDirection mFuseDirection;
    /// <summary>
    /// When a tutorial is running, only panels with this set can connect.
    /// </summary>
    private				bool		mIsTutorialActive;

    /// <summary>
    /// Non-NONE while content is falling into this cell; mType takes this value only when the fall
    /// ends.
    /// </summary>
    protected PanelType          mNextContentType;
    protected PanelState         mState;
    protected GameObject         mLockObject;
    protected GameObject         mPanelContent;
    protected bool               mIsTimeBomb;
    protected bool               mIsNeutralized;
    public bool IsSelected() { return mSelected; }
    public PanelType GetPanelType() { return mType; }
    public PanelState GetPanelState() { return mState; }
    public GameObject GetPanelContent() { return mPanelContent; }

    #region private member variable

    /// <summary>
    /// True from ChangePanelContent until DestroyPastContentPanel runs; blocks further changes
    /// meanwhile.
    /// </summary>
    private bool mIsChange;
    /// <summary>
    /// True while the landing bounce plays.
    /// </summary>
    private bool mIsBound;

    #endregion

    void Awake() {
        mState = PanelState.NORMAL ;

        mIsNeutralized  = false ;

        // The BoardController must sit on this panel's grandparent object.
        mBoard = transform.parent.parent.GetComponent< BoardController >() ;
    }

    void Update() {
        // While a type is pending, content drops toward local y 0 with growing speed; Mathf.Max
        // stops it at exactly 0 so the landing test below can use equality.
        if( mNextContentType != PanelType.NONE ) {
            Vector3 aNextContentPosition    = mPanelContent.transform.localPosition;
            aNextContentPosition.y         -= this.mAddFallSpeed;
            aNextContentPosition.y          = Mathf.Max( aNextContentPosition.y, 0.0f );

            mPanelContent.transform.localPosition   = aNextContentPosition;
            mAddFallSpeed  += FREEFALL_ACCELERATION;

            if( aNextContentPosition.y == 0.0f ) {
                // Landing commits the pending type and starts the bounce; the bounce block runs in
                // the same frame, so the first landed frame already shows y 12.
                mType                   = mNextContentType;
                mNextContentType        = PanelType.NONE;
                mAddFallSpeed           = FREEFALL_ACCELERATION;
                mIsBound                = true;
                mBoundCount             = 0;
            }
        }

        if( mIsBound ) {
            Vector3 aNextContentPosition    = mPanelContent.transform.localPosition;
            // Six frames of y 12, 20, 24, 20, 12, 0, then the bounce ends with the content at
            // rest.
            aNextContentPosition.y          = BOUND_TABLE[mBoundCount];
            mPanelContent.transform.localPosition   = aNextContentPosition;

            mBoundCount++;
            if( mBoundCount == BOUND_TABLE.Length ) {
                mIsBound = false;
                mBoundCount = 0;
            }
        }
    }

    ///
    ///正常にパネルのスライドが終了した場合は true を、それ以外は false を返します。
    ///
    public bool ReceiveUpperContent() {
        // Only an empty cell refills; content still here gives false and nothing changes.
        if( mPanelContent != null ) { return false ; }

        // Resetting the pending type lets the check after the loop tell whether a slide happened,
        // since SlidePanelContent writes the upper panel's type into it.
        mNextContentType    = PanelType.NONE ;
        mType               = PanelType.NONE ;

        // Walks upward past empty cells and moves the first content found. Reparenting keeps the
        // content's world position, so it starts above this cell and Update's fall brings its
        // local y to 0.
        for( Panel aUpperPanel = UpperPanel ; aUpperPanel != null ; aUpperPanel = aUpperPanel.UpperPanel ) {
            GameObject  aUpperPanelContent  = aUpperPanel.GetPanelContent() ;
            if( aUpperPanelContent != null ) {
                aUpperPanel.SlidePanelContent( this ) ;
                mPanelContent.transform.parent  = transform ;
                break ;
            }
        }

        // Nothing above had content, so the board supplies a new object and its type through the
        // out parameter; it falls the same way.
        if( mNextContentType == PanelType.NONE ) {
            mPanelContent = mBoard.GenerateContentRequest( this, out mNextContentType ) ;
            mPanelContent.transform.parent  = transform ;
        }

        return true ;
    }

    ///
    ///パネルコンテンツのスライドを行います。
    ///
    public void SlidePanelContent( Panel ioToPanel ) {
        // The target gets the type as pending, so its type changes only when the fall finishes.
        ioToPanel.mNextContentType          = this.mType ;

        // Lock object, fuse and count display are children of the content, so moving these
        // references keeps them with the object they belong to.
        ioToPanel.mPanelContent             = this.mPanelContent ;
        ioToPanel.mState                    = mState;
        ioToPanel.mLockObject               = this.mLockObject ;
        ioToPanel.mIsNeutralized            = this.mIsNeutralized ;
        ioToPanel.mLastTimeBombCount        = this.mLastTimeBombCount ;
        ioToPanel.mTimeBombDamage           = this.mTimeBombDamage ;
        ioToPanel.mLastTimeBombCountDisplay = this.mLastTimeBombCountDisplay ;
        ioToPanel.mFuseDirection            = this.mFuseDirection ;
        ioToPanel.mIsTimeBomb               = this.mIsTimeBomb ;

        // The source returns to empty defaults and can itself be refilled by ReceiveUpperContent;
        // mSelected is neither copied nor cleared.
        mType                               = PanelType.NONE ;
        mPanelContent                       = null ;
        mState                              = PanelState.NORMAL;
        mLockObject                         = null ;
        mIsNeutralized                      = false ;
        mLastTimeBombCount                  = 0 ;
        mTimeBombDamage                     = 0 ;
        mLastTimeBombCountDisplay           = null ;
        mFuseDirection                      = PanelDirection.DOWNER ;
        mIsTimeBomb                         = false ;
    }

    ///
    ///パネルが石化(無効化)されている場合は true を、そうでなければ false を返します。
    ///
    public bool IsNeutralized() {
        return mIsNeutralized ;
    }

    ///
    ///パネルを石化(無効化)するときは true を、石化を解除するときは
    ///false を引数にしてこのメソッドを呼び出します。
    ///
    public bool SetNeutralized( bool iNeutralize ) {
        // Asking for the current state gives false and leaves the tint alone.
        if( iNeutralize == mIsNeutralized ) { return false ; }

        // Needs content carrying a UIButton; only the content is tinted, unlike SetColorDown.
        UIButton aButton = mPanelContent.GetComponent< UIButton >() ;
        aButton.SetColor( iNeutralize ? NEUTRALIZED_COLOR : ORIGINAL_COLOR ) ;

        mIsNeutralized  = iNeutralize ;

        return true ;
    }

    ///
    ///パネルが時限爆弾化されている場合は true を、そうでなければ false を返します。
    ///
    public bool IsTimeBomb() {
        return mIsTimeBomb ;
    }

    ///
    ///パネルを時限爆弾化します。
    ///
    public bool SetTimeBomb( int iTurnCount, int iDamage ) {
        // A second call while armed is ignored, keeping the first count and damage.
        if( mIsTimeBomb ) { return false ; }

        mIsTimeBomb             = true ;
        mLastTimeBombCount      = iTurnCount ;
        mTimeBombDamage         = iDamage ;

        // Starts at a random neighbour index (Random.Range excludes the upper bound) and steps
        // forward, wrapping, to the first non-null one; NextPanels must hold at least one non-null
        // entry for this loop to end.
        int aFuseDirection      = Random.Range( 0, NextPanels.Length ) ;
        while( NextPanels[aFuseDirection] == null ) { aFuseDirection = ( aFuseDirection + 1 ) % NextPanels.Length ; }

        // The fuse is parented to the content, so it moves and is destroyed with it.
        Transform   aOriginalFuseObject = Resources.Load( FUSE_OBJECT_PATH, typeof( Transform ) ) as Transform ;
        Transform   aFuseObject         = Instantiate( aOriginalFuseObject ) as Transform ;
        aFuseObject.parent              = mPanelContent.transform ;
        aFuseObject.localPosition       = new Vector3( 0.0f, 0.0f, -30.0f ) ;
        // Rotation is -60 degrees times index plus one: index 0 gives -60, index 2 gives -180.
        aFuseObject.localRotation       = Quaternion.Euler( new Vector3( 0.0f, 0.0f, -60.0f * ( aFuseDirection + 1 ) ) ) ;
        aFuseObject.localScale          = Vector3.one ;

        // Stored direction is the index plus one, wrapped at 6: index 2 gives 3, index 5 gives 0.
        // CancellationTimeBomb reads NextPanels at this value.
        mFuseDirection                  = (PanelDirection)( ( aFuseDirection + 1 ) % 6 ) ;

        // The count text is the first SpriteText among the content's children.
        mLastTimeBombCountDisplay   = mPanelContent.GetComponentInChildren< SpriteText >() ;
        DisplayTimeBombInfo() ;

        return true ;
    }

    ///
    ///時限爆弾のカウントダウン。ターンが終了した時にコールします。
    ///
    public void CountDownTimeBomb() {
        if( mIsTimeBomb == false ) { return ; }

        // Armed with 3, the first two calls show 2 and 1 and the third call explodes.
        mLastTimeBombCount -- ;
        if( mLastTimeBombCount == 0 ) {
			// The explosion effect is parented to the panel, not the content, so it survives the
			// content being cleared below.
			Transform   aOriginalTimeBombObject = Resources.Load( TIMEBOMB_EFFECT_PATH, typeof( Transform ) ) as Transform ;
			Transform   aTimeBombObject         = Instantiate( aOriginalTimeBombObject ) as Transform ;
			aTimeBombObject.parent              = transform ;
			aTimeBombObject.localPosition       = Vector3.zero ;
            aTimeBombObject.localScale          = 60.0f * Vector3.one ;

            EL_Singleton< PuzzleSystem >.GetInstance().EnemysAttack( mTimeBombDamage );

            // Clearing the content also removes the fuse, count display and any lock; the flag is
            // dropped after, and the board is told last.
            SetPanelContent( PanelType.NONE, null );
            mIsTimeBomb = false;

            ReturnExplosionMessageToBoard();

        } else {
            DisplayTimeBombInfo() ;
        }
    }

    ///panelが持っている爆弾が爆発したことをBoardにしらせるために呼び出す
    private void  ReturnExplosionMessageToBoard(){
        // Looks the board up by tag on each explosion; an object tagged PuzzleBoard with a
        // PuzzleUserController must exist.
        GameObject  aBoard      =    GameObject.FindGameObjectWithTag( "PuzzleBoard" );
        PuzzleUserController aControl = aBoard.GetComponent<PuzzleUserController>();
        aControl.SetExecuteExplosion( this );

    }

    ///
    ///時限爆弾のディスプレイ表示。
    ///
    public void DisplayTimeBombInfo() {
        // The display reference is only set while armed.
        if( !mIsTimeBomb ) { return ; }

        mLastTimeBombCountDisplay.Text = mLastTimeBombCount.ToString() ;
    }

    ///
    ///時限爆弾の解除。
    ///
    public void CancellationTimeBomb( Panel iPanel ) {
        if( mIsTimeBomb == false ) { return ; }

        // Cancels only when iPanel is the neighbour at the fuse direction; any other panel leaves
        // the bomb armed.
        int aFuseDirectionIndex = (int)mFuseDirection ;
        if( NextPanels[ aFuseDirectionIndex ] == iPanel ) {
            // A cancel sends the bomb's damage to PuzzleSystem.PlayerAttackImmidiate and clears
            // the content.
            EL_Singleton< PuzzleSystem >.GetInstance().PlayerAttackImmidiate( mTimeBombDamage );
            SetPanelContent( PanelType.NONE, null );
            mIsTimeBomb = false;
        }
    }

    ///
    ///パネルコンテンツのロック設定。
    ///
    public bool SetContentLock( bool iLock ) {
        // Requesting the current state gives false, e.g. locking an already LOCKED panel.
        if( mState == (iLock ? PanelState.LOCKED : PanelState.NORMAL )) { return false; }

        if( iLock == true ) {
            // A leftover lock object blocks locking even when the state is NORMAL.
            if( mLockObject != null ) {
                Debug.LogWarning( "The panel has lock object" );
                return	false;
            }

            mState	= PanelState.LOCKED;

            // The lock object sits under the content, and SlidePanelContent carries both it and
            // mState, so a lock follows falling content.
            mLockObject = Instantiate( Resources.Load( LOCK_OBJECT_PATH , typeof( GameObject ) ) ) as GameObject;
            mLockObject.transform.parent        = mPanelContent.transform;
            mLockObject.transform.localScale    = Vector3.one;
            mLockObject.transform.localPosition = LOCKSTATE_PANEL_POSITION;
            mLockObject.transform.localRotation = Quaternion.identity;
        }
        else {
            // The state returns to NORMAL only if a lock object was removed; otherwise it stays as
            // it was and false is returned.
            bool	aUnLockSucceeded	= TrashContentLock();

            if( aUnLockSucceeded == true ) {
                mState	= PanelState.NORMAL;
            }

            return	aUnLockSucceeded;
        }

        return true;
    }

    /// <summary>
    /// Removes the lock object and plays the unlock effect; with no lock object it does neither and
    /// gives false. The field is cleared before Destroy so later checks see no lock at once.
    /// </summary>
    private bool TrashContentLock() {
        if( mLockObject == null ) { return false; }

        GameObject aLockObject  = mLockObject;
        mLockObject = null;
        Destroy( aLockObject );

        // The unlock effect is parented to the panel and removed after one second.
        Transform   aOriginalPrefab = Resources.Load( EffectUnlockPath, typeof( Transform ) ) as Transform ;
        Transform   aUnlockEffect  = Instantiate( aOriginalPrefab ) as Transform ;
        aUnlockEffect.parent    = transform ;
        aUnlockEffect.localPosition   = new Vector3( 0.0f, 0.0f, -20.0f );

        Destroy( aUnlockEffect.gameObject, 1.0f ) ;

        return true;
    }

    ///
    ///コンテンツ設定。
    ///
    public void SetPanelContent( PanelType iType, GameObject iPanelContent ) {
        mType = iType;

        if( mType == PanelType.NONE ) {
            // Emptying the cell removes any lock, with its unlock effect.
            TrashContentLock() ;

            // 破壊エフェクトのタグが付いたゲームオブジェクトを削除(タイプ変更時に残るので)
            Destroy( mPanelContent ) ;

			// Destroy takes effect at frame end, so this search still walks the content's
			// children; objects named with either prefix are removed wherever they sit under the
			// panel.
			Transform[]	aTransform		= GetComponentsInChildren< Transform >() ;
			for( int i = 0 ; i < aTransform.Length ; i++ ) {
				if( aTransform[i].name.StartsWith( "PanelDestruction" ) == true ) {
					Destroy( aTransform[i].gameObject ) ;
				} else if( aTransform[i].name.StartsWith( "EffectPanelHit" ) == true ) {
					Destroy( aTransform[i].gameObject ) ;
				}
			}

            mPanelContent = null;
			// An empty cell can't stay selected.
			mSelected = false;
        } else {
            // Non-NONE replaces the content object only; lock and bomb fields are left as they
            // were, and the new object is not reparented here.
            GameObject aOldContent	= mPanelContent;
            mPanelContent                   = null ;
            Destroy( aOldContent );
            mPanelContent                   = iPanelContent;

            // These three types get a marker effect under the new content that is removed after
            // 1.5 seconds; iPanelContent must be non-null for them.
            if( iType == PanelType.PETRIFIED || iType == PanelType.TIMEBOMB || iType == PanelType.WILDCARD ) {
                GameObject aOriginalPanelObject = null;

                if( iType == PanelType.PETRIFIED ) {
                    aOriginalPanelObject = Resources.Load( PETRIFIED_OBJECT_PATH, typeof( GameObject ) ) as GameObject;
                } else if( iType == PanelType.TIMEBOMB ) {
                    aOriginalPanelObject = Resources.Load( TIMEBOMB_OBJECT_PATH, typeof( GameObject ) ) as GameObject;
                } else if( iType == PanelType.WILDCARD ) {
                    aOriginalPanelObject = Resources.Load( WILDCARD_OBJECT_PATH, typeof( GameObject ) ) as GameObject;
                }

                GameObject aPanelObject             = Instantiate( aOriginalPanelObject ) as GameObject;
                aPanelObject.transform.parent       = mPanelContent.transform;
                aPanelObject.transform.localScale   = Vector3.one;
                aPanelObject.transform.localPosition= LOCKSTATE_PANEL_POSITION;
                aPanelObject.transform.localRotation= Quaternion.identity;
                Destroy( aPanelObject, 1.5f );
            }
        }
    }

    ///
    ///コンテンツ変更。
    ///
    public void ChangePanelContent( PanelType iType, GameObject iPanelContent ) {
        // Calls during a running change are dropped, not queued.
        if( mIsChange == true ) { return ; }

        mIsChange   = true;
        mType       = iType;

        // The new content starts at zero scale and grows while the old shrinks, both over
        // CHANGE_TIME.
        iPanelContent.transform.localScale  = Vector3.zero;
        mPastContent = mPanelContent;
        mPanelContent = iPanelContent;

        // The oncomplete callback is sent to this panel, whose DestroyPastContentPanel clears
        // mIsChange.
        iTween.ScaleTo( mPastContent, iTween.Hash( "x", 0, "y", 0, "z", 0, "time", CHANGE_TIME, "oncomplete", "DestroyPastContentPanel", "oncompletetarget", gameObject ) );
        iTween.ScaleTo( mPanelContent, iTween.Hash( "x" , 1, "y", 1, "z", 1, "time", CHANGE_TIME ) );
    }

    //========================================================//
    //      private method                                    //
    //========================================================//
    private void DestroyPastContentPanel()
    {
        // Only this completion path clears mIsChange.
        if( mPastContent == null ) { return ; }

        Destroy( mPastContent );
        mIsChange   = false;
    }

    private IEnumerator InstantiateAsync( Transform aParent, Transform aResource, Vector3 aPostion ) {
        // The instantiation runs when the coroutine is first advanced; the yield only delays its
        // end by one frame.
        Transform   aChild   = Instantiate( aResource ) as Transform;
        aChild.parent       = aParent;
        aChild.localPosition   = aPostion;

        yield return null;
    }

    public void UpdateRotateBackLight( int iState ) {
        // Silently does nothing without a child named PanelLightRotate.
        Transform   aEffectObject   = transform.FindChild( "PanelLightRotate" );
        if( aEffectObject == null ) { return ; }

        // iState 3 gives alpha 0.5 and animation speed 1.6; from 5 up the speed stays at 2, from 6
        // up the alpha stays at 1.
        float   aAlpha  = Mathf.Clamp( (float)iState / 6.0f, 0.0f, 1.0f );
        aEffectObject.GetComponent< UIButton >().SetColor( new Color( 1.0f, 1.0f, 1.0f, aAlpha ) );

        // Applies the speed to every clip on the child's legacy Animation component.
        foreach( AnimationState aAnimationState in aEffectObject.animation ) {
            aAnimationState.speed   = 1.0f + Mathf.Clamp( iState * 0.2f, 0.0f, 1.0f ) ;
        }
    }

    //----------------------------------------------------------------------------
    /*! @brief			接続可能なパネルか取得
    @param[in]		iLastPanelObject	最後にタッチされたパネル
    @return			int		    タッチするライン（ぜんぜんなし = -1）
    @data			2013/07/11
    */
    //----------------------------------------------------------------------------
    public int GetConnectableIndex( Panel iLastPanelObject ) {
        // Rejections in order: tutorial gate, locked panel, null panel, then a last panel that is
        // already selected.
        if( TutorialManager.IsTutorial() && !mIsTutorialActive ) { return NO_CONNECTABLE; }
        if( mState == PanelState.LOCKED ) { return NO_CONNECTABLE ; }
        if( iLastPanelObject == null ) { return NO_CONNECTABLE ; }

        if( iLastPanelObject.IsSelected() ) {
            return NO_CONNECTABLE;
        }

        // Returns the first direction holding the last panel when both types match or either side
        // is WILDCARD; neutralized state is not checked here.
        for( int i = 0 ; i < NextPanels.Length ; i++ ) {
            if( NextPanels[i] == null ) { continue ; }

            if( iLastPanelObject.Equals( this.NextPanels[i] ) ) {
                if( mType == iLastPanelObject.GetPanelType() ||
                    mType == PanelType.WILDCARD ||
                    iLastPanelObject.GetPanelType() == PanelType.WILDCARD ) {
                    return i;
                }
            }
        }

        return NO_CONNECTABLE;
    }

    //----------------------------------------------------------------------------
    /*! @brief			接続可能なパネルか判定
    @param[in]		iPanelObject	判定するパネル
    @return			bool	判定	falseはつながるパネルがない
    @data			2013/06/13
    */
    //----------------------------------------------------------------------------
    public bool IsNextPanel(Panel iPanelObject)
    {
        // Adjacency only; type, lock and tutorial state are ignored.
        foreach(var panel in this.NextPanels)
        {
            if(panel != null && panel.Equals( iPanelObject ))
            {
                return true;
            }
        }

        return false;
    }

    /*! @brief			選択パネル設定
      @param[in]		bool    選択するかどうか
      @data			2013/06/27
    */
    public void SetSelected( bool iSelected ) {
        // An empty cell can't be selected.
        if ( mType == PanelType.NONE ) { return ; }

        mSelected = iSelected ;
    }

    public void SetPanelType( PanelType iType ) {
        mType       = iType;

        // Setting NONE also clears the selection.
        if( mType == PanelType.NONE ) { mSelected = false ; }
    }

    public void SetTutorialActive( bool iActive ) {
        mIsTutorialActive   = iActive ;
    }

    public void SetColorDown( bool iDown ) {
        // Tints every UIButton under the panel, effects included, and leaves mIsNeutralized
        // unchanged.
        UIButton[]  aContents   = transform.GetComponentsInChildren< UIButton >() ;
        foreach( UIButton aButton in aContents ) {
            aButton.SetColor( iDown ? NEUTRALIZED_COLOR : ORIGINAL_COLOR ) ;
        }
    }

    public void SetHighlightConnectable( bool iEnable ) {
        if( iEnable ) {
            // Three 0.3-second ping-pong tweens pulse the content: scale +0.25, z -10 and a
            // 15-degree turn.
            iTween.ScaleAdd( mPanelContent.gameObject, iTween.Hash( "x", 0.25f, "y", 0.25f, "z", 0.25f,
                             "time", 0.3f, "looptype", iTween.LoopType.pingPong ) ) ;
            iTween.MoveAdd( mPanelContent.gameObject, iTween.Hash( "z", -10.0f, "time", 0.3f, "looptype", iTween.LoopType.pingPong ) ) ;
            iTween.RotateAdd( mPanelContent.gameObject, iTween.Hash( "z", 15.0f, "time", 0.3f, "looptype", iTween.LoopType.pingPong ) ) ;
        } else {
            // Stop halts every iTween on the content, including a ChangePanelContent grow, and the
            // reset also cancels any fall or bounce offset.
            iTween.Stop( mPanelContent.gameObject ) ;
            mPanelContent.transform.localPosition   = Vector3.zero ;
            mPanelContent.transform.localScale      = Vector3.one ;
            mPanelContent.transform.localRotation   = Quaternion.identity ;
        }
    }
}
