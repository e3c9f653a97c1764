/// <summary>
/// What one skill does at one level: the SP it costs, its value (damage, percent or panel count,
/// as the skill reads it) and how many turns it lasts.
/// </summary>
[System.Serializable]
public class SkillEffect
{
	public int	CostSp;
	public int	EffectValue;
	public int	EffectTurn;
}
