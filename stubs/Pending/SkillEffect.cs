/*
 * Placeholder until the skill classes land (002_part/src/SkillEffect.cs): only the fields Player
 * reads, so that Player (the coins of the server rewards) builds. Game.csproj leaves this file
 * out as soon as the real one exists.
 */
public class SkillEffect
{
	public int CostSp;
	public int EffectValue;
	public int EffectTurn;
}
