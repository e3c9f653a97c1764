//======================================================================
//概　要：プレイヤー制御。
//======================================================================

//インクルード　　--------------------------------------------------------

using UnityEngine;
using System.Collections;

/// <summary>
///	プレイヤー制御コンポーネント。
/// </summary>
public class PuzzleUserController : MonoBehaviour
{
    /// <summary>
    /// Prefab that Start clones UseIndicatorCount times to build the combo indicators. Each clone
    /// must carry a ComboIndicator component, because Start reads that component with GetComponent.
    /// </summary>
    public Transform IndicatorResource;

    /// <summary>
    /// Indicators are reused in rotation. A chain of n panels shows the indicator at index n %
    /// UseIndicatorCount, so with 3 indicators a chain of 4 uses index 1 and a chain of 6 uses
    /// index 0.
    /// </summary>
    public int UseIndicatorCount = 3;
	/// <summary>
	/// Frames between the destruction start of one chained panel and the next. With 10, the panels
	/// start at frames 0, 10, 20 and so on.
	/// </summary>
	public int DestructionIntervalFrame = 10;
	/// <summary>
	/// Frames from a panel's destruction start to its removal from the board. It also sets the
	/// length of the whole schedule: a chain of 4 with 10 and 20 ends at frame 3*10+20=50.
	/// </summary>
	public int DestructionEffectFrame = 20;
	
	//ChainEvaluation中、判定しているパネルの数
	private int[] mPanelCounts = new int[(int)PanelType.MAX];
	
	//予爆を除去するパネルとのつながりをもっとも小さくする（常に先頭から判定を行う）
	private const int DestructionEffectPerPanelMax = 2;
	
	//提案開始待ち時間
	private const float SUGGEST_PANEL_INTERVAL = 8.0f;
	
	//エフェクト関連
	
	//弾の演出　演出待機時間
	private const int EFFECT_BULLET_WAIT = 2;
	private const int EFFECT_BULLET_SCALE_ANIAMATION_FRAME = 4;
	
	//攻撃パネルの攻撃モーション　銃を捻る
	private const int EFFECT_ATTACK = 4;
	/// <summary>
	/// Degrees added to the attack effect's z rotation on each of its EFFECT_ATTACK frames. It
	/// therefore turns from the starting 40 degrees to 40+4*5=60.
	/// </summary>
	private const float EFFECT_ATTACK_GUN_ROTATE = 5.0f;
	
	//パネル破壊演出ファイルパス
	private const string PANEL_DESTRUCTION_PATH = "Objects/PuzzlePanels/PanelDestruction_{0:00}";
	
	//タップ時パネル破壊開始演出ファイルパス
	private const string PANEL_DESTRUCTION_START = "Objects/PuzzlePanels/EffectPanelHit";
	
	//スワイプ終了時パネル破壊終了演出ファイルパス
	private const string PANEL_DESTRUCTION_END = "Objects/PuzzlePanels/EffectPanelHitEnd";
	
	public Transform HIT_EFFECT_START;
	public Transform HIT_EFFECT_END;
	
	/// <summary>
	/// Backtracking looks at the panel two places from the tail, so the chain needs at least two
	/// panels for that check.
	/// </summary>
	const int HAS_MINIMUM_CHAIN = 2;
	/// <summary>
	/// A released chain is destroyed only if it has at least this many panels and is not shorter
	/// than mTutorialCombo.
	/// </summary>
	const int HAS_VALID_CHAIN = 3;
	/// <summary>
	/// The big highlight moves to the tail once the count before adding a panel is at least 3,
	/// which means from the fourth panel onward.
	/// </summary>
	const int UNLOCK_CHAIN_COUNT = 3;
	
	//------------------------------------------------
	
	private Panel mExplodePanel;

    /// <summary>
    /// パズルゲーム終了可能フラグ
    /// </summary>
    private bool                  mIsTerminatable;

    /// <summary>
    /// パズルパネルレイヤーマスク。
    /// </summary>
    private LayerMask   mPuzzlePanelMask;
    /// <summary>
    /// Set when a valid chain is released and cleared on the scheduled last frame. While it is set,
    /// Update runs DestructionEffect and reads no touches.
    /// </summary>
    private bool        mIsDestruction;
    /// <summary>
    /// Frame index within the current destruction. It is zeroed on release and incremented at the
    /// end of each DestructionEffect call.
    /// </summary>
    private int         mDestructionFrameCount;
    /// <summary>
    /// Frame on which the board drops its upper content, the chain is cleared and ChainAffect
    /// applies the results.
    /// </summary>
    private int         mScheduledDestructionEffectFrame;
    /// <summary>
    /// The panel removed most recently by DestructionEffect, so the next removal can separate the
    /// link between the two.
    /// </summary>
    private Panel       mPastPanel;
    /// <summary>
    /// Cleared on every destruction frame and set again only through SetFlushChecked. A caller can
    /// use it to see whether a destruction has run since its last check.
    /// </summary>
    private bool        mIsFlushChecked;

    /// <summary>
    /// Number of panels in the current chain. Entries 0 to mChainCount-1 of mChainPanel hold the
    /// chain in touch order. The field is static, so every instance shares it.
    /// </summary>
    public static int   mChainCount;
    /// <summary>
    /// Sized in Start to the board's panel count, so a chain can hold every panel on the board.
    /// </summary>
    private Panel[]     mChainPanel;
    /// <summary>
    /// Minimum chain length for the tutorial. Awake sets it to 0, so only HAS_VALID_CHAIN applies
    /// until SetTutorialValidCombo changes it.
    /// </summary>
    private int         mTutorialCombo;

    private PuzzleSystem    mPuzzleSystem;
    private BoardController     mBoard;

    /// <summary>
    /// Next chain positions whose destruction start and whose removal are still pending. Each index
    /// advances by one when its scheduled frame is reached.
    /// </summary>
    private int mDestructionStartIndex;
    private int mDestructionEndIndex;

    /// <summary>
    /// Start and removal frames for each chained panel. Both arrays are rebuilt each time a valid
    /// chain is released.
    /// </summary>
    private int[] mDestructionStarts;
    private int[] mDestructionEnds;

    private ComboIndicator[]    mIndicators;

    /// <summary>
    /// マネージャからのキー操作用フラグ
    /// </summary>
    private bool                mEnable;
    

	// Use this for initialization
	void Awake()
	{
		// The raycast in Update hits only colliders on this layer.
		mPuzzlePanelMask = Game.GetLayerMask(Game.LAYER_PUZZLEPIECE);
		mIsFlushChecked = true;
        mEnable = true;
        mChainCount = 0;
        mTutorialCombo = 0;

        // Update acts only while the phase is PUZZLE. SetGamePhase can switch it to another phase.
        mPhase = GamePhase.PUZZLE;
	}

    //======================================================================
    /// <summary>
    /// キー入力可否設定
    /// </summary>
    /// <param name="iEnable"></param>
    //----------------------------------------------------------------------
    public void SetEnable( bool iEnable )
    {
        // With false, Update returns at once, so touches, destruction and suggestions all pause
        // until it is set to true again.
        mEnable = iEnable;
        return;
    }

    //======================================================================
    /// <summary>
    /// 初期化処理
    /// </summary>
    //----------------------------------------------------------------------    
	private void Start()
	{
        mBoard = GetComponent<BoardController>();

        mChainPanel = new Panel[mBoard.GetPanelCount()];
        mPuzzleSystem = EL_Singleton<PuzzleSystem>.GetInstance();

        // The indicators are parented to this object and hidden at once. They appear only when a
        // chain grows past two panels.
        mIndicators = new ComboIndicator[UseIndicatorCount];
        for (int i = 0; i < UseIndicatorCount; ++i)
        {
            var indicator = (Transform)Instantiate( IndicatorResource );
            indicator.parent = this.transform;
            mIndicators[i] = indicator.GetComponent<ComboIndicator>();
            mIndicators[i].DisAppear();
        }

        // The battle starts once the Puzzle scene and its Menu_Puzzle are in.
        mPuzzleSystem.SetupPuzzle();
    }

    //======================================================================
    /// <summary>
    /// それぞれのパネルタイプの合計点数をカウント。
    /// </summary>
    //----------------------------------------------------------------------    
    private void ChainEvaluation()
    {
        // Only the first mChainCount entries are read, and neutralized panels add nothing. The
        // totals keep growing until ChainAffect zeroes them.
        for (int i = 0; i < mChainCount; i++)
        {
            if (mChainPanel[i].IsNeutralized())
            {
                continue;
            }
            mPanelCounts[(int)mChainPanel[i].GetPanelType()]++;
        }
    }

    //======================================================================
    /// <summary>
    /// 点数を各々の役割に分配。
    /// </summary>
    //----------------------------------------------------------------------    
    private void ChainAffect()
    {
        //数値から仮の条件を設定
        mPuzzleSystem.PlayersAttack(mPanelCounts[(int)PanelType.ATTACK]);

        // Heal panels restore HP and special panels restore SP, one total per type from
        // ChainEvaluation.
        mPuzzleSystem.PlayerHeal(mPanelCounts[(int)PanelType.HEAL]);
        mPuzzleSystem.PlayerHealSp(mPanelCounts[(int)PanelType.SPCEICAL]);

        mPuzzleSystem.AddCoinPoint(mPanelCounts[(int)PanelType.COIN]);
        mPuzzleSystem.AddDraftPoint(mPanelCounts[(int)PanelType.PRIZE]);

        for (int i = 0; i < (int)PanelType.MAX; i++)
        {
            // The reset is needed because ChainEvaluation only adds to the totals. Without it, the
            // next chain would also count this chain's panels.
            mPanelCounts[i] = 0;
        }

        //演出と計算が重なる可能性があります。
        mPuzzleSystem.SwitchTurn();
    }

    /// <summary>
    /// 連鎖を消すときの演出制御
    /// </summary>
	private void DestructionEffect()
	{
        //消す開始
        if (mDestructionStartIndex < mChainCount
            && mDestructionStarts[mDestructionStartIndex] == mDestructionFrameCount)
        {
        	// The integer Random.Range excludes its upper bound, so each panel gets one or two
        	// effects. They are given indexes 1 and 2 for their scale.
        	var aEffectCount = Random.Range( 1, 3 );
            for (int i = 0; i < aEffectCount; i++)
            {
                StartCoroutine(PanelDestruction(mChainPanel[mDestructionStartIndex].transform, mChainPanel[mDestructionStartIndex].GetPanelType(), i + 1));
            }
            mDestructionStartIndex++;
        }


        //消す終わり
        if (mDestructionEndIndex < mChainCount
            && mDestructionEnds[mDestructionEndIndex] == mDestructionFrameCount)
        {
            // The first panel removed has no predecessor, so it is separated from null. Every
            // later panel is separated from mPastPanel, the previous panel.
            if (mDestructionEndIndex == 0)
            {
                mBoard.SeparatePanels(null, mChainPanel[0]);
                mPastPanel = mChainPanel[0];
                mChainPanel[0] = null;
            }
            else
            {
                mBoard.SeparatePanels(mPastPanel, mChainPanel[mDestructionEndIndex]);
                mPastPanel = mChainPanel[mDestructionEndIndex];
                mChainPanel[mDestructionEndIndex] = null;
            }

            // Once a panel is removed, its neighbours are unlocked, any time bombs tied to it are
            // cancelled and its content is emptied.
            FlushEffectUnlock(mPastPanel);
			FlushEffectCanecellationTimeBomb(mPastPanel);
            mPastPanel.SetPanelContent(PanelType.NONE, null);
            mDestructionEndIndex++;
		}
        // This check comes after the removal block, so on the final frame the last panel is
        // removed first. With 4 panels and 10/20 frames, the last removal and the final step both
        // happen at frame 50.
        if (mDestructionFrameCount == mScheduledDestructionEffectFrame)
        {
            mBoard.FallDownUpperContent();
            mBoard.ResetWaitUpperContent();
            // ChainStackFlush walks mChainCount entries, so it must run before the count is zeroed
            // on the next line.
            ChainStackFlush();
            mChainCount = 0;
            mIsDestruction = false;
            ChainAffect();//演出と計算が重なる可能性があります。
        }

        mDestructionFrameCount++;
    }

	//予爆を無効化するパネルをセットする
	public void SetExecuteExplosion(Panel iWillExplodePanel)
	{
		// Stored until the next valid chain is released. At that point its content is emptied and
		// the reference is cleared.
		mExplodePanel = iWillExplodePanel;
	}
	
	//予爆を無効化する処理を外部から叩く
	public void ExcuteExplosion()
	{
        // These are the same two board calls that end a destruction: upper content falls and its
        // waiting state is reset.
        mBoard.FallDownUpperContent();
        mBoard.ResetWaitUpperContent();
	}

    public bool IsTerminatable()
    {
        // False while a destruction is running. Update refreshes it each frame, after the enable
        // and cut-in checks.
        return mIsTerminatable;
    }

    //======================================================================
    /// <summary>
    /// 毎フレームごとの操作用アップデート
    /// </summary>
    //----------------------------------------------------------------------    
    void Update()
    {
        //パズルからの準備処理を待つ
        if( mEnable == false ) return;

        // 全画面カットイン中は行わない
        if (Menu_Puzzle.IsCutInDone() == false) { return; }

        //------------------------------------------------
        // パズルゲーム状態更新
        //------------------------------------------------
        mIsTerminatable = !mIsDestruction;


        //------------------------------------------------
        // パズルゲーム用操作
        //------------------------------------------------
        EL_InputManager.Touch aTouch = default(EL_InputManager.Touch);

        if (mPhase == GamePhase.PUZZLE)
        {
            //------------------------------------------------
            // ノーマルパズルの操作
            //------------------------------------------------
            if (0 < mNoMoreMoveCheck)
            {
                mNoMoreMoveCheck--;
                // Every destruction frame sets the counter to 5, and it only decrements while it
                // is positive. The no-more-move check therefore runs once, on the fifth Update
                // after the destruction ends.
                if (mNoMoreMoveCheck == 0 && mBoard.IsNoMoreMove())
                {
                    mPuzzleSystem.FlushNoMoreMove();
                }
            }

            if (mIsDestruction)
            {
                DestructionEffect();
                mIsFlushChecked = false;
                mNoMoreMoveCheck = 5;
            }
            else
            {
                // Returns whether a touch exists this frame and fills aTouch.
                mIsTouch = EL_InputManager.GetTouch(out aTouch);

                //タッチ系の制御。
                if (mIsTouch)
                {
                    if (aTouch.phase == TouchPhase.Ended)
                    {
                        //3個以上繋がっているならば、連鎖開始
                        if (HAS_VALID_CHAIN <= mChainCount && mTutorialCombo <= mChainCount)
                        {
                            // The tail's highlight is removed before the chain is evaluated and
                            // destroyed.
                            mBoard.SetBigLightPanel(mChainPanel[mChainCount - 1], false);
                            // The counting happens here because DestructionEffect later nulls the
                            // chain entries.
                            ChainEvaluation();//計算はエフェクトと合致するようにする
                            mIsDestruction = true;
                            mDestructionFrameCount = 0;

                            // Example: 5 panels with 10/20 frames give a final frame of
                            // 4*10+20=60.
                            mScheduledDestructionEffectFrame = (mChainCount - 1) * DestructionIntervalFrame + DestructionEffectFrame;
                            mDestructionStarts = new int[mChainCount];
                            mDestructionEnds = new int[mChainCount];
                            mDestructionStartIndex = 0;
                            mDestructionEndIndex = 0;

							for (int i = 0; i < mChainCount; i++)
							{
								// Example: with 10/20 frames, panel 2 starts at frame 20 and is
								// removed at frame 40.
								mDestructionStarts[i] = i * DestructionIntervalFrame;
								mDestructionEnds[i] = mDestructionStarts[i] + DestructionEffectFrame;
							}

                            // BroadcastMessage reaches this object and all its children. Objects
                            // without a CountDownTimeBomb method are skipped.
                            BroadcastMessage("CountDownTimeBomb", SendMessageOptions.DontRequireReceiver);

							if (mExplodePanel != null)
							{
								mExplodePanel.SetPanelContent(PanelType.NONE, null);
								mExplodePanel = null;
							}

                        }
                        else
                        {
                            // A chain that is too short is only unlinked; nothing is destroyed or
                            // scored.
                            ChainStackFlush();
                            mChainCount = 0;
                        }
                    }
                    else
                    {
                        //パズルパネルを選択。
                        Ray aRay = UIManager.instance.uiCameras[0].camera.ScreenPointToRay(aTouch.position);
                        RaycastHit aHit;

                        //パズルパネルを探しに行く。
                        if (Physics.Raycast(aRay, out aHit, float.PositiveInfinity, mPuzzlePanelMask))
                        {
                            //GOナイズにしとく。
                            Transform aPanelTransform = aHit.collider.transform.parent;
                            // The collider sits on a child object, and the Panel component is on
                            // that child's parent.
                            if (aPanelTransform == null)
                            {
                                return;
                            }

                            Panel aVisit = aPanelTransform.GetComponent<Panel>();
                            if (aVisit == null)
                            {
                                Debug.LogError("Error : GameObject that is named \"Panels\" doesn't have Panel component.");
                                return;
                            }

                            //連鎖に組み込まれていない、ロック状態のパネルに移る場合は、return。
                            if (aVisit.GetPanelState() == PanelState.LOCKED)
                            {
                                // A locked panel ends this frame's touch handling without changing
                                // the chain.
                                return;
                            }

                            //選ばれているパネルならば、後ろの連鎖スタックを削除。
                            if (aVisit.IsSelected() &&
                               HAS_MINIMUM_CHAIN <= mChainCount &&
                               ReferenceEquals(mChainPanel[mChainCount - HAS_MINIMUM_CHAIN], aVisit))
                            {
                                // Touching the panel just before the tail backtracks: the link to
                                // the tail is removed and the tail is popped.
                                mBoard.SeparatePanels(
                                        mChainPanel[mChainCount - HAS_MINIMUM_CHAIN],
                                        mChainPanel[mChainCount - 1]
                                );
                                // Example: popping from 5 removes the old tail's highlight and
                                // gives it to the new tail (the 4th panel). Popping from 4 only
                                // removes the highlight.
                                if (UNLOCK_CHAIN_COUNT < mChainCount)
                                {
                                    mBoard.SetBigLightPanel(mChainPanel[mChainCount - 1], false);
                                }
                                if (UNLOCK_CHAIN_COUNT + 1 < mChainCount)
                                {
                                    mBoard.SetBigLightPanel(mChainPanel[mChainCount - 2], true);
                                }

                                mChainPanel[mChainCount - 1] = null;
                                mChainCount--;

                                foreach (var indicator in mIndicators)
                                {
                                    indicator.DisAppear();
                                }

                                if (HAS_MINIMUM_CHAIN < mChainCount)
                                {
                                    // After a pop, the indicator appears on the new tail only if
                                    // more than two panels remain.
                                    mIndicators[mChainCount % UseIndicatorCount].AppearAt(mChainPanel[mChainCount - 1].transform, mChainCount);
                                }
                            }

                            if (mChainCount == 0)
                            {
                                // A new chain starts with no predecessor, so -1 is passed as the
                                // connection index.
                                mBoard.CombinePanels(null, aVisit, -1);

                                // The selection sound plays only when the slot at mChainCount is
                                // empty.
                                if (mChainPanel[mChainCount] == null)
                                {
                                    SoundPool.Play("SelectPanels_Low");
                                }

                                mChainPanel[mChainCount] = aVisit;
                                mChainCount++;
                            }
                            else
                            {
                                //何も繋がっていなければ、返ってきた数字は-1
                                int aConnectableIndex = mChainPanel[mChainCount - 1].GetConnectableIndex(aVisit);

                                // A panel that cannot connect to the tail is ignored, and the
                                // chain stays as it is.
                                if (aConnectableIndex != Panel.NO_CONNECTABLE)
                                {
                                    mBoard.CombinePanels(mChainPanel[mChainCount - 1], aVisit, aConnectableIndex);

                                    if (mChainPanel[mChainCount] == null)
                                    {
                                        // The second panel plays the low sound, and every later
                                        // panel plays the high one.
                                        if (mChainCount == 1)
                                        {
                                            SoundPool.Play("SelectPanels_Low");
                                        }
                                        else
                                        {
                                            SoundPool.Play("SelectPanels_High");
                                        }
                                    }
                                    mChainPanel[mChainCount] = aVisit;

                                    // When the count before adding is 3 or more, the old tail
                                    // loses the highlight and the new panel gets it.
                                    if (UNLOCK_CHAIN_COUNT <= mChainCount)
                                    {
                                        mBoard.SetBigLightPanel(mChainPanel[mChainCount - 1], false);
                                    }
                                    if (UNLOCK_CHAIN_COUNT <= mChainCount)
                                    {
                                        mBoard.SetBigLightPanel(mChainPanel[mChainCount], true);
                                    }

                                    mChainCount++;

                                    foreach( var indicator in mIndicators )
                                    {
                                        indicator.DisAppear();
                                    }

                                    // Example: after adding the 3rd panel, with 3 indicators,
                                    // index 0 appears on that panel.
                                    if (HAS_MINIMUM_CHAIN < mChainCount)
                                    {
                                        mIndicators[mChainCount % UseIndicatorCount].AppearAt(aVisit.transform, mChainCount);
                                    }
                                }
                            }
                        }
                    }
                }

                //タッチしていなかったらの処理
                //SUGGEST_PANEL_INTERVALを超えたときに、提案開始。
                //タッチしたら、提案を取りやめる。
                if (!mIsTouch)
                {
                    // The timer adds seconds only on frames with no touch and no destruction
                    // running. Once it reaches 8 seconds, SetSuggest(true) is called on every such
                    // frame until the next touch.
                    mSuggestWaitCount += Time.deltaTime;
                    if (SUGGEST_PANEL_INTERVAL <= mSuggestWaitCount)
                    {
                        mIsSuggest = true;
                        mBoard.SetSuggest(true);
                    }
                }
                else
                {
                    mSuggestWaitCount = 0.0f;

                    if (mIsSuggest)
                    {
                        // mIsSuggest starts as true, so the first touch also sends
                        // SetSuggest(false).
                        mBoard.SetSuggest(false);
                        mIsSuggest = false;
                    }
                }
            }
            //デバッグ用。
            if (Input.GetKeyDown(KeyCode.C))
            {
                // Pressing C resets the board contents in any PUZZLE frame.
                mBoard.ResetBoardContents();
            }
            //------------------------------------------------
        }
    }

	//パネルを消去して,パネルの持つタイプの力を使う。
	private void ChainStackFlush()
	{
		// Walks the chain from tail to head, removing highlights and separating each panel from
		// its predecessor. mChainCount is left unchanged, so callers zero it afterwards.
		for (int i = mChainCount; i > 0; i--)
		{
			if (mChainPanel[i - 1] != null)
			{
				mBoard.SetBigLightPanel(mChainPanel[i - 1], false); 
			}


            //2個前のパネルをつないでいたリストを削除して、二つをセパレートする。    
			if (HAS_MINIMUM_CHAIN <= i)
			{
                // Separates the link between panel i-2 and panel i-1, then clears the slot.
                mBoard.SeparatePanels(mChainPanel[i - 2], mChainPanel[i - 1]);
				mChainPanel[i - 1] = null;
			}
			else
			{
				//最後のパネルは単体で、リストから落とす。
                mBoard.SeparatePanels(null, mChainPanel[i - 1]);
				mChainPanel[i - 1] = null;
			}
		}
	}
	
    //======================================================================
    /// <summary>
    /// PanelTypeを使ったパネル破壊演出。
    /// </summary>
    //----------------------------------------------------------------------    
    private IEnumerator PanelDestruction(Transform iTarget, PanelType iType, int iChainIndex)
    {
        // The panel type's integer value fills the path as a zero-padded two-digit number.
        string aResourceName = string.Format(PANEL_DESTRUCTION_PATH, (int)iType);
        Transform aResource = (Transform)Resources.Load(aResourceName, typeof(Transform));

        Transform aEffect = null;

        switch (iType)
        {
            case PanelType.ATTACK:
                {
					aEffect = (Transform)Instantiate(aResource);
					aEffect.parent = iTarget;
					aEffect.localPosition = new Vector3(10.0f, 21.0f, -30.0f);
					aEffect.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 40.0f));

					// This is the only type that yields. It turns over four frames, while the
					// other types finish in the frame they start.
					for( int i=0; i < EFFECT_ATTACK; i++ )
					{
						var animationEulerAngles = aEffect.localRotation.eulerAngles;
						animationEulerAngles.z += EFFECT_ATTACK_GUN_ROTATE;
						aEffect.localRotation = Quaternion.Euler(animationEulerAngles);
						yield return null;
					}
                }
                break;
            case PanelType.COIN:
                {
                    aEffect = (Transform)Instantiate(aResource);
                    aEffect.parent = iTarget;
                    aEffect.localPosition = new Vector3(0, 0, -30.0f);
                }
                break;
            case PanelType.HEAL:
                {
                    aEffect = (Transform)Instantiate(aResource);
                    aEffect.parent = iTarget;
                    aEffect.localPosition = new Vector3(0, 0, -30.0f);
                }
                break;
            case PanelType.PRIZE:
                {
					aEffect = (Transform)Instantiate(aResource);
					aEffect.parent = iTarget;
                    aEffect.localPosition = new Vector3( 0.0f, -40.0f, -30.0f );
                }
                break;
            case PanelType.SPCEICAL:
                {
					aEffect = (Transform)Instantiate(aResource);
					aEffect.parent = iTarget;
					aEffect.localPosition = new Vector3(0, 0, -30.0f);
                }
                break;
        }

        // Each extra effect grows by 20%: index 1 gives 1.2x, index 2 gives 1.4x. Wild, stone
        // and bomb panels have no effect.
        if (aEffect != null)
        {
            aEffect.localScale *= (1.0f + 0.2f * iChainIndex);
        }

        // Each listed type plays one sound; other types play none.
        switch (iType)
        {
            case PanelType.ATTACK:
                {
                    SoundPool.Play("PuzzleBall_Attack");
                }
                break;
            case PanelType.COIN:
                {
                    SoundPool.Play("PuzzleBall_Coin");
                }
                break;
            case PanelType.HEAL:
                {
                    SoundPool.Play("PuzzleBall_Heal");
                }
                break;
            case PanelType.PRIZE:
                {
                    SoundPool.Play("PuzzleBall_Draft");
                }
                break;
            case PanelType.SPCEICAL:
                {
                    SoundPool.Play("PuzzleBall_Skill");
                }
                break;
        }

        //2秒後に削除。
        if (aEffect != null)
        {
            // The effect is unparented before the timed Destroy, so it is no longer moved or
            // destroyed together with the panel.
            aEffect.parent = null;
            Destroy(aEffect.gameObject, EFFECT_BULLET_WAIT);
        }
    }

    private void FlushEffectUnlock(Panel iPanel)
    {
        // NextPanels may contain null entries, and those are skipped.
        foreach (var p in iPanel.NextPanels)
        {
            if (p == null)
            {
                continue;
            }
            p.SetContentLock(false);
        }
    }

    private void FlushEffectCanecellationTimeBomb(Panel iPanel)
    {
        foreach (var p in iPanel.NextPanels)
        {
            if (p == null)
            {
                continue;
            }
            // Each neighbour cancels the time bomb linked to this panel.
            p.CancellationTimeBomb(iPanel);
        }
    }

    private bool mIsSuggest = true; //提案状態だったかどうか。

    //提案開始待ち時間
    private float mSuggestWaitCount;

    private bool mWasFallDown;

    private int mNoMoreMoveCheck;


    #region GamePhase

    private GamePhase mPhase;

    public void SetGamePhase(GamePhase iPhase)
    {
        mPhase = iPhase;
    }

    public bool IsFlushChecked()
    {
        // Reports the flag that every destruction frame clears and that SetFlushChecked sets
        // again.
        return mIsFlushChecked;
    }

    public void SetFlushChecked()
    {
        mIsFlushChecked = true;
    }

    #endregion

    private bool mIsTouchPrevious;
    private bool mIsTouch;

	//チュートリアル用最低コンボ数の設定。
	public void SetTutorialValidCombo(int iCombo)
	{
		// The combo minimum for the tutorial, checked together with HAS_VALID_CHAIN when the touch
		// is released.
		mTutorialCombo = iCombo;
	}
	
	public int __GetChainCount()
	{
	    return mChainCount;
	}
}
