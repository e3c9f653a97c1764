/*
 * Two two-value enums for gauges; Empty and Right are 0, so each is its enum's default.
 */
using UnityEngine;

public enum GaugeDefault
{
	Empty,
	Full,
}

public enum GaugeDirection
{
	Right,
	Left,
}
