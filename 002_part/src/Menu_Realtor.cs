/*
 * Runs the realtor menu: it lists buildings and AIObject items by tab as a scrolling list, opens
 * Menu_BuildingDialog when a row is tapped, and passes on to Menu_BuildingEdit according to the
 * dialog's result. Start caches the per-type arrays and picks a starting tab. OnBootFinish builds
 * that tab, and Update then turns the shared mCurrentContent array into rows, one per call, while
 * the list maker is generating. mBuildingID and mSelectedItem carry the chosen item from the
 * button handler to OnDismissFinish and SilentContentUpdate. While the edit menu is open this menu
 * hides itself by scaling to zero, and OnDismiss or OnTerminateFinish restore it.
 */
using System;

using UnityEngine;

/// <summary>
/// Tab switching, row filling and the dialog setup all branch on mCurrentTab, which holds one of
/// the TAB_ values below.
/// </summary>
public class Menu_Realtor : GARRILIX_Menu
{
    // 建築物スケール係数の定数
    private const float BUILDING_SMALL_SCALE    = 10.0f;
    private const float BUILDING_MEDIUM_SCALE   = 8.0f;
    private const float BUILDING_LARGE_SCALE    = 6.0f;
    private const float AIOBJECT_SCALE          = 1.0f;

    // 表示要素に関する定数
    private const int CONTENT_PER_PAGE          = 6;
    private const string PAGEICON_NAME_FORMAT   = "PageIcon_{0:00}"; // {0} = page数

    // wind名に関する定数
    private const string MENU_BUILDING_BUY      = "Menu_Realtor";
    private const string MENU_BUILDING_BUILD    = "Menu_Building";

    // 建築物名に関する定数
    private const string aBuildingResourcePath  = "GUI/BuildingImages/BuildingImage_{0:000}";   // {0} = building_id   
    /// <summary>
    /// Both resource paths pad the ID to three digits, e.g. ID 7 loads
    /// GUI/BuildingImages/BuildingImage_007; Update picks the path by mIsAIObjectContent.
    /// </summary>
    private const string aAIObjectResourcePath  = "GUI/AIOBjectImages/AIObjectImage_{0:000}";   // {0} = building_id   

    // 表示TAB識別子
    private const int TAB_BUILDING_SMALL  = 0;
    private const int TAB_BUILDING_MEDIUM = 1;
    private const int TAB_BUILDING_LARGE  = 2;
    private const int TAB_AIOBJECTS       = 3;
    private const int TAB_BUILDING_SPECIAL= 4;
    private const int TAB_AREAS           = 5;

    // ダイアログの結果種別
    private const int RESULT_GOTO_RELEASEEDIT = 3;
    private const int RESULT_GOTO_BUILDEDIT   = 4;

    private enum TabName
    {
        BUILDING_SMALL  = 0,
        BUILDING_MEDIUM = 1,
        BUILDING_LARGE  = 2,
        BUILDING_SPECIAL= 3,
        AIOBJECT        = 4,
        AREA            = 5
    }

    // 公開するメンバ変数
    public SpriteTextManager    TextManager;
    /// <summary>
    /// Generates list rows over several Update calls; SetActiveTab starts it with the row count,
    /// and Update asks it for each new row.
    /// </summary>
    public BuildingListMaker    ContentList;
    public Transform            PageActiveIconResource;
    public Transform            PageInActiveIconResource;
    public Transform            PageRoots;
    public Transform            TabRoot;
    public Transform            TabAreas;
    public Transform            AreaBuyButtons;
    public ScreenScroll         ScrollList;

    // アセット保持変数
    private Building[]  mSmallBuildings;
    private Building[]  mMediumBuildings;
    private Building[]  mLargeBuildings;
    private Building[]  mSpecialBuildings;
    private AIObject[]  mAIObjects;

    // 当メニュー内で必要となる情報変数
    private int                 mCurrentTab;
    /// <summary>
    /// ID of the item last opened in Menu_BuildingDialog, set by a row tap or by
    /// AutoBootByDraftDialog; OnDismissFinish passes it on to Menu_BuildingEdit.
    /// </summary>
    private int                 mBuildingID;
    /// <summary>
    /// The array the list is built from; a Building[] or AIObject[] is stored here through array
    /// covariance, so both element types derive from EL_IDMapValue&lt;int&gt;.
    /// </summary>
    private EL_IDMapValue<int>[] mCurrentContent;
    /// <summary>
    /// True when mCurrentContent holds AIObject entries; it chooses the image path and the fill
    /// logic for each row.
    /// </summary>
    private bool                mIsAIObjectContent;
    /// <summary>
    /// Set from outside through SetBuildDone and read when Menu_BuildingEdit is dismissed.
    /// </summary>
    private bool                mIsBuildDone;
    private Transform           mSelectedItem;  // 更新用に保持していたELEZ_Buttonオブジェクト

    // 色定数
    private readonly Color LockColor = new Color(0.1f, 0.1f, 0.1f, 1.0f);

    // メニュー生成
    protected override void Start()
    {
        // The four building arrays and the AIObject array are fetched once here and reused by
        // every later tab switch.
        mSmallBuildings  = Buildings.GetBuildingsByType(BuildingType.SMALL);
        mMediumBuildings = Buildings.GetBuildingsByType(BuildingType.MEDIUM);
        mLargeBuildings  = Buildings.GetBuildingsByType(BuildingType.LARGE);
        mSpecialBuildings  = Buildings.GetBuildingsByType(BuildingType.SPECIAL);
        mAIObjects       = AIObjects.GetAIObjects();

        GUIManager.UpdateCoinUI();

        // 表示タブを決定する
        mCurrentTab = 0;

        // お役所を経てきた場合、直接その建築物のダイアログを開く
        if (Buildings.GetNewBuildableID() != 0)
        {
            // A non-zero pending ID opens the dialog before base.Start and also moves mCurrentTab
            // to that building's type.
            AutoBootByDraftDialog();
        }

        base.Start();
    }
    /// <summary>
    /// Money is refreshed here as well as in OnBringIn and OnTerminateFinish, so the coin text is
    /// current whenever this menu shows.
    /// </summary>
    protected override void BringIn(GameObject iResumeObject)
    {
        base.BringIn(iResumeObject);

        // 所持金を表示する
        TextManager.SetString("Money", EL_Singleton<Player>.GetInstance().GetMoney().ToString());
    }
    private void AutoBootByDraftDialog()
    {
        // IDを記録してダイアログを立ち上げる
        mBuildingID = Buildings.GetNewBuildableID();
        // GetNewBuildableID is read again for the lookup and for Setup, so the RefreshBuildableID
        // call at the end has to come after all of these reads.
        Building newBuilding = Buildings.GetBuilding(Buildings.GetNewBuildableID());
        // The building's Type value is used directly as the tab index, so it decides which list
        // OnBootFinish builds.
        mCurrentTab = (int)newBuilding.Type;

        GUIManager.PreLoadMenu<Menu_BuildingDialog>("Menu_BuildingDialog");
        Menu_BuildingDialog menu = GUIManager.GetMenu<Menu_BuildingDialog>("Menu_BuildingDialog");
        menu.Setup(Buildings.GetNewBuildableID());
        // Booted with this menu's GameObject, the same call a row tap uses, so the dialog's result
        // arrives through OnDismissFinish.
        GUIManager.BootMenu(this.gameObject, "Menu_BuildingDialog");

        // お役所情報を削除しておく
        Buildings.RefreshBuildableID();
    }
    /// <summary>
    /// Builds at most one list row per call while ContentList is generating, reading the entry at
    /// the generator's current count, so a tab's list appears over several frames.
    /// </summary>
    private void Update()
    {
        // ジェネレート中はLIstItemを生成する
        if (ContentList.IsGenerating())
        {
            // テンプレートの用意
            EL_IDMapValue<int> current = mCurrentContent[ContentList.GetCurrentGenerateCount()];
            int buildingID = current.GetID();
            string resourceName = string.Format((mIsAIObjectContent == true ? aAIObjectResourcePath : aBuildingResourcePath), buildingID);
            // The image asset is loaded for each row and then instantiated inside SetItemData.
            Transform resource = (Transform)Resources.Load(resourceName, typeof(Transform));
            if (resource == null)
            {
                // A missing image asset stops this call before CreateListItem, so no row is
                // created on this call.
                Debug.LogError("Resource is null");
                return;
            }

            // ListItemに割り当て
            Transform item = ContentList.CreateListItem();
            // SetItemData must run first: it renames the row to ListItemButton_NNN, and
            // UpdateInformationItem reads the ID back from that name.
            SetItemData(item, resource, current);
            UpdateInformationItem(item, mIsAIObjectContent);
        }
    }
    protected override void OnBootFinish()
    {
        base.OnBootFinish();
        // Scrolling is switched off in OnBringIn and back on here and in OnDismissFinish.
        ScrollList.Enable = true;
        // Builds the list for mCurrentTab, which is 0 unless AutoBootByDraftDialog changed it
        // during Start.
        SetActiveTab(mCurrentTab);
    }
    protected override void OnBringIn(GARRILIX_Menu iMenu)
    {
        ScrollList.Enable = false;
        base.OnBringIn(iMenu);

        // 所持金を表示する
        TextManager.SetString("Money", EL_Singleton<Player>.GetInstance().GetMoney().ToString());
    }
    /// <summary>
    /// Dispatches on the button's name: Tab_ buttons switch lists, ListItemButton_ rows open the
    /// dialog, and Back returns to Menu_3DMapMain; any other name is ignored.
    /// </summary>
    public override void OnButtonPressed(GARRILIX_ButtonAction iButton)
    {
        string name   = iButton.name;
        int    tabIndex = 0;

        // チュートリアルでは一時的に名前をシンプルにする
        if (TutorialManager.IsTutorial() == true)
        {
            // During the tutorial the name is passed through FilteringButtonName, so the checks
            // below see the filtered form.
            name = TutorialManager.FilteringButtonName(name);
        }

        // TAB選択時にはActivePageに選択されたTabのIndexを記録
        if (name.StartsWith("Tab_") == true)
        {
            // The tab index is the two characters after the ten-character prefix of the parent's
            // name, e.g. a parent named TabButton_03 yields 3, the AIObject tab; a parent name
            // that does not parse leaves the tab unchanged.
            if (int.TryParse(iButton.transform.parent.name.Substring(10, 2), out tabIndex) == true)
            {
                // Tab切り替わりの前後と基準Tabが同じ場合は中断する
                if (mCurrentTab == tabIndex) { return; }

                // The old highlight is found with mCurrentTab before that field is overwritten
                // below.
                Transform oldActivateTabTransform   = TabRoot.FindChild(string.Format("TabButton_{0:00}", mCurrentTab));
                Transform newActivateTabTransform   = TabRoot.FindChild(string.Format("TabButton_{0:00}", tabIndex));

                // The highlight is a Tab_Active child that is hidden by zero scale rather than
                // deactivated.
                oldActivateTabTransform.FindChild("Tab_Active").localScale = Vector3.zero;
                newActivateTabTransform.FindChild("Tab_Active").localScale = Vector3.one;

                mCurrentTab = tabIndex;
                SetActiveTab(mCurrentTab);
            }
        }

        // ListItem選択時は選択した建物のダイアログを起動
        // 親Scene/Menuからの呼出しも考えられるため、子Menuとしてダイアログを立ち上げる
        else if (name.StartsWith("ListItemButton_") == true)
        {
            // The three digits after the fifteen-character ListItemButton_ prefix give the ID,
            // e.g. ListItemButton_012 gives 12; if parsing fails, TryParse stores 0 in mBuildingID
            // and nothing opens.
            if (int.TryParse(name.Substring(15, 3), out mBuildingID) == true)
            {
                // The tapped row is kept so SilentContentUpdate can redraw it after the dialog
                // changes that item.
                mSelectedItem = iButton.gameObject.transform;
                GUIManager.PreLoadMenu<Menu_BuildingDialog>("Menu_BuildingDialog");
                Menu_BuildingDialog menu = GUIManager.GetMenu<Menu_BuildingDialog>("Menu_BuildingDialog");
                // AIObject IDs and building IDs go through different dialog setup calls, so the
                // current tab decides which one is used.
                if (mCurrentTab == TAB_AIOBJECTS)
                {
                    menu.SetupAIObject(mBuildingID);
                }
                else
                {
                    menu.Setup(mBuildingID);
                }
                GUIManager.BootMenu(this.gameObject, "Menu_BuildingDialog");
            }
        }

        // 戻るボタンが押された時
        else if (name == "Back")
        {
            // Back boots the map with no resume object and then ends this menu.
            GUIManager.BootMenu(null, "Menu_3DMapMain");
            Terminate();
        }
    }

    // 再購入時等の更新
    public void SilentContentUpdate(int iTargetBuildingsID)
    {
        // Looks up the row by the same three-digit name SetItemData gives it, e.g. ID 45 searches
        // ListItemButton_045; if no such child is found, the field becomes null and the call below
        // returns at once.
        mSelectedItem = ContentList.transform.FindChild(string.Format("ListItemButton_{0:000}", iTargetBuildingsID));

        SilentContentUpdate();
    }
    /// <summary>
    /// Redraws the row held in mSelectedItem and then clears the field, so a second call without a
    /// new selection does nothing.
    /// </summary>
    public void SilentContentUpdate()
    {
        if (mSelectedItem == null)
        {
            return;
        }
        // A city object's row is filled as when the list is built: no lock, no price.
        if (mIsAIObjectContent == true)
        {
            UpdateInformationItem(mSelectedItem, true);
            mSelectedItem = null;
            return;
        }

        // GetComponentsInChildren also returns the row's own Transform, and each entry is matched
        // by its GameObject name.
        Transform[] children = mSelectedItem.gameObject.GetComponentsInChildren<Transform>();

        for (int i = 0; i < children.Length; i++)
        {
            if (children[i].name == "LockIcon")
            {
                // The lock icon is destroyed rather than scaled to zero, so this path treats the
                // item as unlocked from now on.
                GameObject.Destroy(children[i].gameObject);
            }

            if (children[i].name == "Name")
            {
                children[i].GetComponent<SpriteText>().SetColor(Color.white);
            }

            if (children[i].name == "PriceDraft")
            {
                // The ID is taken from the row name by stripping the prefix, e.g.
                // ListItemButton_045 parses to 45.
                int targetId = int.Parse(mSelectedItem.name.Replace("ListItemButton_", string.Empty));
                Building building = Buildings.GetBuilding(targetId);

                SpriteText textField = children[i].GetComponent<SpriteText>();
                textField.Text = string.Format("{0}/{1}", building.GetDraftCount(), building.Papers);
            }

            if (children[i].name == "PriceMoney")
            {
                int targetId = int.Parse(mSelectedItem.name.Replace("ListItemButton_", string.Empty));
                Building building = Buildings.GetBuilding(targetId);
                // An unlocked building shows its build price and a locked one its unlock price,
                // the same rule SetItemData uses.
                int price = (building.IsUnlocked() == true) ? building.BulidPrice : building.UnlockPrice;
                
                SpriteText textField = children[i].GetComponent<SpriteText>();
                textField.Text = price.ToString();
            }
        }
        mSelectedItem = null;
    }
    /// <summary>
    /// Points mCurrentContent at the array for the given tab, sets the matching caption, and
    /// restarts ContentList with that array's length.
    /// </summary>
    private void SetActiveTab(int iTabIndex)
    {
        // The generic caption is set first and overwritten by each case; an index with no case,
        // such as TAB_AREAS, keeps it and leaves mCurrentContent on the previous array.
        TextManager.SetString("CastMessage", GameStrings.GetString("Message_BuildingBuy"));
        // Area controls are hidden for every tab here, and no case below scales them back up.
        TabAreas.localScale = Vector3.zero;
        AreaBuyButtons.localScale = Vector3.zero;

        switch (iTabIndex)
        {
            case TAB_BUILDING_SMALL:
                mCurrentContent = mSmallBuildings;
                TextManager.SetString("CastMessage", GameStrings.GetString("Message_BuildingBuySmall"));
                break;
            case TAB_BUILDING_MEDIUM:
                mCurrentContent = mMediumBuildings;
                TextManager.SetString("CastMessage", GameStrings.GetString("Message_BuildingBuyMedium"));
                break;
            case TAB_BUILDING_LARGE:
                mCurrentContent = mLargeBuildings;
                TextManager.SetString("CastMessage", GameStrings.GetString("Message_BuildingBuyLarge"));
                break;
            case TAB_AIOBJECTS:
                mCurrentContent = mAIObjects;
                TextManager.SetString("CastMessage", GameStrings.GetString("Message_BuildingBuyAIObject"));
                break;
            case TAB_BUILDING_SPECIAL:
                mCurrentContent = mSpecialBuildings;
                TextManager.SetString("CastMessage", GameStrings.GetString("Message_BuildingBuySpecial"));
                break;
        }

        int contentCount = mCurrentContent.Length;

        // ListもしくはItemPageの作成
        if (ContentList.IsGenerating() == true)
        {
            // A generation still running from the previous tab is stopped before the new count is
            // set.
            ContentList.Terminate(true);
        }
        ContentList.Initialize(contentCount);

        // Update reads this flag for every row it builds, so it must match the array now in
        // mCurrentContent.
        mIsAIObjectContent = (iTabIndex == TAB_AIOBJECTS);
    }
    /// <summary>
    /// Refreshes the name, price, draft count and lock look of an existing row from current item
    /// data; the ID comes from the row name, so SetItemData must already have renamed the row.
    /// </summary>
    private void UpdateInformationItem(Transform iTargetItem, bool iIsAIObject)
    {
        int buildingId = int.Parse(iTargetItem.name.Substring(15, 3));

        if (iIsAIObject == true)
        {
            // テキスト情報の適用
            SpriteText theName = iTargetItem.FindChild("Name").GetComponent<SpriteText>();
            SpriteText theCoin = iTargetItem.FindChild("Coin").GetComponentInChildren<SpriteText>();

            AIObject theAIObject = AIObjects.GetAIObject(buildingId);
            bool isUnlock = theAIObject.IsUnlocked();

            theName.Text = theAIObject.Name;
            // An unlocked AIObject shows ---- in place of a price; a locked one shows its unlock
            // price.
            theCoin.Text = (isUnlock == true) ? "----" : theAIObject.UnlockPrice.ToString();

            // ロック時はICON表示と名前を黒塗りに
            iTargetItem.FindChild("LockIcon").localScale = (theAIObject.IsUnlocked() == false) ? Vector3.one : Vector3.zero;
            iTargetItem.FindChild("Name").GetComponent<SpriteText>().SetColor((theAIObject.IsUnlocked() == false) ? LockColor : Color.white);
        }
        else
        {
            // テキスト情報の適用
            SpriteText theName = iTargetItem.FindChild("Name").GetComponent<SpriteText>();
            SpriteText theDraft = iTargetItem.FindChild("BuildingCompletely").GetComponentInChildren<SpriteText>();
            SpriteText theCoin = iTargetItem.FindChild("Coin").GetComponentInChildren<SpriteText>();

            Building theBuilding = Buildings.GetBuilding(buildingId);
            theName.Text = theBuilding.Name;
            theCoin.Text = (theBuilding.IsUnlocked() == true) ? theBuilding.BulidPrice.ToString() : theBuilding.UnlockPrice.ToString();
            // Draft progress reads count over required papers, e.g. 2/5 for a GetDraftCount of 2
            // and Papers of 5.
            theDraft.Text = string.Format("{0}/{1}", theBuilding.GetDraftCount(), theBuilding.Papers);

            // ロック時はICON表示と名前を黒塗りに
            iTargetItem.FindChild("LockIcon").localScale = (theBuilding.IsUnlocked() == false) ? Vector3.one : Vector3.zero;
            iTargetItem.FindChild("Name").GetComponent<SpriteText>().SetColor((theBuilding.IsUnlocked() == false) ? LockColor : Color.white);
        }
    }
    /// <summary>
    /// Fills a new row: it instantiates the item's image under the LocatorBuilding child, sizes it
    /// by building height, sets the lock look, names the row by ID and writes its texts; the button
    /// components are set up last.
    /// </summary>
    private void SetItemData(Transform ioListItem, Transform aResource, EL_IDMapValue<int> iData)
    {
        // Instantiateしたい
        Transform building = (Transform)UnityEngine.Object.Instantiate(aResource);
        building.parent = ioListItem.FindChild("LocatorBuilding");

        // スケールの遷移決定
        float scaleMagnif = 1.0f;

        // Lockの状態を決定
        if (mCurrentTab != TAB_AREAS)
        {
            // GetLockState applies the rule for the current tab; on TAB_AREAS this block is
            // skipped and the lock icon keeps its asset scale.
            bool isLocked = GetLockState(iData.GetID());
            ioListItem.FindChild("LockIcon").localScale = (isLocked == true) ? Vector3.one : Vector3.zero;
            SpriteText   theLable = ioListItem.FindChild("Name").GetComponent<SpriteText>();
            theLable.SetColor((isLocked == true) ? LockColor : Color.white);
        }

        // AIOBJECTはBuildingsから情報を取得できない
        if (mCurrentTab != TAB_AIOBJECTS)
        {
            Building theBuilding = Buildings.GetBuilding(iData.GetID());
            // Scale changes by 0.15 per height unit from a base of height 5, e.g. height 7 gives
            // 1.3, height 5 gives 1.0 and height 3 gives 0.7; AIObjects stay at 1.0.
            scaleMagnif = 1.0f + (theBuilding.Height - 5) * 0.15f;
        }
        building.localScale = scaleMagnif * Vector3.one;
        // Position is zeroed after parenting, so the image sits on the locator itself.
        building.localPosition = Vector3.zero;

        int buildingId = iData.GetID();

        // 要素の名称情報を登録
        ioListItem.name = string.Format("ListItemButton_{0:000}", buildingId);

        // テキスト情報の適用
        SpriteText theName   = ioListItem.FindChild("Name").GetComponent<SpriteText>();
        SpriteText theDraft  = ioListItem.FindChild("BuildingCompletely").GetComponentInChildren<SpriteText>();
        SpriteText theCoin   = ioListItem.FindChild("Coin").GetComponentInChildren<SpriteText>();

        // AIOBJECTとBuildingで取得情報が異なるため別処理
        if (mCurrentTab == TAB_AIOBJECTS)
        {
            AIObject theInCityObject = AIObjects.GetAIObject(buildingId);
            bool isUnlock = theInCityObject.IsUnlocked();

            theName.Text = theInCityObject.Name;
            theCoin.Text = (isUnlock == true) ? "----" : theInCityObject.UnlockPrice.ToString();
            // AIObjects have no draft count, so the whole BuildingCompletely branch is deactivated
            // for their rows.
            theDraft.transform.parent.gameObject.SetActiveRecursively(false);
        }
        else
        {
            Building theBuilding = Buildings.GetBuilding(buildingId);
            bool isUnlock = theBuilding.IsUnlocked();

            theName.Text = theBuilding.Name;
            theCoin.Text = (isUnlock == true) ? theBuilding.BulidPrice.ToString() : theBuilding.UnlockPrice.ToString();
            theDraft.Text = string.Format("{0}/{1}",  theBuilding.GetDraftCount(), theBuilding.Papers);
        }

        // ボタンの更新処理を走らせる
        ioListItem.GetComponent<GARRILIX_Button>().Setup();
        // Setup on the button and its group runs after the row has its final name and texts.
        ioListItem.GetComponent<GARRILIX_ButtonGroup>().Setup();
    }

    /// <summary>
    /// Returns true when the item is locked; building tabs check Buildings, the AIObject tab checks
    /// AIObjects, and any other tab counts as locked.
    /// </summary>
    private bool GetLockState(int iID)
    {
        bool result = true;
        if 
        (
            (TAB_BUILDING_SMALL  <= mCurrentTab && mCurrentTab <= TAB_BUILDING_LARGE) ||
             mCurrentTab == TAB_BUILDING_SPECIAL)
        {
            result = (Buildings.GetBuilding(iID).IsUnlocked() == false);
        }
        else if (mCurrentTab == TAB_AIOBJECTS)
        {
            result = (AIObjects.GetAIObject(iID).IsUnlocked() == false);
        }

        return result;
    }

    /// <summary>
    /// On return from Menu_BuildingEdit, a finished build sends the player to the map and ends this
    /// menu without calling base.OnDismiss; otherwise the menu is shown again by undoing the zero
    /// scale set in OnDismissFinish.
    /// </summary>
    protected override void OnDismiss(GARRILIX_Menu iMenu)
    {
        // 建築が完了している場合は、戻りながらその処理を終了させる
        if (iMenu.name == "Menu_BuildingEdit")
        {
            if (mIsBuildDone)
            {
                GUIManager.BootMenu(null, "Menu_3DMapMain");
                // Cleared here, so the next edit session starts from false.
                mIsBuildDone = false;
                Terminate();
                return;
            }
            else
            {
                gameObject.transform.localScale = Vector3.one;
            }
        }
        base.OnDismiss(iMenu);
    }
    protected override void OnDismissFinish(GARRILIX_Menu iMenu)
    {
        // 建築ダイアログの様な場合は、ダイアログのActionTypeによって
        // 子画面を起動する処理を挟む
        if (iMenu.name == "Menu_BuildingDialog")
        {
            Menu_BuildingDialog menu = (Menu_BuildingDialog)iMenu;
            // Result 4 opens the edit menu in build mode and 3 in release mode; any other result
            // only re-enables scrolling.
            int actionType = menu.GetResultActionType();

            // ダイアログの結果に応じてその処理を行う
            if (actionType == RESULT_GOTO_BUILDEDIT
                || actionType == RESULT_GOTO_RELEASEEDIT)
            {
                Menu_BuildingEdit editMenu = GUIManager.PreLoadMenu<Menu_BuildingEdit>("Menu_BuildingEdit");
                // The second argument is true only for RESULT_GOTO_BUILDEDIT, so result 3 passes
                // false.
                editMenu.Setup(mBuildingID, actionType == RESULT_GOTO_BUILDEDIT);
                GUIManager.BootChildMenu(this, "Menu_BuildingEdit");
                // This menu hides itself by scale instead of being terminated, so it can return
                // when the edit menu closes.
                gameObject.transform.localScale = Vector3.zero;
            }
        }
        // 横スクロールを有効にする
        ScrollList.Enable = true;
        base.OnDismissFinish(iMenu);
    }
    protected override void OnTerminateFinish()
    {
        base.OnTerminateFinish();
        // Restores the scale in case the menu was hidden for the edit menu when it ended.
        gameObject.transform.localScale = Vector3.one;
        TextManager.SetString("Money", EL_Singleton<Player>.GetInstance().GetMoney().ToString());
    }
    public void SetBuildDone(bool iBuildDone)
    {
        mIsBuildDone = iBuildDone;
    }
}
