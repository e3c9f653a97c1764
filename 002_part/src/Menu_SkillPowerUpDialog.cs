/*
 * Confirmation dialog for spending one skill point on the skill passed to Setup. Boot instantiates
 * the skill's button icon under IconLocator and fills in the texts. A learned skill shows its
 * value at the current and next level, while a level-0 skill shows an unlock prompt. Upgrade
 * spends the point, disables the menu and shows a completion dialog; closing that dialog sets the
 * tutorial flag and terminates. Terminate destroys the icon copy. mIsPressed drops further presses
 * until Update clears it on the next frame.
 */
using UnityEngine;


public class Menu_SkillPowerUpDialog : GARRILIX_Menu
{
    /// <summary>
    /// Formatted with the skill name to find the icon prefab under Resources.
    /// </summary>
    private const string SkillIconResourcePath = "GUI/SkillButtons/SkillButton_{0}";
    
    private const string SkillPowerUpValueName = "SkillPowerupValue_{0}";
    
    public SpriteText SkillName;
    
    public SpriteText PowerUpEffect;
    
    public SpriteText SkillDescription;
    
    public SpriteText UpgradeButton;
    
    public SpriteText CancelButton;
    
    public Transform IconLocator;
    
    private string mSkillName;
    
    private Transform mIcon;
    
    /// <summary>
    /// True when the skill is at level 0; it selects the Learn label and the unlock completion
    /// message.
    /// </summary>
    private bool mIsUnlock;
    
    // スキルを強化するとビジュアルが光るチュートリアル
    private bool mIsUseSkillPointTutorial;

    private bool mIsPressed;
    
	public Menu_SkillPowerUpDialog() : base() {}
	
	/// <summary>
	/// Must be called before Boot, which reads mSkillName for the icon path and every text.
	/// </summary>
	public void Setup( string iSkillName )
	{
		this.mSkillName = iSkillName;
	}
	
    public override void Boot( GameObject iResumeObject )
    {
        this.mIsUnlock = false;
        
        this.mIsUseSkillPointTutorial = false;
        
        this.SetSkillIcon();
        
        this.SetSkillDescribe();
        
        base.Boot( iResumeObject );
    }
    
    protected override void BringIn(GameObject iResumeObject)
    {
        base.BringIn(iResumeObject);
        this.mIsPressed = false;
    }
	
	private void Update()
	{
		this.mIsPressed = false;
	}
    
    private void SetSkillIcon()
    {
        string _resourcePath = string.Format( SkillIconResourcePath , this.mSkillName );
            
        Transform _icon = ( Transform )Resources.Load( _resourcePath , typeof( Transform ) );
        // The prefab is copied so the dialog owns an instance it can destroy in Terminate.
        this.mIcon = ( Transform )GameObject.Instantiate( _icon );
        
        // Parent is set first, so position, scale and rotation are relative to IconLocator.
        this.mIcon.parent = this.IconLocator;
        this.mIcon.localPosition = Vector3.zero;
        this.mIcon.localScale = Vector3.one;
        this.mIcon.localRotation = Quaternion.Euler( Vector3.zero );
    }
    
    private void SetSkillDescribe()
    {
    	Player _player = Player.GetInstance();
    	
        int _skillID = Skills.GetPlayerSkillIDBySkillName( this.mSkillName );
        int _skillLevel = _player.GetSkillLvs()[ _skillID ];
        // 次のスキルレベル
        int _nextSkillLevel = _skillLevel + 1;

        string _skillPowerUp = string.Empty;

        
        // すでに覚えているスキル
        if ( _skillLevel != 0 )
        {
            SkillEffect _currentEffect = Skills.GetSkillEffect( mSkillName , _skillLevel );
            SkillEffect _nextEffect = Skills.GetSkillEffect( mSkillName , _nextSkillLevel );

            string _skillPowerUpValueName = GameStrings.GetString( "SkillPowerupValue_" + this.mSkillName );
            string _skillPowerUpDialogFormat = GameStrings.GetString( "SkillPowerupDialogFormat" );
            // 変化率はSPの消費量になる依存回避用
            if ( this.mSkillName != "Disablement"){
                // Both branches use the same format string and value name; only the two numbers
                // differ.
                _skillPowerUp = string.Format( _skillPowerUpDialogFormat , _skillPowerUpValueName ,
                                                _currentEffect.EffectValue ,
                                                _nextEffect.EffectValue );
            // 必要SP表示
            }else{
                _skillPowerUp = string.Format( _skillPowerUpDialogFormat , _skillPowerUpValueName ,
                                                _currentEffect.CostSp ,
                                                _nextEffect.CostSp );
            }

			this.UpgradeButton.Text = GameStrings.GetString( "Menu_SkillPowerUpDialog_PowerUp" );
        }

        // 新規スキルの場合
        else
        {
        	this.mIsUnlock = true;
        	
            string _unlockConfirmFormat = GameStrings.GetString( "SkillUnlockConfirm" );
            
            _skillPowerUp = string.Format( _unlockConfirmFormat , GameStrings.GetString( "Skill_DisplayName_" + this.mSkillName ) );

			this.UpgradeButton.Text = GameStrings.GetString( "Menu_SkillPowerUpDialog_Learn" );
        }
        
        this.SkillName.Text = GameStrings.GetString( "Skill_DisplayName_" + this.mSkillName );
        this.SkillDescription.Text = Skills.GetSkill( this.mSkillName ).Description;
        
        this.PowerUpEffect.Text = _skillPowerUp;
		this.CancelButton.Text = GameStrings.GetString( "Menu_SkillPowerUpDialog_Cancel" );
    }

    public override void Terminate()
    {
        if ( this.mIcon != null )
        {
            Destroy( this.mIcon.gameObject );
        }
        
        base.Terminate();
    }

	public override void OnButtonPressed ( GARRILIX_ButtonAction iButton )
	{
		if(this.mIsPressed){
			return;
		}
		
		// Presses that arrive after Terminate has started are ignored.
		if (this.IsTerminate()) {
			return;
		}
		
		string _name = iButton.name.Replace("Button_", string.Empty);
		
		// Set before the name is matched, so presses of any other button are also blocked for this
		// frame.
		this.mIsPressed = true;
		
		if (_name == "Cancel")
		{
			this.Terminate();
		}
		else if( _name == "UpGrade" )
        {
        	Player _player = Player.GetInstance();
        	// The point is spent on the press itself, before the completion dialog appears.
        	_player.UseSkillPoint( Skills.GetPlayerSkillIDBySkillName( this.mSkillName ) );
        	// Off now, not only once the completion dialog comes in, so a second tap spends nothing.
        	this.SetEnable( false );
        	
			GUIManager.BootCommonDialog( this.gameObject , GameStrings.GetString(this.mIsUnlock ? "SkillUnlockComplete" : "SkillPowerUpComplete") ,
									 new int[]{ GUIManager.DIALOG_BUTTON_OK } );
            return ;
        }
	}
    
    /// <summary>
    /// The completion message is the one dialog this menu boots, so any result closes it and marks
    /// the tutorial step.
    /// </summary>
    private void OnDialogFinish( GARRILIX_Dialog iDialog )
    {
        this.mIsUseSkillPointTutorial = true;
        
        this.Terminate();
    }
    
    public bool IsUseSkillPoint()
    {
        return this.mIsUseSkillPointTutorial;
    }
}
