/*
 * Player status screen. Boot writes name, level, experience, HP, attack, money and skill points
 * into labels, sizes the experience gauge to the next level's target, and labels every player
 * skill. UpdateSkillStatus runs at Boot and after any child menu is dismissed. It shows each
 * skill's level, or a lock icon at level 0, and allows dragging only for learned skills. Plus
 * buttons open Menu_SkillPowerUpDialog, loading it first if needed, but only when points remain
 * and the skill is below its maximum. UpdateSkillEquipment applies an icon's new parent to the
 * player's two equipment slots.
 */
using UnityEngine;

public class Menu_Status : GARRILIX_Menu
{
    public SpriteTextManager TextManager;
    
    public GaugeController GaugeExpBar;
    
    public Transform[] SkillIconLocators;
    
    public Transform LockIconResource;
    
    public Transform EquipIconResource;
    
    public MenuPart_SkillIcon[] SkillIcons;
    
    public SpriteText SkillPointLabel;
    
    public SpriteText SkillLabel;
    
    private bool mIsLevelUpTutorial;
    
    // レベルアップボタンが押されたチュートリアル
    private bool mIsLvUpButtonPressedTutorial;
    
    // 戻るボタンが押されたチュートリアル
    private bool mIsBackButtonPressedTutorial;
    
    /// <summary>
    /// Looked up again on every plus press, and preloaded when it is not yet available.
    /// </summary>
    private Menu_SkillPowerUpDialog mPowerUpDialog;
    
    private Player mPlayer;
    
    /// <summary>
    /// Copy of the player's skill points, reread by Boot, by UpdateSkillStatus, and by each plus
    /// press before the zero check.
    /// </summary>
    private int mPlayerSkillPoint;
    
    private int[] mSkillLvsTemporary;
    
	public Menu_Status() : base() {}
	
	protected override void Awake()
	{
		base.Awake();
		this.mPlayer = Player.GetInstance();
	}
	
	public override void Boot( GameObject iResumeObject )
	{
        // The current level's growth entry gives the experience target used by the label and the
        // gauge maximum; for example, Exp 30 against a target of 100 reads Exp : 30 / 100.
        int _nextExp = PlayerGrowthTable.GetGrowthInfo( this.mPlayer.mLv ).Exp;
        
        this.mPlayerSkillPoint = this.mPlayer.GetSkillPoint();
		
        this.TextManager.SetString( "Name" , CommunicationManager.GetNickname() == null ? string.Empty : CommunicationManager.GetNickname() );
		this.TextManager.SetString( "Level" , this.mPlayer.mLv.ToString() );

        this.TextManager.SetString( "Exp" , string.Format( "Exp : {0} / {1}" , this.mPlayer.mExp , _nextExp ) );
		
        this.TextManager.SetString( "HP" , this.mPlayer.GetMaxHp().ToString() );
        this.TextManager.SetString( "Attack" , this.mPlayer.GetAttack().ToString() );
        this.TextManager.SetString( "Money" , this.mPlayer.GetMoney().ToString() );
        this.TextManager.SetString( "SkillPoint" , this.mPlayerSkillPoint.ToString() );
        
        this.SkillLabel.Text = GameStrings.GetString( "Label_Skill" );
        this.SkillPointLabel.Text = GameStrings.GetString( "Label_SkillPoints" );
        
        // 経験値ゲージ最大値をセット
        this.GaugeExpBar.SetMaxValue( _nextExp );
        // 経験値ゲージを即時現在値に合わせる
        this.GaugeExpBar.ChangeToValueImmediate( this.mPlayer.mExp );
		        
        for ( int i = 0 ; i < Player.USER_SKILL_COUNT ; i++ )
        {
            string _skillName = Skills.GetPlayerSkillNameBySkillID( i );
            // Keys are zero-based with two digits, so skill 0 uses SkillDescription_00.
            string _skillKey = string.Format( "SkillDescription_{0:00}" , i );
            
            // The label gets the skill's display name, found through its Name, not its
            // description.
            this.TextManager.SetString( _skillKey , GameStrings.GetString( "Skill_DisplayName_" + Skills.GetSkill( _skillName ).Name ));
        }
        
        this.UpdateSkillStatus();
        
		base.Boot( iResumeObject );
	}
	
    protected override void OnBootFinish()
    {
        // Every icon is reset to the default parent before the equipped ones are moved, so a skill
        // no longer equipped does not stay in a slot.
        for ( int i = 0 ; i < Player.USER_SKILL_COUNT ; i++ )
        {
            this.SkillIcons[i].SetEquipmentImmediate( IconParent.DEFAULT );
        }
        
        // Index 0 is slot A, set as the left slot, and index 1 is slot B, the right slot; an empty
        // string means the slot is empty.
        string _skillEquipmentA = this.mPlayer.GetSkillEquipment()[0];
        string _skillEquipmentB = this.mPlayer.GetSkillEquipment()[1];
        
        if ( _skillEquipmentA != string.Empty )
        {
            int _skillID = Skills.GetPlayerSkillIDBySkillName( _skillEquipmentA );
            this.SkillIcons[ _skillID ].SetEquipmentImmediate( IconParent.EQUIP_A );
        }
        
        if ( _skillEquipmentB != string.Empty )
        {
            int _skillID = Skills.GetPlayerSkillIDBySkillName( _skillEquipmentB );
            this.SkillIcons[ _skillID ].SetEquipmentImmediate( IconParent.EQUIP_B );
        }
        
        base.OnBootFinish();
    }

    public bool IsLevelUp()
    {
        return this.mIsLevelUpTutorial;
    }

    protected override void OnDismissFinish(GARRILIX_Menu iMenu)
    {
        // After a child menu such as the power-up dialog closes, levels and points are reread from
        // the player.
        base.OnDismissFinish(iMenu);

        this.UpdateSkillStatus();
    }

    public void UpdateSkillStatus()
    {
        this.mPlayerSkillPoint = this.mPlayer.GetSkillPoint();
        
        this.mSkillLvsTemporary = new int[Player.USER_SKILL_COUNT];
        
        int[] _skillLvs = this.mPlayer.GetSkillLvs();
        
        for ( int i = 0 ; i < Player.USER_SKILL_COUNT ; i++ )
        {
            string _skillKey = string.Format( "SkillLv_{0:00}" , i );
            this.mSkillLvsTemporary[i] = _skillLvs[i];
            
            if ( this.mSkillLvsTemporary[i] == 0 )
            {
                // ロックアイコンを設置
                Transform _skillLvText = this.TextManager.GetSpriteText( _skillKey ).transform;
                
                // A child under the level text means the lock icon is already present; continue
                // also skips the drag setting.
                if ( _skillLvText.GetChildCount() != 0 )
                {
                    continue ;
                }
                
                // The lock icon is added as a child of the level text.
                Transform _icon = ( Transform )GameObject.Instantiate( this.LockIconResource );
                _icon.parent = _skillLvText;
                _icon.localScale = Vector3.one;
                _icon.localPosition = new Vector3( 0f , 0f , -15f );
                _icon.localRotation = Quaternion.identity;
                
                SkillIcons[i].GetComponent<UIButton>().IsDraggable = false;
            }
            
            else
            {
                // ロックアイコンを除去
                Transform _skillLvText = this.TextManager.GetSpriteText( _skillKey ).transform;
                // The first child is taken to be the lock icon added above, and it is removed once
                // the skill has a level.
                if ( _skillLvText.GetChildCount() != 0 )
                {
                    Destroy( _skillLvText.GetChild( 0 ).gameObject );
                }
                
                // Only learned skills get their number written; locked skills keep their current
                // text beneath the icon.
                this.TextManager.SetString( _skillKey , _skillLvs[i].ToString() );
                
                SkillIcons[i].GetComponent<UIButton>().IsDraggable = true;
            }
        }
        
        this.TextManager.SetString( "SkillPoint" , this.mPlayerSkillPoint.ToString() );
    }
    
    public bool IsLvUpButtonPressed()
    {
        return this.mIsLvUpButtonPressedTutorial;
    }
    
    public bool IsBackButtonPressed()
    {
        return this.mIsBackButtonPressedTutorial;
    }

	public override void OnButtonPressed ( GARRILIX_ButtonAction iButton )
	{
		string _name = iButton.name.Replace("Button_", string.Empty);
		
		// During the tutorial, buttons are matched by the name FilteringButtonName returns rather
		// than the raw one.
		if ( TutorialManager.IsTutorial() )
		{
		    _name = TutorialManager.FilteringButtonName( _name );
		}
		
		if (_name == "Back")
		{
		    this.mIsBackButtonPressedTutorial = true;
			this.Terminate();
		}
		
		else if ( _name.StartsWith( "Plus_" ) )
		{
		    // The tutorial flag is set before the checks below, so it becomes true even when no
		    // dialog opens.
		    this.mIsLvUpButtonPressedTutorial = true;
            _name = _name.Replace( "Plus_" , string.Empty );
            // Plus_2 gives skill ID 2; int.Parse throws if the suffix is not numeric.
            int _id = int.Parse( _name );
            string _skillName = Skills.GetPlayerSkillNameBySkillID( _id );

            this.mPlayerSkillPoint = this.mPlayer.GetSkillPoint();
            Skill _skill = Skills.GetSkill( _skillName );
            int _playerSkillLevel = this.mPlayer.GetSkillLvs()[_id];

            // SP残量ゼロ
            if ( this.mPlayerSkillPoint == 0 )
            {
                return ;
            }
            
            // MAXレベル到達済み
            if ( _playerSkillLevel == _skill.GetSkillLvMax() )
            {
                return ;
            }
            
            this.mPowerUpDialog = GUIManager.GetMenu<Menu_SkillPowerUpDialog>( "Menu_SkillPowerUpDialog" );

            if ( this.mPowerUpDialog == null )
            {
                GUIManager.PreLoadMenu<Menu_SkillPowerUpDialog>( "Menu_SkillPowerUpDialog" );
                
                this.mPowerUpDialog = GUIManager.GetMenu<Menu_SkillPowerUpDialog>( "Menu_SkillPowerUpDialog" );
            }
            
            // Setup runs before BootChildMenu because the dialog reads the skill name during its
            // own Boot.
            this.mPowerUpDialog.Setup( _skillName );
            
            GUIManager.BootChildMenu( this , "Menu_SkillPowerUpDialog" );
		}
	}
    
    /// <summary>
    /// DEFAULT unequips the skill. EQUIP_A and EQUIP_B mirror each other: if the skill is already
    /// in the target slot, the method returns. Otherwise the current occupant is unequipped and its
    /// icon reset, the skill is unequipped from the other slot by index if it sits there, and then
    /// it is set. For example, with A = X and B = Y, moving Y to A unequips X, calls
    /// UnSetSkillEquipment for Y at index 1, and then sets Y in the left slot.
    /// </summary>
    public void UpdateSkillEquipment( string aSkillName , IconParent iParent )
    {
        switch ( iParent )
        {
            case IconParent.DEFAULT:
                this.mPlayer.UnSetSkillEquipment( aSkillName );
                break;
            
            case IconParent.EQUIP_A :
                string _skillEquipmentA = this.mPlayer.GetSkillEquipment()[0];
                string _skillEquipmentB = this.mPlayer.GetSkillEquipment()[1];

                // 同じスキルを装備スロットに配置した場合
                if ( _skillEquipmentA == aSkillName )
                {
                    return ;
                }

                // 同じ装備スロットに配置されているスキルの解除
                if ( _skillEquipmentA != string.Empty )
                {
                    this.mPlayer.UnSetSkillEquipment( _skillEquipmentA );
                    int _skillID = Skills.GetPlayerSkillIDBySkillName( _skillEquipmentA );
                    this.SkillIcons[ _skillID ].SetEquipmentImmediate( IconParent.DEFAULT );
                }
                
                // 別の装備枠に同じスキルを配置しているならば
                if ( aSkillName == _skillEquipmentB )
                {
                    this.mPlayer.UnSetSkillEquipment( aSkillName , 1 );
                }

                this.mPlayer.SetSkillEquipment( PlayerSkillSlot.Left , aSkillName );
                break;
                
            case IconParent.EQUIP_B :
                string _skillEquipmentBa = this.mPlayer.GetSkillEquipment()[0];
                string _skillEquipmentBb = this.mPlayer.GetSkillEquipment()[1];

                // 同じスキルを装備スロットに配置した場合
                if ( _skillEquipmentBb == aSkillName )
                {
                    return ;
                }
                
                // 同じ装備スロットに配置されているスキルの解除
                if ( _skillEquipmentBb != string.Empty )
                {
                    this.mPlayer.UnSetSkillEquipment( _skillEquipmentBb );
                    int _skillID = Skills.GetPlayerSkillIDBySkillName( _skillEquipmentBb );
                    this.SkillIcons[ _skillID ].SetEquipmentImmediate( IconParent.DEFAULT );
                }
                
                // 別の装備枠に同じスキルを配置しているならば
                if ( aSkillName == _skillEquipmentBa )
                {
                    this.mPlayer.UnSetSkillEquipment( aSkillName , 0 );
                }

                this.mPlayer.SetSkillEquipment( PlayerSkillSlot.Right , aSkillName );
                break;
        }
    }   
}
