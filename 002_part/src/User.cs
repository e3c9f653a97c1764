/*
 * Holds a player's stats, fixed at 30 maximum HP, 10 maximum SP and attack 8. Damage and Cure keep
 * current HP between 0 and the maximum, and IsDead is true only at exactly 0.
 */
using UnityEngine;

/** [U */
public class User
{
	private int mMaxHp;
	private int mMaxSp;
	private int mCurrentHp;
	private int mCurrentSp;
	private int mAttack;

	/** RXg */
	public User()
	{
		mMaxHp 			= 30;
		mMaxSp 			= 10;
		mCurrentHp 		= mMaxHp;
		mCurrentSp 		= mMaxSp;
		mAttack    		= 8;
	}
	
	/** HP */
	public void Damage(int aDamage)
	{
		// Example: 25 damage on 10 HP leaves 0.
		mCurrentHp = Mathf.Max(0, mCurrentHp - aDamage);
	}
	
	/** ~HP */
	public void Cure(int aCure)
	{
		mCurrentHp = Mathf.Min(mMaxHp, mCurrentHp + aCure);
	}
	
	/** ő HP l */
	public int GetMaxHP()
	{
		return mMaxHp;
	}
	
	/** ő BPݒiˌAÔَ󂩂ύX͂ȂByj */
	public int GetMaxSP()
	{
		return mMaxSp;
	}
	
	/** HP l */
	public int GetHP()
	{
		return mCurrentHp;
	}
	
	/** BP l */
	public int GetSP()
	{
		return mCurrentSp;
	}
	
	/** U͒li */
	public int GetAttack()
	{
		return mAttack;
	}
	
	/** HPO */
	public bool IsDead()
	{
		return mCurrentHp == 0;
	}
}
