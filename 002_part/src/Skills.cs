using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Skill table. A player skill's ID is its index in PlayerSkillList, which must follow the order
/// of Player.mSkillLv (see Player.GetSkillLvBySkillName); an enemy skill's ID is its index in
/// EnemySkillList, which must follow Menu_Puzzle.EnemySkillResources. Skills are found by name.
/// </summary>
public class Skills : EL_XMLImportSingleton<Skills>
{
	public const int INVALID_SKILL_ID = -1;

	public Skill[]	PlayerSkillList;
	public Skill[]	EnemySkillList;

	private static Skill[]	sPlayerSkills = null;
	private static Skill[]	sEnemySkills = null;
	private static Dictionary< string, Skill >	sSkillMap = null;

	/// <summary>
	/// Returns null for an unknown name.
	/// </summary>
	public static Skill GetSkill(string iSkillName)
	{
		Skill lSkill;
		if (iSkillName != null && sSkillMap.TryGetValue(iSkillName, out lSkill)) {
			return lSkill;
		}
		return null;
	}

	/// <summary>
	/// Levels run from 1 to GetSkillLvMax(); level 0 (not learned), a level past the max or an
	/// unknown name gives null.
	/// </summary>
	public static SkillEffect GetSkillEffect(string iSkillName, int iSkillLv)
	{
		Skill lSkill = GetSkill(iSkillName);
		if (lSkill == null || iSkillLv < 1 || lSkill.GetSkillLvMax() < iSkillLv) {
			return null;
		}
		return lSkill.Effects[iSkillLv - 1];
	}

	public static string GetPlayerSkillNameBySkillID(int iSkillID)
	{
		if (iSkillID < 0 || sPlayerSkills.Length <= iSkillID) {
			return null;
		}
		return sPlayerSkills[iSkillID].Name;
	}

	public static int GetPlayerSkillIDBySkillName(string iSkillName)
	{
		return FindID(sPlayerSkills, iSkillName);
	}

	public static int GetEnemySkillIDBySkillName(string iSkillName)
	{
		return FindID(sEnemySkills, iSkillName);
	}

	private static int FindID(Skill[] iSkills, string iSkillName)
	{
		for (int i = 0; i < iSkills.Length; i++) {
			if (iSkills[i].Name == iSkillName) {
				return i;
			}
		}
		return INVALID_SKILL_ID;
	}

	protected override void Initialize()
	{
		sPlayerSkills	= PlayerSkillList;
		sEnemySkills	= EnemySkillList;
		sSkillMap		= new Dictionary< string, Skill >();

		// Player and enemy skills share one name space; a duplicate name throws here.
		foreach (Skill lSkill in sPlayerSkills) {
			sSkillMap.Add(lSkill.Name, lSkill);
		}
		foreach (Skill lSkill in sEnemySkills) {
			sSkillMap.Add(lSkill.Name, lSkill);
		}
	}
}
