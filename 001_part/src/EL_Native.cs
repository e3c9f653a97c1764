/// <summary>
/// Singleton with no setup of its own; its Initialize is empty.
/// </summary>
public class EL_Native : EL_Singleton<EL_Native>
{
	protected override void Initialize()
	{
	}
}
