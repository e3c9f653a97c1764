/*
 * Holds the player's singleton state: level, money, HP, SP, attack, skill levels and the two
 * equipped skill slots. Initialize sets the defaults, setters clamp HP, SP and money, and UpdateLv
 * replaces stats from a PlayerGrowth row. Defense, amplify and disablement skills set timed states
 * through their Set methods, which ForwardTurn expires turn by turn, and Damage reads the defense
 * state. Money changes refresh the coin UI through GUIManager.
 */
using UnityEngine;

//======================================================================//
//      Class                                                           //
//======================================================================//
public class Player : EL_Singleton< Player >
{
	/// <summary>
	/// Starting values applied by Initialize.
	/// </summary>
	public	const	int					DEFAULT_PLAUER_MONEY        = 0 ;
	public	const	int					DEFAULT_PLAYER_HP			= 120;
	public	const	int					DEFAULT_PLAYER_SP			= 30;
	public	const	int					DEFAULT_PLAYER_ATTACK		= 8;
	public	const	int					DEFAULT_PLAYER_LV			= 1;

	/// <summary>
	/// Slot count; IsEquipmentSkill and EquipmentSkill index slots 0 and 1 directly.
	/// </summary>
	public	const	int					EQUIPMENT_SKILL_SLOT		= 2;
	/// <summary>
	/// Length of mSkillLv and the valid ID range in UseSkillPoint.
	/// </summary>
	public	const	int					USER_SKILL_COUNT			= 6;
	public	const	int					USER_SKILL_LVMAX			= 5;

	public			int					mMoney;
	public			int					mLv;
	public			int					mExp;
	public			int					mMaxHp;
	public			int					mMaxSp;
	public			int					mCurrentHp;
	public			int					mCurrentSp;
	public			int					mAttack;
	public			int					mSkillPoint;
    /// <summary>
    /// Levels per skill ID; GetSkillLvBySkillName maps names to these indices.
    /// </summary>
    public			int[]				mSkillLv;
	public			string[]			mSkillEquipment;				//{ 装備スキル1,装備スキル2 };
    public const    int                 MONEY_MAX                   = 9999999;


    ///
    ///パネル効果（防御）状態ならば true を、そうでなければ false を返します。
    ///
    private bool    mIsDefense;
    /// <summary>
    /// Turns left; when ForwardTurn brings it to 0, the defense state ends.
    /// </summary>
    private int     mDefenseEffectTurnCount;
    /// <summary>
    /// Share of incoming damage that still lands, in percent.
    /// </summary>
    private int     mDefenseEffectPercentage;

    ///
    ///兵力強化状態ならば true を、そうでなければ false を返します。
    ///
    private bool    mIsAmplify;
    /// <summary>
    /// Bonus returned by GetAmplifyPoint while amplify is active.
    /// </summary>
    private int     mAmplifyCount;

    ///
    ///デスターニー状態ならば true を、そうでなければ false を返します。
    ///
    private bool    mIsDisablement;
    /// <summary>
    /// Turns left before ForwardTurn clears the disablement state.
    /// </summary>
    private int     mDisablementTurnCount;

	protected override void Initialize()
	{

		mMoney					= DEFAULT_PLAUER_MONEY;
		mLv						= DEFAULT_PLAYER_LV;
		mExp					= 0;
		mMaxHp					= mCurrentHp = DEFAULT_PLAYER_HP;
		mMaxSp					= mCurrentSp = DEFAULT_PLAYER_SP;
		mAttack					= DEFAULT_PLAYER_ATTACK;
		mSkillLv				= new int[USER_SKILL_COUNT];
		mSkillPoint				= 0;
		// Slots start as null; unequipping later writes string.Empty, so an empty slot can hold
		// either.
		mSkillEquipment			= new string[ EQUIPMENT_SKILL_SLOT ];
	}


	//----------------------------------------------------------------------------
	/*! @brief			プレイヤーHP設定
	@param[in]		iHp			セットする値
	@data			2013/05/23
	*/
	//----------------------------------------------------------------------------
	public void SetHp(int iHp)
	{
		// HP stays within 0 and the maximum.
		this.mCurrentHp = Mathf.Clamp( iHp, 0, this.mMaxHp );
	}

	//----------------------------------------------------------------------------
	/*! @brief			プレイヤーSP設定
	@param[in]		iSp			セットする値
	@data			2013/05/23
	*/
	//----------------------------------------------------------------------------
	public void SetSp(int iSp)
	{
		this.mCurrentSp = Mathf.Clamp( iSp, 0, this.mMaxSp );
	}

	//----------------------------------------------------------------------------
	/*! @brief			プレイヤーHP回復
	@param[in]		iCureHp			回復量
	@data			2013/05/23
	*/
	//----------------------------------------------------------------------------
	public void CureHp( int iCureHp )
	{
		// Healing past the maximum is discarded by SetHp's clamp.
		this.SetHp( this.mCurrentHp + iCureHp );
	}

	//----------------------------------------------------------------------------
	/*! @brief			プレイヤーSP回復
	@param[in]		iCureSp			回復量
	@data			2013/05/23
	*/
	//----------------------------------------------------------------------------
	public void CureSp( int iCureSp )
	{
		this.SetSp( this.mCurrentSp + iCureSp );
	}

	public int Damage( int iDamage )
	{
		int aDamage = iDamage;
		if( mIsDefense ) {
			// Defense lands only its percentage, truncated: 50 damage at 30 percent gives 15. The
			// returned value is this amount before the HP clamp, so 30 damage on 20 HP returns 30.
			aDamage = (int)( iDamage / 100.0f * mDefenseEffectPercentage );
		}

		SetHp( mCurrentHp - aDamage );

        return aDamage;
	}

	//----------------------------------------------------------------------------
	/*! @brief			プレイヤーレベルアップ
	@param[in]		aGrowth			成長情報
	@data			2013/06/21
	*/
	//----------------------------------------------------------------------------
	public void UpdateLv( PlayerGrowth aGrowth )
	{
		// The new level comes from incrementing, capped at the table's maximum, not from
		// aGrowth.Lv; HP and SP are refilled to the new maximums and bonus points add to any
		// unspent ones.
		this.mLv = Mathf.Clamp( this.mLv + 1, 1, PlayerGrowthTable.GetPlayerGrowthMax() );
		this.mExp = 0;

		this.mMaxHp	    = this.mCurrentHp = aGrowth.Hp;
		this.mMaxSp	    = this.mCurrentSp = aGrowth.Sp;
		this.mAttack    = aGrowth.Attack;
		this.mSkillPoint += aGrowth.BonusPoint ;
	}

	//----------------------------------------------------------------------------
	/*! @brief			プレイヤー所持金追加
	@param[in]		iMoney			所持金
	@data			2013/03/21
	*/
	//----------------------------------------------------------------------------
	public void AddMoney( int iMoney )
	{
		// Capped at MONEY_MAX, then the coin UI is refreshed.
		this.mMoney = Mathf.Min( this.mMoney + iMoney, MONEY_MAX );

		// UIのマネー表記をアップデート
		GUIManager.UpdateCoinUI();
	}

	//========================================================//
	//      public method                                     //
	//========================================================//
	public void SubMoney( int iMoney ) {
		// Never drops below 0.
		this.mMoney = Mathf.Max( this.mMoney - iMoney, 0 );

		// UIのマネー表記をアップデート
		GUIManager.UpdateCoinUI();
	}

	//----------------------------------------------------------------------------
	/*! @brief			プレイヤー装備追加
	@param[in]		iSkillName			スキル名
	@data			2013/05/24
	*/
	//----------------------------------------------------------------------------
	public void SetSkillEquipment( PlayerSkillSlot aEquipmentIndex, string iSkillName )
	{
		// The enum value is used as the array index.
		this.mSkillEquipment[(int)aEquipmentIndex] = iSkillName;
	}

	public void UnSetSkillEquipment( string iSkillName )
	{
		// Clears every slot that holds the name.
		for( int i=0; i< this.mSkillEquipment.Length; i++ )
		{
			if( this.mSkillEquipment[i] == iSkillName ) {
				this.mSkillEquipment[i] =string.Empty;
			}
		}
	}

	public void UnSetSkillEquipment( string iSkillName , int iSlotIndex)
	{
		if( this.mSkillEquipment[ iSlotIndex ] == iSkillName ) {
			this.mSkillEquipment[iSlotIndex] = string.Empty ;
		}
	}

	public int GetMoney()
	{
		return this.mMoney;
	}

	public int GetMaxHp()
	{
		return this.mMaxHp;
	}

	public int GetMaxSp()
	{
		return this.mMaxSp;
	}

	public int GetCurrentHp()
	{
		return this.mCurrentHp;
	}

	public int GetCurrentSp() {
		return this.mCurrentSp;
	}

    public int GetAttack() {
        return this.mAttack;
    }

	public int GetSkillPoint()
	{
		return this.mSkillPoint;
	}

	public int[] GetSkillLvs(){
		return this.mSkillLv;
	}

	public bool IsDead()
	{
		// HP never goes below 0, so exactly 0 means dead.
		return this.mCurrentHp == 0;
	}

	public bool IsHaveEnoughSp( int iCostSp )
	{
		return iCostSp <= this.mCurrentSp;
	}

	public bool IsHaveEnoughMoney( int iPrice )
	{
		return iPrice <= this.mMoney;
	}

	public string[] GetSkillEquipment()
	{
		return this.mSkillEquipment;
	}

	public int GetSkillLvBySkillName( string iSkillName )
	{
		int aLv = 0;
		// Unknown names give 0; WildCard reads index 4 and UnLock index 5.
		switch( iSkillName ) {
			case "Attack"		:		aLv = mSkillLv[0];			break;
			case "Amplify"		:		aLv = mSkillLv[1];			break;
			case "Defense"		:		aLv = mSkillLv[2];			break;
			case "Disablement"	:		aLv = mSkillLv[3];			break;
			case "UnLock"		:		aLv = mSkillLv[5];			break;
			case "WildCard"		:		aLv = mSkillLv[4];			break;
		}

		return aLv;
	}

	public bool IsEquipmentSkill( string iSkillName )
	{
		if( mSkillEquipment[0] == iSkillName ||
			mSkillEquipment[1] == iSkillName )
		{
			return true;
		}

		return false;
	}

	public void EquipmentSkill( string iNewSkillName )
	{
		// Shifts slot 1 into slot 0 and puts the new skill in slot 1, dropping slot 0: [A, B] plus
		// C becomes [B, C].
		string		aSkillEquipmentTmp = mSkillEquipment[1];
		mSkillEquipment[1] = iNewSkillName;
		mSkillEquipment[0] = aSkillEquipmentTmp;
	}

    public void UseSkillPoint( int aSkillID )
    {
		// Bad IDs or no points log an error and change nothing.
		if( aSkillID < 0 || USER_SKILL_COUNT <= aSkillID )
		{
            Debug.LogError( "SkillID " + aSkillID + " is Invalid" );
			return;
		}

		if(this.mSkillPoint == 0)
		{
            Debug.LogError( "SkillPoint is 0" );
			return;
		}

		this.mSkillPoint--;

		this.mSkillLv[aSkillID]++;
    }

    public void ForwardTurn() {
        // A defense set with 2 turns ends on the second call; disablement counts the same way.
        if( 0 < mDefenseEffectTurnCount ) { mDefenseEffectTurnCount -- ; }
        if( mDefenseEffectTurnCount == 0 ) { mIsDefense = false ; }

        // Amplify lasts only until the next call.
        if( mIsAmplify ) { mIsAmplify = false ; }

        if( 0 < mDisablementTurnCount ) { mDisablementTurnCount -- ; }
        if( mDisablementTurnCount == 0 ) { mIsDisablement = false ; }
    }

    public bool SetDefenseState( SkillEffect iEffect ) {
        // A second request while active is refused, so the remaining turns aren't refreshed.
        if( mIsDefense == true ) { return false ; }

        mIsDefense                  = true ;
        mDefenseEffectTurnCount     = iEffect.EffectTurn ;
        mDefenseEffectPercentage    = iEffect.EffectValue ;
        return true ;
    }

	public int GetDefenceEffectCount()
	{
		return mDefenseEffectTurnCount;
	}

    public bool SetAmplifyState( SkillEffect iEffect ) {
        if( mIsAmplify == true ) { return false ; }

        mIsAmplify      = true ;
        mAmplifyCount   = iEffect.EffectValue ;
        return true ;
    }

	public int GetAmplifyPoint()
	{
        // Inactive amplify reports 0 even if an old count is stored.
        if( !mIsAmplify ) { return 0; }

		return mAmplifyCount;
	}

	public bool SetDisablementState( SkillEffect iEffect )
	{
        if( mIsDisablement == true ) { return false ; }

        mIsDisablement          = true ;
        mDisablementTurnCount   = iEffect.EffectTurn ;
        return true ;
	}

	public bool GetDisablement()
	{
		return mIsDisablement;
	}

    //========================================================//
    //      Debug method                                      //
    //========================================================//
    public void __DebugLvChange( int iNextLv ) {
        // Debug level jump: stats come straight from the target level's row and the skill points
        // equal the level.
        iNextLv             = Mathf.Clamp( iNextLv, 1, PlayerGrowthTable.GetPlayerGrowthMax() ) ;
        PlayerGrowth aGrowth    = PlayerGrowthTable.GetGrowthInfo( iNextLv ) ;

		mLv					= iNextLv ;
		mMaxHp				= mCurrentHp = aGrowth.Hp ;
		mMaxSp				= mCurrentSp = aGrowth.Sp ;
		mAttack				= aGrowth.Attack ;
		mSkillPoint			= iNextLv ;
        mExp                = 0 ;
    }

    public void __DebugSetMoney( int iMoney ) {
        mMoney  = Mathf.Clamp( iMoney, 0, MONEY_MAX ) ;
        GUIManager.UpdateCoinUI();
    }

    /// <summary>
    /// Writes every stat, skill level and slot to the log in one message.
    /// </summary>
    public void __DebugDumpAllState() {
        string      aDumpText   = string.Empty ;
        aDumpText += "/* Player Dump Start *********************/\n" ;

        aDumpText += string.Format( "  Lv : {0}, Exp : {1}\n", mLv, mExp ) ;
        aDumpText += string.Format( "  Money : {0}\n", mMoney ) ;
        aDumpText += "\n" ;

        aDumpText += string.Format( "  HP     : {0}/{1}\n", mCurrentHp, mMaxHp ) ;
        aDumpText += string.Format( "  SP     : {0}/{1}\n", mCurrentSp, mMaxSp ) ;
        aDumpText += string.Format( "  Attack : {0}\n", mAttack ) ;
        aDumpText += "\n" ;

        aDumpText += string.Format( "  SkillPoint : {0}\n", mSkillPoint ) ;
        for( int i = 0 ; i < USER_SKILL_COUNT ; i ++ ) {
            aDumpText += string.Format( "  Skill_{0}_Lv : {1}\n", i, mSkillLv[i] ) ;
        }
        for( int i = 0 ; i < EQUIPMENT_SKILL_SLOT ; i ++ ) {
            aDumpText += string.Format( "  Equipment_Skill_{0} : {1}\n", i, mSkillEquipment[i] ) ;
        }

        aDumpText += "/* Player Dump End ***********************/\n" ;
        Debug.Log( aDumpText ) ;
    }
}
