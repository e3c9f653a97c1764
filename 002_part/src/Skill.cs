/// <summary>
/// One skill row: its name (the key everywhere, and the suffix of "Skill_DisplayName_"), its
/// description and one effect per level, level 1 first.
/// </summary>
[System.Serializable]
public class Skill
{
	public string			Name;
	public string			Description;
	public SkillEffect[]	Effects;

	public int GetSkillLvMax()
	{
		return Effects.Length;
	}
}
