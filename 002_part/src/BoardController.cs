/*
 * Builds and runs an 8 by 8 hexagonal puzzle board. At Start it adds one Panel component to each
 * Line_XX/Panel_XX child, fills each panel with random or tutorial content, links every panel to
 * its six neighbours, and builds a 100-slot weighted table from the day's incidence rates, which
 * later refills draw from. A flood fill groups connected panels of the same type into labels in
 * mBoardCheckPanels. IsNoMoreMove reads those labels to decide whether any group of three or more
 * remains and collects those panels into mSuggestPanels. GenerateContentRequest spawns refill
 * content above the board, stacked per line through mOutBoardStack. CombinePanels and
 * SeparatePanels add and remove highlight lights and direction arrows, and other helpers show
 * status indicators and a skill-attack effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class BoardController : MonoBehaviour
{
	// 敵スキルによる表示
	private readonly Vector3 EnemySkillCounterPosition   = new Vector3( 230f, 670f, 0f );
	private readonly Vector3 EnemySkillPowerUpPosition   = new Vector3( 230f, 620f, 0f );
	private readonly Vector3 SkillDefensePosition        = new Vector3( -160f, 620f, 0f );
	private readonly Vector3 SkillAmplifyPosition        = new Vector3( -160f, 670f, 0f );

	/// <summary>
	/// These are Resources paths loaded by the four indicator methods. Each prefab needs a
	/// SpriteText in its children and an iTweenFadeAndSlideIn component on its root.
	/// </summary>
	private const string ENEMY_SKILL_COUNTER_RESOURCE    = "Effect/EFF_EnemySkillCounter";
	private const string ENEMY_SKILL_POWERUP_RESOURCE    = "Effect/EFF_EnemySkillPowerUp";
	private const string SKILL_DEFENSE_RESOURCE          = "Effect/EFF_SkillDefence";
	private const string SKILL_AMPLIFY                   = "Effect/EFF_SkillPowerUp";
	/// <summary>
	/// Frames to yield between bullet holes in DisplaySkillAttack; with a value of 1, one hole
	/// appears per frame.
	/// </summary>
	private const int WAIT_FRAME_SKILL_ATTACK            = 1;

	/// <summary>
	/// Marks a cell in mBoardCheckPanels that has not been labeled yet. Real labels start at 1, and
	/// locked cells are set to -1.
	/// </summary>
	private const int NO_LABEL = 0;

	public Transform PanelBase;
	public Transform PuzzleArrow;
	/// <summary>
	/// Content prefabs indexed by panel type minus one, so type 1 uses element 0. They are used for
	/// initial, refill and changed content.
	/// </summary>
	public Transform[] PanelContents;
	/// <summary>
	/// Type-specific backlight prefabs, also indexed by type minus one, for types 1 through PRIZE.
	/// </summary>
	public Transform[] PanelBackRights;
	public Transform PanelBackLightCommon;
	public Transform PanelBackLightCommonBig;

	public Transform Panel_TimeBomb;
	public Transform Panel_Petrified;
	public Transform Panel_WildCard;

	public Transform UserEffectLocator;

	/// <summary>
	/// Group label per cell, indexed [line, position in line]. A value of 0 means unlabeled, -1
	/// means locked, and any other value is a label id from UpdatePanelLabels.
	/// </summary>
	private int[,] mBoardCheckPanels;
	private int mPanelLabelCount;

	/// <summary>
	/// Holds all 64 Panel components in creation order. The panel at line L and position P sits at
	/// index P*8 + L, which is why lookups by label indices [x, y] use y*8 + x.
	/// </summary>
	private Panel[] mBoardPanels;
	private int mBoardPanelCount;

	/// <summary>
	/// Counts the panels that accepted upper content in FallDownUpperContent.
	/// IsDurlingFallDownContent reports true while this count is non-zero.
	/// </summary>
	private int mWaitUpperContent;

	/// <summary>
	/// Local offsets relative to the parent panel or content. Only z differs between them, which
	/// sets the depth order of the background, lights and arrow.
	/// </summary>
	private readonly Vector3 PANEL_BACKGROUND = new Vector3( 0f, 0f, 100f );
	private readonly Vector3 PANEL_BACKLIGHT = new Vector3( 0f, 0f, 50f );
	private readonly Vector3 PANEL_BACKLIGHT_ROTATE = new Vector3( 0f, 0f, 30f );
	private readonly Vector3 BigLightLocator = new Vector3( 0f, 0f, -30f );
	private readonly Vector3 PANEL_ARROW = new Vector3( 0f, 0f, -50f );

	private const string TypeBackLight = "PanelLightBack";
	private const string RotateBackLight = "PanelLightRotate";
	private const string BigBackLight = "PanelLightBig";

	private Item mCurrentUseItem;

	// 出現確率
	private PanelIncidence mIncidence;
	/// <summary>
	/// Built in ConfigurePanelIncidence. Picking one of its 100 slots uniformly gives each type a
	/// chance equal to its percent.
	/// </summary>
	private PanelType[] mPanelIncidenceArray;
	
	// 最も繋がって数の多いパネルのリスト
	private Panel[] mSuggestPanels;

	private const int NO_SELECT_ITEM = 0;

	/// <summary>
	/// A line whose index modulo 2 equals this value is an upper line. It is drawn half a panel
	/// higher, which shifts which neighbours it touches.
	/// </summary>
	private const int UPPER_LINE_MOD2 = 1;
	private const int BOARD_LINE_LENGTH = 8;
	private const int BOARD_LINE_COUNT = 8;
	/// <summary>
	/// Number of neighbour slots per panel. NextPanels has this length, and slots past the board
	/// edge stay null.
	/// </summary>
	private const int AROUND_PANEL_COUNT = 6;
	// 右隣と左隣のパネルとの直線角度は-60度
	private const float AROUND_PANEL_BETWEEN_ANGLE = -60.0F;

	/// <summary>
	/// パネルの枚数を取得します.
	/// </summary>
	public int GetPanelCount()
	{
		// 8 * 8 = 64 panels.
		return BOARD_LINE_LENGTH * BOARD_LINE_COUNT;
	}
	
	private void Awake()
	{
		// The arrays are allocated here so they exist before Start fills them.
		this.mBoardPanelCount = 0;
		this.mBoardCheckPanels = new int[ BOARD_LINE_LENGTH, BOARD_LINE_COUNT ];
		this.mBoardPanels = new Panel[ BOARD_LINE_LENGTH * BOARD_LINE_COUNT ];
		this.mPanelLabelCount = 0;

		// 画像と座標合わせ込み
		transform.localScale = EL_Singleton<GUIManager>.GetInstance().transform.localScale;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Start()
	{
		// The order of these calls matters. Panels must exist before they are linked, and links
		// must exist before labeling because labeling walks NextPanels. The incidence table must
		// be built before any refill calls GenerateContentRequest. IsNoMoreMove is called here
		// only for its side effect of filling mSuggestPanels.
		this.MakePuzzleBoard();

		this.LinkPuzzlePanels();

		this.ConfigurePanelIncidence();

		this.UpdatePanelLabels();

		this.IsNoMoreMove();
	}

	/// <summary>
	/// 抽選テーブルをもとに出現率をリストを生成する
	/// </summary>
	private void ConfigurePanelIncidence()
	{
		// Rates come from the table for the current quest day. Each rate is a number of slots out
		// of 100.
		this.mIncidence = PanelIncidenceTable.GetPanelIncidence( Quests.GetDay() );

		this.mPanelIncidenceArray = new PanelType[ 100 ];

		// 配置上
		//   → 抽選配列の要素数が 100 であることを確認すること
		//   → 各パネルは10区切りの倍数開始とすること
		int lIndexArray = 0;

		// Types take consecutive runs of slots in this fixed order. For example, Attack 30, Hero
		// 10, Heal 20, BonusCoin 20 and BonusDesign 20 fill slots 0-29, 30-39, 40-59, 60-79 and
		// 80-99. A total above 100 throws IndexOutOfRangeException, and a total below 100 leaves
		// the remaining slots at the enum default.
		for( int lIndexRate = 0; lIndexRate < this.mIncidence.Attack; lIndexRate ++ )
		{
			this.mPanelIncidenceArray[ lIndexArray ] = PanelType.ATTACK;

			lIndexArray ++;
		}
		
		for( int lIndexRate = 0; lIndexRate < this.mIncidence.Hero; lIndexRate ++ )
		{
			this.mPanelIncidenceArray[ lIndexArray ] = PanelType.SPCEICAL;

			lIndexArray ++;
		}
		
		for( int lIndexRate = 0; lIndexRate < this.mIncidence.Heal; lIndexRate ++ )
		{
			this.mPanelIncidenceArray[ lIndexArray ] = PanelType.HEAL;

			lIndexArray ++;
		}
		
		for( int lIndexRate = 0; lIndexRate < this.mIncidence.BonusCoin; lIndexRate ++ )
		{
			this.mPanelIncidenceArray[ lIndexArray ] = PanelType.COIN;

			lIndexArray ++;
		}
		
		for( int lIndexRate = 0; lIndexRate < this.mIncidence.BonusDesign; lIndexRate ++ )
		{
			this.mPanelIncidenceArray[ lIndexArray ] = PanelType.PRIZE;

			lIndexArray ++;
		}
	}
	
	/// <summary>
	/// パズルパネルのオブジェクトを生成
	/// </summary>
	private void MakePuzzleBoard()
	{
		// チュートリアルかどうか.
		bool lIsTutorial = TutorialManager.IsTutorial();

		// The outer index names the Panel_XX child and the inner index names the Line_XX child. As
		// a result, mBoardPanels fills one position at a time across all eight lines.
		for( int lIndexX = 0; lIndexX < BOARD_LINE_COUNT; lIndexX ++ )
		{
			for( int lIndexY = 0; lIndexY < BOARD_LINE_LENGTH; lIndexY ++ )
			{
				string lLineName = string.Format( "Line_{0:00}", lIndexY );
				string lPanelName = string.Format( "Panel_{0:00}", lIndexX );
				Transform lPanelPlace = transform.FindChild( lLineName ).FindChild( lPanelName );

				Transform lPanelContent = (Transform)Instantiate( this.PanelBase );
				lPanelContent.parent = lPanelPlace;
                lPanelContent.localPosition = PANEL_BACKGROUND;
				lPanelContent.localScale = PanelBase.localScale;
				lPanelContent.localRotation = Quaternion.identity;

                // The Panel component is added at runtime, and GetPanel finds panels only through
                // this component.
                lPanelPlace.gameObject.AddComponent<Panel>();
				this.mBoardPanels[ this.mBoardPanelCount ] = lPanelPlace.gameObject.GetComponent<Panel>();

				// In the tutorial, each cell is read from aTutorialBoard[position][line], which
				// gives a fixed layout.
				if( lIsTutorial )
				{
					// ちゅーとりある　システムを切り離し.
					SetPanelContentImmidiate( this.mBoardPanels[ this.mBoardPanelCount ], (PanelType)aTutorialBoard[ lIndexX ][ lIndexY ] );					
				}
				else
				{
					// Integer Random.Range excludes its maximum, so the +1 lets PRIZE be chosen.
					// Each type from ATTACK through PRIZE is equally likely here, and the
					// incidence table is not used.
					int lRandomPanel = UnityEngine.Random.Range( (int)PanelType.ATTACK, (int)PanelType.PRIZE + 1 );
					SetPanelContentImmidiate( this.mBoardPanels[ this.mBoardPanelCount ], (PanelType)lRandomPanel );
				}

				this.mBoardPanelCount ++;
			}
		}
	}

	/// <summary>
	/// ボードに乗っている内容物を再度シャッフルを行います
	/// </summary>
	public void ResetBoardContents()
	{
		// Each panel's content and lock are cleared, then the panel is refilled with an equally
		// likely random type, as on a non-tutorial initial board.
		foreach( Panel panel in this.mBoardPanels )
		{
			panel.SetPanelContent( PanelType.NONE, null );
            panel.SetContentLock( false );
			int lRandomPanel = UnityEngine.Random.Range( (int)PanelType.ATTACK, (int)PanelType.PRIZE + 1 );
			this.SetPanelContentImmidiate( panel, (PanelType)lRandomPanel );
		}
	}

	/// <summary>
	/// 空白になっているパネルをすべて満たす
	/// </summary>
	public void FallDownUpperContent()
	{
		// Each panel decides for itself whether it takes content from above.
		foreach( Panel lPanel in this.mBoardPanels )
		{
			if( lPanel.ReceiveUpperContent() )
			{
				this.mWaitUpperContent ++;
			}
		}
	}

	/// <summary>
	/// 補充のためのアニメーションが動いているか確認
	/// </summary>
	public bool IsDurlingFallDownContent()
	{
		// Returns true while any counted refill remains.
		return !( this.mWaitUpperContent == 0 );
	}

	/// <summary>
	/// 補充のための数値のリセット
	/// </summary>
	public void ResetWaitUpperContent()
	{
		// Zeroes only the per-line stack counts used by GenerateContentRequest; mWaitUpperContent
		// is left unchanged.
		for( int lIndex = 0; lIndex < BOARD_LINE_LENGTH; lIndex ++ )
		{
			this.mOutBoardStack[ lIndex ] = 0;
		}
	}

	// 盤面外パネル流し用スタック
	private int[] mOutBoardStack = new int[ 8 ];

	/// <summary>
	/// 盤面の外からパネルを呼び出す
	/// </summary>
	public GameObject GenerateContentRequest( Panel aRequester, out PanelType iNextContentType )
	{
		// 抽選テーブルをもとに次の発生パネルを決める
		int lPanelID = GetGeneratePanelID();
		
		iNextContentType = (PanelType)lPanelID;

		// The requester's parent is its Line_XX object, so characters 5 and 6 of its name give the
		// line index 0-7. This depends on that naming.
		int lLineNumber = int.Parse( aRequester.transform.parent.name.Substring( 5, 2 ) );

		// Each further request on the same line stacks one slot higher, until
		// ResetWaitUpperContent clears the count.
		this.mOutBoardStack[ lLineNumber ] ++;

		// The new content is parented to the board, not to a panel, and placed above the board.
		Transform	lPanelContent = (Transform)Instantiate( this.PanelContents[ lPanelID - 1 ] );

		lPanelContent.parent = this.transform;
		lPanelContent.localScale = this.PanelContents[ lPanelID - 1 ].localScale;
	
		// 筋数の中心座標計算
		float lLinePositionX = ( lLineNumber - 3 ) * 60f;
		
		// 筋上の位置
		float lLinePotionY = 476f + this.mOutBoardStack[ lLineNumber ] * 68f + ( ( lLineNumber % 2 == UPPER_LINE_MOD2 ) ? 34f : 0f );

		lPanelContent.localPosition = new Vector3( lLinePositionX, lLinePotionY, 0f );
		lPanelContent.localRotation = Quaternion.identity;
		
		return lPanelContent.gameObject;
	}

	// チュートリアル用盤面セルの中身
	private int[][] aTutorialBoard = new int[][]{
		new int[]{ 1, 4, 2, 1, 2, 1, 5, 1 },
		new int[]{ 3, 2, 3, 1, 3, 1, 5, 5 },
		new int[]{ 1, 3, 5, 1, 4, 2, 5, 3 },
		new int[]{ 2, 4, 4, 5, 2, 3, 5, 5 },
		new int[]{ 1, 1, 1, 2, 1, 1, 1, 1 },
		new int[]{ 2, 3, 4, 4, 2, 3, 5, 2 },
		new int[]{ 1, 4, 3, 4, 3, 4, 5, 2 },
		new int[]{ 1, 4, 3, 1, 5, 5, 5, 2 }
	};

	/// <summary>
	/// パネルの上下左右でのつながりを調べる
	/// </summary>
	private void LinkPuzzlePanels()
	{
		// Each panel gets an UpperPanel, which is null on the top position, and links to its six
		// neighbours.
		for( int lIndexX = 0; lIndexX < BOARD_LINE_COUNT; lIndexX ++ )
		{
			for( int lIndexY = 0; lIndexY < BOARD_LINE_LENGTH; lIndexY ++ )
			{
				Panel lCurrent = this.GetPanel( lIndexX, lIndexY );
				lCurrent.UpperPanel = this.GetPanel( lIndexX, lIndexY + 1 );
				lCurrent.NextPanels = new Panel[ AROUND_PANEL_COUNT ];
				this.SetAroundPanels( lCurrent, lIndexX, lIndexY );
			}
		}
	}

	/// <summary>
	/// 指定座標のパネルを返却
	/// </summary>
	private Panel GetPanel( int iPositionX, int iPositionY )
	{
		// Coordinates are (line, position in line). Anything outside 0-7, or a missing child,
		// returns null, which is how neighbours past the edge become null.
		if( iPositionX < 0 || BOARD_LINE_COUNT <= iPositionX )
		{
			return null;
		}
		
		if( iPositionY < 0 || BOARD_LINE_LENGTH <= iPositionY )
		{
			return null;
		}
		
		string lLineName = string.Format( "Line_{0:00}", iPositionX );
		Transform lLine = transform.FindChild( lLineName );
		
		if( lLine == null )
		{
			return null;
		}
		
		string lPanelName = string.Format( "Panel_{0:00}", iPositionY );
		Transform lPanel = lLine.FindChild( lPanelName );
		
		if( lPanel == null )
		{
			return null;
		}
		
		// Returns null if the Panel component has not been added yet, so this is usable only after
		// MakePuzzleBoard.
		return lPanel.GetComponent<Panel>();
	}

	/// <summary>
	/// 指定座標の周りのパネル数をかぞえる
	/// </summary>
	private int GetAroundPanelCount( int iPositionX, int iPositionY )
	{
		bool	lUpperLine = iPositionX % 2 == UPPER_LINE_MOD2;

		int lCount = AROUND_PANEL_COUNT;

		if( iPositionY == 0 ) { lCount --; }
		if( iPositionY + 1 == BOARD_LINE_LENGTH ) { lCount --; }
		
		if( iPositionX == 0 ) { lCount --; }
		if( iPositionX + 1 == BOARD_LINE_COUNT ) { lCount --; }
		
		if( lUpperLine )
		{
			if( this.GetPanel( iPositionX + 1, iPositionY + 1 ) == null ) { lCount --; }
			if( this.GetPanel( iPositionX - 1, iPositionY + 1 ) == null ) { lCount --; }
		}
		else
		{
			if( this.GetPanel( iPositionX + 1, iPositionY - 1 ) == null ) { lCount --; }
			if( this.GetPanel( iPositionX - 1, iPositionY - 1 ) == null ) { lCount --; }
		}

		return lCount;
	}

	/// <summary>
	/// 上下左右のパネルにリンクを貼る
	/// </summary>
	private void SetAroundPanels( Panel iPanel, int iPositionX, int iPositionY )
	{
		// NextPanels is filled in the order up, upper-right, lower-right, down, lower-left,
		// upper-left. SetArrow turns -60 degrees per direction step, so a direction index matches
		// this order.
		bool lUpperLine = iPositionX % 2 == UPPER_LINE_MOD2;
		int lIndexArray = 0;

		iPanel.NextPanels[ lIndexArray ] = this.GetPanel( iPositionX, iPositionY + 1 );
		lIndexArray ++;

		iPanel.NextPanels[ lIndexArray ] = this.GetPanel( iPositionX + 1, iPositionY + ( lUpperLine ? 1 : 0 ) );
		lIndexArray ++;
		
		iPanel.NextPanels[ lIndexArray ] = this.GetPanel( iPositionX + 1, iPositionY + ( lUpperLine ? 0 : -1 ) );
		lIndexArray ++;

		iPanel.NextPanels[ lIndexArray ] = this.GetPanel( iPositionX, iPositionY - 1 );
		lIndexArray ++;
		
		iPanel.NextPanels[ lIndexArray ] = this.GetPanel( iPositionX - 1, iPositionY + ( lUpperLine ? 0 : -1 ) );
		lIndexArray ++;
		
		iPanel.NextPanels[ lIndexArray ] = this.GetPanel( iPositionX - 1, iPositionY + ( lUpperLine ? 1 : 0 ) );
		lIndexArray ++;
	}

    /// <summary>
    /// 盤面の指定位置のコンテンツを即座に切り替え
    /// </summary>
    public void SetPanelContentImmidiate( Panel iPanel, PanelType iType )
    {
        // A null panel is logged and ignored.
        if( iPanel == null )
        {
            Debug.LogError( "Invalid Panel" );
            return;
        }

        // A locked panel is unlocked before new content goes in.
        if( iPanel.GetPanelState() == PanelState.LOCKED )
        {
            iPanel.SetContentLock( false );
        }

        // TIMEBOMB, WILDCARD and PETRIFIED have their own prefabs. Every other type must be a
        // valid PanelContents index after subtracting one.
        Transform lPanelContent;
        // お邪魔タイマー爆弾
        if ( iType == PanelType.TIMEBOMB)
        {
            lPanelContent = (Transform)Instantiate( this.Panel_TimeBomb );
        }
        //！変身ワイルドカード
        else if ( iType == PanelType.WILDCARD)
        {
            lPanelContent = (Transform)Instantiate( this.Panel_WildCard );
        }
        //！変身石化
        else if ( iType == PanelType.PETRIFIED)
        {
            lPanelContent = (Transform)Instantiate( this.Panel_Petrified );
        }
        //デフォルト　はじめのパネルコンテンツ作成
        else
        {
            lPanelContent = (Transform)Instantiate( this.PanelContents[ (int)iType - 1 ] );
        }
        lPanelContent.parent = iPanel.transform;
        lPanelContent.localScale = Vector3.one;
        lPanelContent.localPosition = Vector3.zero;
        lPanelContent.localRotation = Quaternion.identity;
        
        // The Panel receives both the type and the new content object.
        iPanel.SetPanelContent( iType, lPanelContent.gameObject );

    }

    public void ChangePanelContentImmidiate( Panel iPanel, PanelType iType )
    {
        if( iPanel == null )
        {
            Debug.LogError( "Invalid Panel" );
            return;
        }

        // Unlike SetPanelContentImmidiate, this method neither unlocks the panel nor has prefabs
        // for TIMEBOMB, WILDCARD or PETRIFIED. The type must index PanelContents after subtracting
        // one.
        Transform lPanelContent;

        //デフォルト　コンテンツ作成
        lPanelContent = (Transform)Instantiate( this.PanelContents[ (int)iType - 1 ] );

        lPanelContent.parent = iPanel.transform;
        // The content starts at zero scale, so it stays invisible until something changes its
        // scale.
        lPanelContent.localScale = Vector3.zero;
        lPanelContent.localPosition = Vector3.zero;
        lPanelContent.localRotation = Quaternion.identity;
        
        iPanel.ChangePanelContent( iType, lPanelContent.gameObject );
    }

    /// <summary>
    /// 敵のスキルカウンターを表示
    /// </summary>
    /// <param name="iTurn">ターン数</param>
    public void DisplayEnemySkillCounter( int iTurn )
    {
        // The indicator is found by its child name, so any earlier one is replaced. Destroy takes
        // effect only at the end of the frame.
        Transform aChild = transform.FindChild( "Counter" );
        if( aChild != null )
        {
            Destroy( aChild.gameObject );
        }

        // The prefab is loaded again on every call.
        Transform aResource = Resources.Load( ENEMY_SKILL_COUNTER_RESOURCE, typeof( Transform ) ) as Transform;
        Transform aTransform = (Transform)Instantiate( aResource );
        aTransform.name = "Counter";
        aTransform.parent = this.transform;
        aTransform.localPosition = EnemySkillCounterPosition;

        SpriteText aText = aTransform.GetComponentInChildren<SpriteText>();
        aText.Text = iTurn.ToString();

        iTweenFadeAndSlideIn aiTween = aTransform.GetComponent<iTweenFadeAndSlideIn>();
        // Starts the fade-and-slide entry animation on the new indicator.
        aiTween.Action();
    }

    /// <summary>
    /// 敵のスキルカウンターを非表示
    /// </summary>
    public void UnDisplayEnemySkillCounter()
    {
        Transform aChild = transform.FindChild( "Counter" );
        if( aChild != null )
        {
            Destroy( aChild.gameObject );
        }
    }

    /// <summary>
    /// 敵の攻撃力上昇を表示
    /// </summary>
    /// <param name="iPercentage">上昇パーセンテージ</param>
    public void DisplayEnemySkillPowerUp( int iPercentage )
    {
        // Uses the same replace-by-name pattern as the counter, under the name "PowerUp".
        Transform aChild = transform.FindChild( "PowerUp" );
        if( aChild != null )
        {
            Destroy( aChild.gameObject );
        }

        Transform aResource = Resources.Load( ENEMY_SKILL_POWERUP_RESOURCE, typeof( Transform ) ) as Transform;
        Transform aTransform = (Transform)Instantiate( aResource );
        aTransform.name = "PowerUp";
        aTransform.parent = this.transform;
        aTransform.localPosition = EnemySkillPowerUpPosition;

        SpriteText aText = aTransform.GetComponentInChildren<SpriteText>();
        aText.Text = iPercentage.ToString();

        iTweenFadeAndSlideIn aiTween = aTransform.GetComponent<iTweenFadeAndSlideIn>();
        aiTween.Action();
    }

    /// <summary>
    /// スキル防御効果の表示
    /// </summary>
    /// <param name="iLastTurn">効果の残りターン</param>
    public void DisplaySkillDefenceTurn( int iLastTurn )
    {
        Transform aChild = transform.FindChild( "Defence" );
        if( aChild != null )
        {
            Destroy( aChild.gameObject );
        }

        // When zero turns are left, the indicator is only removed and not shown again.
        if( iLastTurn == 0 ) { return; }

        Transform aResource = Resources.Load( SKILL_DEFENSE_RESOURCE, typeof( Transform ) ) as Transform;
        Transform aTransform = (Transform)Instantiate( aResource );
        aTransform.name = "Defence";
        aTransform.parent = this.transform;
        aTransform.localPosition = SkillDefensePosition;

        SpriteText aText = aTransform.GetComponentInChildren<SpriteText>();
        aText.Text = iLastTurn.ToString();

        iTweenFadeAndSlideIn aiTween = aTransform.GetComponent<iTweenFadeAndSlideIn>();
        aiTween.Action();
    }

    /// <summary>
    /// スキル攻撃効果の表示
    /// </summary>
    /// <param name="iEffect">効果</param>
    public void DisplaySkillAmplifyState( int iEffect )
    {
        Transform aChild = transform.FindChild( "Amplify" );
        if( aChild != null )
        {
            Destroy( aChild.gameObject );
        }

       // An effect of zero only removes the indicator.
       if( iEffect == 0 ) { return; }

        Transform aResource = Resources.Load( SKILL_AMPLIFY, typeof( Transform ) ) as Transform;
        Transform aTransform = (Transform)Instantiate( aResource );
        aTransform.name = "Amplify";
        aTransform.parent = this.transform;
        aTransform.localPosition = SkillAmplifyPosition;

        SpriteText aText = aTransform.GetComponentInChildren<SpriteText>();
        aText.Text = iEffect.ToString();

        iTweenFadeAndSlideIn aiTween = aTransform.GetComponent<iTweenFadeAndSlideIn>();
        aiTween.Action();
    }

    /// <summary>
    /// ユーザスキル攻撃のエフェクトを表示
    /// </summary>
    /// <param name="iSkillLv">スキルレベル</param>
    public IEnumerator DisplaySkillAttack( int iSkillLv )
    {
        // This is an IEnumerator, so it runs only when started as a coroutine. It spawns four
        // holes per skill level; for example, level 3 spawns 12 holes over 12 frames.
        int aBulletHoleCount = iSkillLv * 4;
        Transform aBulletHoleResource = Resources.Load( "Effect/EFF_SkillAttack", typeof( Transform ) ) as Transform;

        for( int aIndex = 0; aIndex < aBulletHoleCount; aIndex++ )
        {
            // Float Random.Range includes both ends. Positions and scales are local to
            // UserEffectLocator.
            float aX = UnityEngine.Random.Range( -80.0F, 140.0F );
            float aY = UnityEngine.Random.Range( -20.0F, 60.0F );
            float aScale = UnityEngine.Random.Range( 40.0F, 70.0F );

            Transform aBulletHole = (Transform)Instantiate( aBulletHoleResource );
            aBulletHole.parent = this.UserEffectLocator;
            aBulletHole.localPosition = new Vector3( aX, aY, 0F );
            aBulletHole.localScale = Vector3.one * aScale;

            for( int aWait = 0; aWait < WAIT_FRAME_SKILL_ATTACK; aWait++ ) { yield return null; }
        }

        // The children are copied first so the set is fixed before destruction. Every child of the
        // locator at this point is destroyed after 1 second, including children this call did not
        // make.
        Transform[] aChilds = new Transform[ this.UserEffectLocator.GetChildCount() ];
        for( int aIndex = 0; aIndex < this.UserEffectLocator.GetChildCount(); aIndex++ )
        {
            aChilds[ aIndex ] = this.UserEffectLocator.GetChild( aIndex );
        }

        foreach( Transform aTransform in aChilds )
        {
            Destroy( aTransform.gameObject, 1.0F );
        }
    }

    /// <summary>
    /// パズルを完遂できるか判定する
    /// </summary>
    public bool IsNoMoreMove()
    {
        // Labels are refreshed first so the counts match the current board.
        this.UpdatePanelLabels();
		// One counter per possible label. Labels run from 1 up to at most 64, so index 0 stays
		// empty.
		int[] lLabelPanelCount = new int[ this.GetPanelCount() + 1 ];

		for( int lIndexX = 0; lIndexX < BOARD_LINE_COUNT; lIndexX ++ )
		{
			for( int lIndexY = 0; lIndexY < BOARD_LINE_LENGTH; lIndexY ++ )
			{
                // Locked cells, which UpdatePanelLabels marks as -1, are not counted.
                if( mBoardCheckPanels[ lIndexX, lIndexY ] == -1 ) continue;

				lLabelPanelCount[ this.mBoardCheckPanels[ lIndexX, lIndexY ] ] ++;
			}
		}
		
		// 二回目計算による配列生成
		// つながり要素数３以上ラベル認識
		int lPanelCountGreaterEqual3 = 0;
		// Counts the labels that have three or more panels, while lPanelCountGreaterEqual3 sums
		// their panels. For example, groups of 4, 2 and 3 give 2 labels and 7 panels.
		int lPanelCountArrayForGreaterEqual3 = 0;
		
		for( int lIndex = 0; lIndex < lLabelPanelCount.Length; lIndex ++ )
		{
			if( 3 <= lLabelPanelCount[ lIndex ] )
			{
				lPanelCountGreaterEqual3 += lLabelPanelCount[ lIndex ];

				lPanelCountArrayForGreaterEqual3 ++;
			}
		}
		
		// 敵１体３以上つながり要素数とラベル認識を 記録した配列　生成
		this.mSuggestPanels = new Panel[ lPanelCountGreaterEqual3 ];

		// Holds the ids of the qualifying labels, such as 1 and 3 in that example.
		int[] lLabelForGreaterEqual3 = new int[ lPanelCountArrayForGreaterEqual3 ];
		lPanelCountArrayForGreaterEqual3 = 0;
		for( int lIndex = 0; lIndex < lLabelPanelCount.Length; lIndex ++ )
		{
			if( 3 <= lLabelPanelCount[ lIndex ] )
			{
				lLabelForGreaterEqual3[ lPanelCountArrayForGreaterEqual3 ] = lIndex;
				lPanelCountArrayForGreaterEqual3 ++;
			}
		}
		
		// Every panel whose label qualifies goes into mSuggestPanels in scan order. The array was
		// sized to hold exactly these panels.
		int lPanelLabelListIndex = 0;
		for( int lIndexX = 0; lIndexX < BOARD_LINE_COUNT; lIndexX ++ )
		{
			for( int lIndexY = 0; lIndexY < BOARD_LINE_LENGTH; lIndexY ++ )
			{
				for( int lIndexLabel = 0; lIndexLabel < lPanelCountArrayForGreaterEqual3; lIndexLabel ++ )
				{
					if( this.mBoardCheckPanels[ lIndexX, lIndexY ] == lLabelForGreaterEqual3[ lIndexLabel ] )
					{
						this.mSuggestPanels[ lPanelLabelListIndex ] = this.mBoardPanels[ lIndexY * BOARD_LINE_LENGTH + lIndexX ];
						lPanelLabelListIndex ++;
					}
				}
			}
		}
		
		int lMaxCount = 0;
		for( int lIndex = 0; lIndex < lLabelPanelCount.Length; lIndex ++ )
		{
			// 最も長い配列要素数になるラベルを探す
			if( lMaxCount < lLabelPanelCount[ lIndex ] )
			{
				lMaxCount = lLabelPanelCount[ lIndex ];
			}
		}

		// 3以上つながるラベルが存在しなければ
        if( lMaxCount < 3 )
		{
            // True means no group of three or more remains. With groups of 4, 2 and 3 the maximum
            // is 4, so the result is false.
            return true;
		}

		return false;
    }

	/// <summary>
	/// 最も繋がって数の多いパネルを推奨パネルにセット
	/// </summary>
	private void SetMaxLengthLabelToSuggestPanels( int iLabelID, int iLength )
	{
		// iLength must equal the number of cells with label iLabelID. A smaller value overflows
		// the array, and a larger one leaves trailing nulls.
		this.mSuggestPanels = new Panel[ iLength ];
		int lPanelLabelListIndex = 0;
		for( int lIndexX = 0; lIndexX < BOARD_LINE_COUNT; lIndexX ++ )
		{
			for( int lIndexY = 0; lIndexY < BOARD_LINE_LENGTH; lIndexY ++ )
			{
				if( this.mBoardCheckPanels[ lIndexX, lIndexY ] == iLabelID )
				{
					this.mSuggestPanels[ lPanelLabelListIndex ] = this.mBoardPanels[ lIndexY * BOARD_LINE_LENGTH + lIndexX ];
					lPanelLabelListIndex ++;
				}
			}
		}
	}

    /// <summary>
    /// いろいろラベリング
    /// </summary>
    private void UpdatePanelLabels()
    {
		// Every cell is reset to unlabeled so no label from the previous board survives.
		for( int lIndexX = 0; lIndexX < BOARD_LINE_COUNT; lIndexX ++ )
		{
			for( int lIndexY = 0; lIndexY < BOARD_LINE_LENGTH; lIndexY ++ )
			{
				this.mBoardCheckPanels[ lIndexX, lIndexY ] = NO_LABEL;
			}
		}
		
		// 隣接ラベリング
		// パネルの種類 ルール
		// 
		// 	「１：相性ダメージ」「２：無属性ダメージ」「スキル」「コイン」「デザイン」
		// 	この間をつないでください
		
		this.mPanelLabelCount = 1;

		// Each cell that is still unlabeled starts a new group, and LabelingNextPanels spreads
		// that label to every connected panel of the same type. Labels therefore count up from 1
		// in scan order.
		for( int lIndexX = 0; lIndexX < BOARD_LINE_COUNT; lIndexX ++ )
		{
			for( int lIndexY = 0; lIndexY < BOARD_LINE_LENGTH; lIndexY ++ )
			{
				if( this.mBoardCheckPanels[ lIndexX, lIndexY ] != NO_LABEL ) continue;
					
				this.mBoardCheckPanels[ lIndexX, lIndexY ] = this.mPanelLabelCount;
				this.LabelingNextPanels( this.mPanelLabelCount, this.mBoardPanels[ lIndexY * BOARD_LINE_LENGTH + lIndexX ] );
				this.mPanelLabelCount ++;
			}
		}

		// Locked panels are marked after the flood fill, so during labeling they still join and
		// connect neighbours of the same type. The -1 only removes them from the counts in
		// IsNoMoreMove.
		for( int lIndexX = 0; lIndexX < BOARD_LINE_COUNT; lIndexX ++ )
		{
			for( int lIndexY = 0; lIndexY < BOARD_LINE_LENGTH; lIndexY ++ )
			{
                if( this.mBoardPanels[ lIndexY * BOARD_LINE_LENGTH + lIndexX ].GetPanelState() == PanelState.LOCKED )
                {
                    this.mBoardCheckPanels[ lIndexX, lIndexY ] = -1;
                }
            }
		}
    }

    /// <summary>
    /// 再帰で番号カウントを実施
    /// </summary>
    private void LabelingNextPanels( int iPanelID, Panel iPanel )
    {
        // A null panel is logged and ends this branch.
        if( iPanel == null )
        {
            Debug.LogError( "Argument Panel is Null" );
            return;
        }
        PanelType lType = iPanel.GetPanelType();

        // Null slots at the edges are skipped. Because a cell is labeled before it is visited,
        // recursion is bounded by the 64 panels.
        foreach( Panel lPanel in iPanel.NextPanels )
        {
            if( lPanel == null ) continue;
            // Line and position are parsed from the Line_XX parent name and from characters 6 and
            // 7 of the Panel_XX name. This matches the [line, position] layout of
            // mBoardCheckPanels.
            int lLinePlace = int.Parse( lPanel.transform.parent.name.Substring( 5, 2 ) );
            int lPanelPlace = int.Parse( lPanel.transform.name.Substring( 6, 2 ) );

			// Cells that already have a label are skipped, which stops revisits.
			if( this.mBoardCheckPanels[ lLinePlace, lPanelPlace ] != NO_LABEL ) continue;
			
			if( lType == lPanel.GetPanelType() )
			{
				this.mBoardCheckPanels[ lLinePlace, lPanelPlace ] = iPanelID;
				this.LabelingNextPanels( iPanelID, lPanel );
			}
        }
    }

    /// <summary>
    /// パネルが選択された際の周りのパネルへのインタラクト 諸々を統合
    /// </summary>
    private void SetBackLightPanel( Panel iPanel, bool iSet )
    {
        // Only content types 1 through PRIZE have backlight prefabs; any other type leaves the
        // panel untouched.
        int lPanelType = (int)iPanel.GetPanelType();

        if( lPanelType <= 0 || (int)PanelType.PRIZE < lPanelType ) { return; }
        if( iPanel == null ) { return; }
        // The type light lives under the panel's content object, while the rotating light lives
        // under the panel itself.
        Transform lPanelLightCommon = iPanel.GetPanelContent().transform.FindChild( TypeBackLight );
        Transform lPanelRotateLight = iPanel.transform.FindChild( RotateBackLight );

        if( iSet )
        {
            // 選択エフェクトを　生成
            if( lPanelRotateLight == null )
            {
                lPanelRotateLight = (Transform)Instantiate( this.PanelBackLightCommon );
                lPanelRotateLight.name = RotateBackLight;
                lPanelRotateLight.parent = iPanel.transform;
                lPanelRotateLight.localScale = Vector3.one;
                lPanelRotateLight.localPosition = PANEL_BACKLIGHT_ROTATE;
				lPanelRotateLight.localRotation = Quaternion.identity;
				lPanelRotateLight.animation.Play();
			}
            else
            {
                Debug.LogWarning( "This Panel already has rotatelight" );
            }

            if( lPanelLightCommon == null )
            {
                lPanelLightCommon = (Transform)Instantiate( this.PanelBackRights[ lPanelType - 1 ] );
                lPanelLightCommon.name = TypeBackLight;
                lPanelLightCommon.parent = iPanel.GetPanelContent().transform;
                lPanelLightCommon.localScale = Vector3.one;
                lPanelLightCommon.localPosition = PANEL_BACKLIGHT;
                lPanelLightCommon.localRotation = Quaternion.identity;
                // The panel is marked selected only when the type light is newly made. A repeat
                // call only logs a warning.
                iPanel.SetSelected( true );
            }
            else
            {
                Debug.LogWarning( "This Panel already has backright" );
            }   
        }
        else
        {
            if( lPanelRotateLight != null )
            {
                Destroy( lPanelRotateLight.gameObject );
            }

            if( lPanelLightCommon != null )
            {
                Destroy( lPanelLightCommon.gameObject );
                // Selection is cleared only if a type light was found.
                iPanel.SetSelected( false );
            }
            else
            {
                Debug.LogWarning( "This Panel no backright" );
            }
        }

        // After any change, the rotating light of every panel is refreshed with the chain count
        // read from PuzzleUserController.
        int lChainCount = PuzzleUserController.mChainCount;

        foreach( Panel lPanel in this.mBoardPanels )
        {
            lPanel.UpdateRotateBackLight( lChainCount );
        }
    }

	/// <summary>
	/// 連鎖可能数を掲示　連鎖が切れた際は　iEnable に　 false を
    /// 推奨 Panels に true
	/// </summary>
    public void SetBigLightPanel( Panel iPanel, bool iEnable )
    {
        if( iPanel == null ) { return; }
        Transform lPanelBigLight = iPanel.transform.FindChild( BigBackLight );
        
        // When the light is requested and already present, nothing happens; a call with false
        // removes an existing light.
        if( iEnable && lPanelBigLight == null )
        {
            lPanelBigLight = (Transform)Instantiate( this.PanelBackLightCommonBig );
            lPanelBigLight.name = BigBackLight;
            lPanelBigLight.parent = iPanel.transform;
            lPanelBigLight.localScale = Vector3.one * 150f;
            lPanelBigLight.localPosition = BigLightLocator;
            lPanelBigLight.localRotation = Quaternion.identity;
        }
        else if( !iEnable && lPanelBigLight != null )
        {
            Destroy( lPanelBigLight.gameObject );
        }
    }

    /// <summary>
    /// 指定方向を示す矢印を配置
    /// </summary>
    private void SetArrow( Panel iPanel, int iDirection )
    {
        if( iPanel == null ) { return; }
        // Instantiate appends "(Clone)" to the object name, so this lookup finds an arrow only if
        // the prefab object is named PuzzleArrow. A panel holds at most one arrow.
        Transform lPuzzleArrow = iPanel.transform.FindChild( "PuzzleArrow(Clone)" );
        if( lPuzzleArrow != null ) { return; }

        lPuzzleArrow = (Transform)Instantiate( this.PuzzleArrow );
        lPuzzleArrow.parent = iPanel.transform;
        lPuzzleArrow.localScale = PuzzleArrow.localScale;
        lPuzzleArrow.localPosition = PANEL_ARROW;
        // The arrow turns by the direction index times -60 degrees about z. For example, direction
        // 2 gives -120 degrees, which points at the lower-right neighbour in the SetAroundPanels
        // order.
        lPuzzleArrow.localRotation = Quaternion.Euler( new Vector3( 0f, 0f, iDirection * AROUND_PANEL_BETWEEN_ANGLE ) );
        iPanel.SetSelected( true );
    }

    /// <summary>
    /// 指定方向矢印の解除
    /// </summary>
    private void UnsetArrow( Panel iPanel )
    {
        if( iPanel == null ) { return; }
        Transform lPuzzleArrow = iPanel.transform.FindChild( "PuzzleArrow(Clone)" );
        if( lPuzzleArrow == null ) { return; }
        Destroy( lPuzzleArrow.gameObject );

        // Selection is cleared only when an arrow was actually removed.
        iPanel.SetSelected( false );
    }

    /// <summary>
    /// パネルが重なる場合の処理
    /// </summary>
    public void CombinePanels( Panel iCurrentPanel, Panel iNextPanel, int iDirection )
    {
        if( iNextPanel == null ) { return; }

        SetBackLightPanel( iNextPanel, true );

        // A direction of -1 means no arrow is placed, but the next panel is still highlighted.
        if( iDirection != -1 )
        { 
            // The arrow goes on the current panel and points toward the next one.
            this.SetArrow( iCurrentPanel, iDirection );
        }
    }

    /// <summary>
    /// タッチ解除
    /// </summary>
    public void SeparatePanels( Panel iPreviousPanel, Panel iCurrentPanel )
    {
        if( iCurrentPanel == null ) { return; }

        SetBackLightPanel( iCurrentPanel, false );

        // The previous panel's arrow is removed when a previous panel is given, because
        // CombinePanels puts the arrow on the panel it leads from. Otherwise the current panel's
        // arrow is removed.
        if( iPreviousPanel != null )
        {
            UnsetArrow( iPreviousPanel );
        }
        else
        {
            UnsetArrow( iCurrentPanel );
        }
    }

    // いろいろゲットメソッド
    public Panel[] GetBoardPanels()
    {
        return this.mBoardPanels;
    }

    // チュートリアルなどで生成を抑制させるパネルを洗い出し
    public Panel[] GetBoardLockPanels()
    {
        // Two passes: the first counts locked panels, and the second fills an array of exactly
        // that size.
        int lCount = 0;
        foreach( Panel p in this.mBoardPanels){
            if (p.GetPanelState () == PanelState.LOCKED) {
                lCount++;
            }
        }
        Panel[] lLockPanels = new Panel[lCount];
        lCount = 0;
        foreach( Panel p in this.mBoardPanels){
            if (p.GetPanelState () == PanelState.LOCKED) {
                lLockPanels[lCount] = p;
                lCount++;
            }
        }
        return lLockPanels;
    }

    /// <summary>
    /// 推奨パネルゲット
    /// </summary>
    public void SetSuggest( bool iEnable )
    {
    }
	
    /// <summary>
    /// 使用中のアイテムを取得する
    /// </summary>
	public Item GetUseItem()
	{
		return this.mCurrentUseItem;
	}

    /// <summary>
    /// アイテムの使用状態をセットする
    /// </summary>
	public void SetUseItem( Item iItem )
	{
		this.mCurrentUseItem = iItem;
	}
	
	/// <summary>
	/// 番組パターンからパネルIDを取得
	/// </summary>
	private int GetGeneratePanelID()
	{
		// One of the 100 slots is picked uniformly, so each type's chance in percent equals its
		// slot count.
		int lPanelID = (int)this.mPanelIncidenceArray[ UnityEngine.Random.Range( 0, 100 ) ];

		// During the tutorial, PRIZE refills are replaced by ATTACK.
		if( TutorialManager.IsTutorial() && lPanelID == (int)PanelType.PRIZE )
		{
			return (int)PanelType.ATTACK;
		}
		
		return lPanelID;
	}
}
