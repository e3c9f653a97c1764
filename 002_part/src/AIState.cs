/**
* @file AIState.cs
* @brief Enumeration list of AI state.
*
*/
/**
* @enum AIState
* @brief AI state list.
*
*/

public enum AIState
{
	/// <summary>
	/// NONE is 0, so an AIState field defaults to it.
	/// </summary>
	NONE,
	STAY,
	FORWARD,
	START,
	JUNCTION_WAIT,
	JUNCTION_STRAIGHT,
	JUNCTION_RIGHT,
	JUNCTION_LEFT,
	RETURN,
}
