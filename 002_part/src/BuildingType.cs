/*
 * Building size categories; SMALL to SPECIAL are 0 to 3, and MAX is 4.
 */
using UnityEngine;

public enum BuildingType
{
	SMALL,
	MEDIUM,
	LARGE,
	SPECIAL,
	MAX,
}
