/*
 * Runs the help screen. A list of topic buttons opens one content node, whose pages (Page_00,
 * Page_01 and so on) are turned by horizontal flicks, and the screen also has toggles that mute
 * BGM and sound effects. OnButtonPressed boots or dismisses a content node, while OnScroll turns
 * pages through FlickHelpNodes and GetNodePage. mBootContents, mCurrentNode and the two page
 * fields hold the state of the open node: BootHelpNode sets them and DismissHelpNode clears them.
 * After each flick, mIsTween and mTweenCounter block further flicks until Update has counted the
 * wait down.
 */
using UnityEngine;

// =====================================================
// ***** ヘルプ画面 *****
public class Menu_Help : GARRILIX_Menu
{
    /// <summary>
    /// Number of Update calls, one per frame, during which further flicks are ignored after a page
    /// turn.
    /// </summary>
    private const int TWEEN_WAIT = 24;

    private const int HELP_PUZZLE = 0;
    private const int HELP_QUEST = 1;
    private const int HELP_3DMAP = 2;
    private const int HELP_FRIEND = 3;

    public SpriteText HelpTitle;

    public SpriteText[] ButtonLabels;

    public ScreenScroll Scroll;

    // Root
    public Transform BackButton;
    public Transform ListMenuRoot;
    public Transform HelpContentsRoot;

    public Transform[] HelpContentsNodes;

    // Node
    public Transform BGM_Active;
    public Transform SE_Active;
    public Transform ArrowRight;
    public Transform ArrowLeft;

    /// <summary>
    /// A flick must exceed this horizontal scroll speed in either direction to turn a page. With
    /// 40, a velocity.x of -50 goes to the next page, +50 goes to the previous one, and -30 does
    /// nothing.
    /// </summary>
    public float LimitPageScrollDiv = 40f;
    public float MaxMoveTime = 1;

    // Work
    bool mIsTween;
    int mTweenCounter;

    /// <summary>
    /// True while a content node is open. It decides whether Back closes the node or the whole
    /// menu, and whether scrolling turns pages.
    /// </summary>
    bool mBootContents;

    Transform mCurrentNode;
    /// <summary>
    /// Page count of the open node, taken from its child count, so every child is expected to be a
    /// Page_NN page.
    /// </summary>
    int mMaxNodePage;
    int mCurrentNodePage;

    /// <summary>
    /// Local copies of the mute settings, read in Awake and flipped by the toggle buttons.
    /// </summary>
    bool mBGMActive;
    bool mSEActive;

    // =================================================
    // システム関数

    protected override void BringIn(GameObject iResumeObject)
    {
        base.BringIn(iResumeObject);

        HelpTitle.Text = GameStrings.GetString("MenuHelp_Title");

        // Each button label comes from a key numbered by its position, so ButtonLabels[3] reads
        // MenuHelp_ButtonLabel_03.
        for (int i = 0; i < ButtonLabels.Length; ++i)
        {
            ButtonLabels[i].Text = GameStrings.GetString(string.Format("MenuHelp_ButtonLabel_{0:00}", i));
        }
    }

    // -------------------------------------------------
    // こんてんつ操作関数

    private void MoveSlideInAction(Transform iRootNode, bool iReverse)
    {
        // Plays every iTween_SlideIn under the node, nested ones included, in the direction given
        // by iReverse.
        foreach (iTween_SlideIn slideIn in iRootNode.GetComponentsInChildren<iTween_SlideIn>())
        {
            slideIn.Action(iReverse);
        }
    }

    private void BootHelpNode(Transform iRootNode)
    {
        iRootNode.localScale = Vector3.one; // child no moveIn はずし

        mBootContents = true;

        mCurrentNode = iRootNode;
        // The node is marked open and remembered before the page check, so a node with no pages
        // stays open without any page sliding in.
        mMaxNodePage = iRootNode.GetChildCount();

        if (mMaxNodePage == 0)
        {
            Debug.LogError(iRootNode.name + " don't have child");
            return;
        }

        mCurrentNodePage = 0;
        MoveSlideInAction(GetNodePage(iRootNode, mCurrentNodePage), false);

        // The right arrow gets the y rotation of 0 that FlickHelpNodes uses for an available
        // direction only when a second page exists. The left arrow is left untouched because page
        // 0 has no previous page.
        if (1 < mMaxNodePage)
        {
            ArrowRight.localRotation = Quaternion.Euler(0, 0, 90);
        }
    }

    /// <summary>
    /// Closes the open node. Every page except the current one has its slide-ins reset, because the
    /// Back handler has just played the current page's slide-in in reverse. Then the root is hidden
    /// and both arrows get the y rotation of 90 that means no page in that direction.
    /// </summary>
    private void DismissHelpNode()
    {
        for (int i = 0; i < mMaxNodePage; ++i)
        {
            if (mCurrentNodePage != i)
            {
                foreach (iTween_SlideIn reset in GetNodePage(mCurrentNode, i).GetComponentsInChildren<iTween_SlideIn>())
                {
                    reset.Reset();
                }
            }
        }

        mCurrentNode.localScale = Vector3.zero; // child no moveIn はずし

        mBootContents = false;

        // The page index is reset here and again by the topic button handler before the next node
        // boots.
        mCurrentNode = null;
        mCurrentNodePage = 0;

        ArrowRight.localRotation = Quaternion.Euler(0, 90, 90);
        ArrowLeft.localRotation = Quaternion.Euler(0, 90, -90);
    }

    /// <summary>
    /// Turns one page forward, or back when iReverse is true, by playing the slide-ins of the page
    /// being left and the page being entered in the same direction. At either end it returns and
    /// changes nothing. Example with 3 pages: going forward from page 1, pages 1 and 2 slide
    /// forward and the index becomes 2, so the right arrow gets y 90 and the left arrow y 0.
    /// </summary>
    private void FlickHelpNodes(Transform iRootNode, int iCurrentPageIndex, bool iReverse)
    {
        if (!iReverse)
        {
            if (iCurrentPageIndex == mMaxNodePage - 1)
            {
                return;
            }

            MoveSlideInAction(GetNodePage(iRootNode, iCurrentPageIndex), false);
            MoveSlideInAction(GetNodePage(iRootNode, iCurrentPageIndex + 1), false);

            ++mCurrentNodePage;
        }
        else
        {
            if (iCurrentPageIndex == 0)
            {
                return;
            }

            MoveSlideInAction(GetNodePage(iRootNode, iCurrentPageIndex - 1), true);
            MoveSlideInAction(GetNodePage(iRootNode, iCurrentPageIndex), true);

            --mCurrentNodePage;
        }

        // A y rotation of 0 marks a direction that has a page, and 90 one that does not.
        if (1 < mMaxNodePage)
        {
            ArrowRight.localRotation = Quaternion.Euler(0, mCurrentNodePage + 1 < mMaxNodePage ? 0 : 90, 90);
            ArrowLeft.localRotation = Quaternion.Euler(0, 0 < mCurrentNodePage ? 0 : 90, -90);
        }
    }

    private Transform GetNodePage(Transform iRootNode, int iPageIndex)
    {
        // Pages are found by a two-digit name, so index 4 looks for Page_04. A missing page is
        // logged and null is returned.
        string name = string.Format("Page_{0:00}", iPageIndex);

        Transform childNode = iRootNode.FindChild(name);

        if (childNode == null)
        {
            Debug.LogError(iRootNode.name + " don't have child : " + name);
        }

        return childNode;
    }

    // -------------------------------------------------
    // Callback

    void OnScroll(Vector2 iVelocity)
    {
        // Flicks are ignored until Update ends the wait set by the previous flick.
        if (mIsTween)
        {
            return;
        }

        if (mBootContents)
        {
            // Only velocities beyond the limit count. A positive x is a swipe to the right and
            // selects the previous page.
            if (iVelocity.x < -LimitPageScrollDiv || LimitPageScrollDiv < iVelocity.x)
            {
                bool reverse = (LimitPageScrollDiv < iVelocity.x);

                FlickHelpNodes(mCurrentNode, mCurrentNodePage, reverse);

                // 連続でフリックされると、ノードの移動が安定しないため、スクロールを一度止める
                Scroll.Stop();

                // The lock is set even when FlickHelpNodes returned without turning at the first
                // or last page.
                mIsTween = true;
                mTweenCounter = TWEEN_WAIT;
            }
        }
    }

    // =================================================
    // イベント

    public override void OnButtonPressed(GARRILIX_ButtonAction iButton)
    {
        // The action name is the button name without its Button_ prefix, so Button_BGM gives BGM
        // and Button_02 gives 02.
        string name = iButton.name.Replace("Button_", string.Empty);

        if (iButton.name == "Active")
        {
            // ActiveImage のタップ。 ButtonName の取得方法を変える
            name = iButton.transform.parent.name.Replace("Button_", string.Empty);
        }

        if (name == "Back")
        {
            // Inside a node, Back reverses the list slide-in and the current page's slide-in, then
            // closes the node; the menu stays open.
            if (mBootContents)
            {
                MoveSlideInAction(ListMenuRoot, true);
                MoveSlideInAction(GetNodePage(mCurrentNode, mCurrentNodePage), true);

                DismissHelpNode();
            }
            else
            {
                // 開いたコンテンツを閉じる
                foreach (Transform child in HelpContentsNodes)
                {
                    // Outside a node, Back hides every content node, destroys the back button and
                    // ends the menu.
                    child.localScale = Vector3.zero;
                }

                Destroy(BackButton.gameObject);

                Terminate();
            }
        }
        else if (name == "BGM")
        {
            // Mute is the inverse of the active flag, and the indicator is shown only while that
            // sound is on.
            mBGMActive = !mBGMActive;

            BGM.Mute(!mBGMActive);
            BGM_Active.localScale = !mBGMActive ? Vector3.zero : Vector3.one;
        }
        else if (name == "SE")
        {
            mSEActive = !mSEActive;

            SoundPool.Mute(!mSEActive);
            SE_Active.localScale = !mSEActive ? Vector3.zero : Vector3.one;
        }
        else
        {
            mCurrentNodePage = 0;
            MoveSlideInAction(ListMenuRoot, false);

            // Any other name is taken as a content index, so Button_01 opens HelpContentsNodes[1].
            // A name that is not a number makes int.Parse throw.
            int buttonIndex = int.Parse(name);

            BootHelpNode(HelpContentsNodes[buttonIndex]);
        }
    }

    protected override void OnBootFinish()
    {
        base.OnBootFinish();

        // All three roots are made visible before their slide-ins start.
        ListMenuRoot.localScale = Vector3.one;
        BackButton.localScale  = Vector3.one;
        HelpContentsRoot.localScale = Vector3.one;

        MoveSlideInAction(ListMenuRoot, false);
        MoveSlideInAction(BackButton, false);
    }

    public override void Terminate()
    {
        MoveSlideInAction(ListMenuRoot, false);

        base.Terminate();
    }

    protected override void OnTerminateFinish()
    {
        base.OnTerminateFinish();

        // GUIManager is told to drop Menu_Help before this object is destroyed.
        GUIManager.DestroyMenu("Menu_Help");

        Destroy(this.gameObject);
    }

    // =================================================
    // MonoBehaviourカスタム関数

    protected override void Awake()
    {
        base.Awake();

        mBootContents = false;
        mIsTween = false;

        // SEコンフィグ検知
        mBGMActive = !BGM.IsMute();
        // The toggle state starts from the current mute settings, so the indicators match them
        // when the menu opens.
        mSEActive = !SoundPool.IsMute();

        // コンフィグSW
        BGM_Active.localScale = !mBGMActive ? Vector3.zero : Vector3.one;
        SE_Active.localScale = !mSEActive ? Vector3.zero : Vector3.one;

        // Text
        foreach (Transform HelpContentsChild in HelpContentsNodes)
        {
            foreach (Transform pagesChild in HelpContentsChild)
            {
                foreach (Transform contentsChild in pagesChild)
                {
                    // Fills page texts from their object names. A child named Title reads key
                    // <node>_<page>_Title, and one named SerifBG reads <node>_<page>; a page
                    // Page_00 under node X uses X_Page_00. Other children are skipped because
                    // destinationText stays null.
                    string tagText = null;
                    SpriteText destinationText = null;

                    if (contentsChild.name == "Title")
                    {
                        tagText = string.Format("{0}_{1}_Title", HelpContentsChild.name, pagesChild.name);
                        destinationText = contentsChild.GetComponentInChildren<SpriteText>();
                    }
                    else if (contentsChild.name == "SerifBG")
                    {
                        tagText = string.Format("{0}_{1}", HelpContentsChild.name, pagesChild.name);

                        destinationText = contentsChild.GetComponentInChildren<SpriteText>();
                    }

                    if (destinationText != null)
                    {
                        destinationText.Text = GameStrings.GetString(tagText);
                    }
                }
            }
        }
    }

    void Update()
    {
        // The counter drops once per frame, and on reaching zero the flick lock is released, 24
        // frames after the flick.
        if (0 < mTweenCounter)
        {
            --mTweenCounter;

            if (mTweenCounter == 0)
            {
                mIsTween = false;
            }
        }
    }
}
