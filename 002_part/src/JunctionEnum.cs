/// <summary>
/// Two junction enums; in both, NONE is last at 3, so a default field reads FRONT or STRAIGHT, not
/// NONE.
/// </summary>
public enum JunctionPosition
{
	FRONT,
	RIGHT,
	LEFT,
	NONE,
}

public enum JunctionCurve
{
	STRAIGHT,
	RIGHT,
	LEFT,
	NONE,
}
