/**
* @file AIObject.cs
* @brief Enumeration list of AI object types.
*
*/

#region namespace ////////////////////////////////////////////////////////////
using UnityEngine;
#endregion namespace /////////////////////////////////////////////////////////

//-----------------------------------------------
/** @name AIObjectType
* @brief AI object type list.
*
*/
public enum AIObjectType
{
	/// <summary>
	/// NONE is 0, so a default-initialized AIObjectType field reads NONE.
	/// </summary>
	NONE,
	CAR,
	HELICOPTER,
	HUMAN,
	/// <summary>
	/// MAX is 4, one past HUMAN, and NONE is counted among the entries.
	/// </summary>
	MAX,
}
