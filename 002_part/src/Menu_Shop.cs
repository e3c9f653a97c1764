/*
 * Shop menu with a coin-pack tab and an item tab, each layout shown or hidden by scaling it to one
 * or zero. Boot applies the tab chosen by SetBootTab, or the charges tab that Awake sets, then
 * refreshes the coin display and fills in product names and owned item counts. Pressing a list
 * entry maps its numeric suffix to a product and checks the purchase limit and any purchase
 * already in progress. It then asks for confirmation, and OnDialogFinish requests the purchase
 * when the result is 2. Input is ignored while the purchase dialog is up.
 */
using UnityEngine;

public class Menu_Shop : GARRILIX_Menu 
{
    /// <summary>
    /// Layout codes; a tab button's parent name must end, from index 10, in one of these numbers.
    /// </summary>
    public const int LAYOUT_CHARGES		= 0;
    public const int LAYOUT_ITEMS		= 1;
    
    // アイテムの基準ID
	private const int ITEM_STAMINA_HEAL     = 3;
	// コインパックの最後に作ったインデックス
	private const int PRODUCT_LAST_COININDEX = 4;

    public Transform LayoutCharges;
    public Transform LayoutItems;
    
    public Transform ButtonCharges;
    public Transform ButtonItems;
    
    public SpriteTextManager TextManager;
    
    private string mProductID;
    
    private int mCurrentTab;
    
    public GameObject MoveBuildingButton;
    
	// タブ名
	public SpriteText[] TabName_Item;
	public SpriteText[] TabName_Coins;

	// 表示ダイアログ
	private enum MenuShopDialogType
	{
		DIALOG_NONE,			// ダイアログなし
		DIALOG_PURCHASE,		// 購入ダイアログ
		DIALOG_PURCHASELIMITED	// 購入制限ダイアログ
	};
	private MenuShopDialogType mDialogType;
	
	// 商品購入不可フラグ
	private bool				mIsPurchaseLimited;
    
    /// <summary>
    /// Only stores the code; the layout changes on the next Boot, so call this before booting the
    /// shop.
    /// </summary>
    public void SetBootTab( int iLayoutCode )
    {
        this.mCurrentTab = iLayoutCode;
    }
	
	/// <summary>
	/// Hides both layouts and deactivates both tab buttons first; an unknown code leaves everything
	/// hidden.
	/// </summary>
	public void SetupTab( int iLayoutCode )
	{
        this.mCurrentTab = iLayoutCode;
		
		this.LayoutCharges.localScale = Vector3.zero;
		this.LayoutItems.localScale = Vector3.zero;
		
        this.SetupTabButton( ButtonCharges , false );
        this.SetupTabButton( ButtonItems , false );
        
		switch ( iLayoutCode )
		{
            case LAYOUT_CHARGES		:   this.LayoutCharges.localScale = Vector3.one;
                                        this.SetupTabButton( ButtonCharges , true );
                                        break;
                                        
            case LAYOUT_ITEMS		:   this.LayoutItems.localScale = Vector3.one;
                                        this.SetupTabButton( ButtonItems , true );
                                        break;
		}
	}
	
	public void SetupItemInfomation()
	{
		Product[] _products = Products.GetProducts();

		string _itemStockStringFormat = GameStrings.GetString("ItemHaveCountFormat");
		// コイン関係
		for ( int i = 0 ; i <= PRODUCT_LAST_COININDEX ; i++ )
		{
			// 商品名定義
			string key = string.Format( "ProductName_{0:00}", i + 1 );
			this.TextManager.SetString( key, _products[i].Name );
		}
		// アイテム
		for ( int i = PRODUCT_LAST_COININDEX + 1 ; i < _products.Length ; i++ )
		{
			// 名称定義
			int j = i - PRODUCT_LAST_COININDEX;
			int k = ( j + 1 ) / 2;
			string nameKey = string.Format( "ItemName_{0:00}", j );
			string itemHaveKey = string.Format( "ItemHave_{0:00}", j );
			
			Item _item = Items.GetItem( k );
			string itemHaveString = string.Format( _itemStockStringFormat, _item.GetHasCount() );
			
			this.TextManager.SetString( nameKey, _products[i].Name );
			this.TextManager.SetString( itemHaveKey, itemHaveString );
		}
	}
	
	
	private void SetupTabButton( Transform iButtonNode , bool iIsActive )
	{
		iButtonNode.FindChild( "Tab_Active" ).localScale = iIsActive ? Vector3.one : Vector3.zero;
		iButtonNode.FindChild( "Tab_InActive" ).localScale = iIsActive ? Vector3.zero : Vector3.one;
	}

	protected override void Awake()
	{
		base.Awake();
		this.mCurrentTab = LAYOUT_CHARGES;
	}
	
	public override void Boot( GameObject iResumeObject )
	{
		// mCurrentTab keeps the last tab shown, because Awake resets it only once, unless
		// SetBootTab changed it.
		this.SetupTab( this.mCurrentTab );
		
		this.mDialogType = MenuShopDialogType.DIALOG_NONE;
		
		// コイン枚数を更新
		GUIManager.UpdateCoinUI();
		
		base.Boot( iResumeObject );

		SetupItemInfomation();
	}
	
	
	protected override void BringIn( GameObject iResumeObject )
	{
		base.BringIn( iResumeObject );
		
        if ( SceneManager.GetLoadSceneName() != "Main" )
        {
            this.MoveBuildingButton.SetActiveRecursively( false );
        }

		// タブ名を設定
		for ( int i = 0 ; i < this.TabName_Coins.Length ; i++ )
		{
			this.TabName_Coins[i].Text = GameStrings.GetString( "MenuShop_CoinTabName" );
		}
		for ( int i = 0 ; i < this.TabName_Item.Length ; i++ )
		{
			this.TabName_Item[i].Text = GameStrings.GetString( "MenuShop_ItemTabName" );
		}
	}
	
	public override void OnButtonPressed( GARRILIX_ButtonAction iButton )
	{
		if (GUIManager.IsBootPurchaseDialog()) {
			return;
		}
		
		string _name ;
		
		_name = iButton.name;
		
		if ( _name == "Back" )
		{
			this.Terminate();
		}
		
		else if ( _name == "Shop")
		{
			GARRILIX_Menu _parent ;
			
			_parent = GUIManager.GetMenu<Menu_3DMapMain>( "Menu_3DMapMain" );
			
			GUIManager.BootChildMenu( _parent , "Menu_Building" );
			this.Terminate();
		}
		
		else if ( _name.StartsWith( "Tab" ) )
		{
			string _layout ;
			int _layoutCode ;
			
			// The code comes from the parent's name from index 10 to the end; int.Parse throws if
			// that part is not a number.
			_layout = iButton.transform.parent.name;
			
			_layoutCode = int.Parse( _layout.Substring( 10 ) );
			
			this.SetupTab( _layoutCode );
		}
		
		else if ( _name.StartsWith( "ListItem_" ) )
		{
			int _indexID ;
			
			_name = _name.Replace( "ListItem_" , string.Empty );
			
			_indexID = int.Parse( _name );
			
            this.PurchaseItems( _indexID );
		}
	}
	
	
	// プロダクトリストからアイテム名のリストIDでアイテムを購入
	private void PurchaseItems( int iListItemID )
	{
		// List IDs start at 1, so ListItem_3 buys product index 2.
		int _productsIndex = iListItemID - 1;
		Product[] _products = Products.GetProducts();
        string _id = _products[_productsIndex].GetID();
		
		// 購入制限がかかっていたら
		if ( !Products.IsPurchase() )
		{
		    this.mDialogType = MenuShopDialogType.DIALOG_PURCHASELIMITED;
			GUIManager.BootCommonDialog( this.gameObject, GameStrings.GetString("Menu_Shop_PurchaseLimited"),
								new int[]{ 0 } );
			return;
		}
		
		if ( Products.IsPurchaseProcess() )
		{
			this.mDialogType = MenuShopDialogType.DIALOG_PURCHASE;
			GUIManager.BootCommonDialog( this.gameObject, GameStrings.GetString("Menu_Shop_PurchaseProcess"),
								new int[]{ 0 } );
			return;
		}
		
		Product _product = Products.GetProduct( _id );
		if ( _product == null )
		{
			return;
		}
		
		// 購入リクエスト
		this.mProductID = _id;
		
		string _message;
		
		_message = string.Format( GameStrings.GetString( "Menu_Shop_PurchaseQuestion" ) , _product.Name );
		GUIManager.BootCommonDialog( this.gameObject , _message , new int[]{ 2 , 3 } );
		
	}
	
	private void OnDialogFinish( GARRILIX_Dialog iDialog )
	{
		// 制限付きダイアログが終了したらメニュー終了する
        if ( this.mDialogType == MenuShopDialogType.DIALOG_PURCHASELIMITED )
        {
            this.Terminate();
        }
        
		if ( this.mProductID != null )
		{
			// Only result 2 requests the purchase; any result clears the pending ID.
			if ( iDialog.GetResult() == 2 )
			{
				Products.RequestPurchase( this.mProductID );
			}
			
			this.mProductID = null;
		}
	}
	
	/// <summary>
	/// Repeats the item pass of SetupItemInfomation without rewriting the coin-pack names.
	/// </summary>
	public void UpdateItemCount()
	{
		Product[] _products = Products.GetProducts();
		
		string _itemStockStringFormat = GameStrings.GetString("ItemHaveCountFormat");
		// アイテム
		for ( int i = PRODUCT_LAST_COININDEX + 1 ; i < _products.Length ; i++ )
		{
			// 名称定義
			int j = i - PRODUCT_LAST_COININDEX;
			int k = ( j + 1 ) / 2;
			string nameKey = string.Format( "ItemName_{0:00}", j );
			string itemHaveKey = string.Format( "ItemHave_{0:00}", j );
			
			Item _item = Items.GetItem( k );
			string itemHaveString = string.Format( _itemStockStringFormat, _item.GetHasCount() );

			this.TextManager.SetString( nameKey, _products[i].Name );
			this.TextManager.SetString( itemHaveKey, itemHaveString );
		}
	}
}
