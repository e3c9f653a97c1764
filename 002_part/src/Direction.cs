/**<
* @brief Enumeration of direction information.
*/

public enum Direction
{
	NORTH,
	WEST,
	SOUTH,
	EAST,
	/// <summary>
	/// MAX is 4; NORTH to EAST run 0 to 3, counterclockwise.
	/// </summary>
	MAX,
}
