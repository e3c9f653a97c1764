/*
 * Panel kinds; NORMAL_MAX is 6, one past SPCEICAL, and PETRIFIED to WILDCARD follow at 7 to 9,
 * with MAX at 10.
 */
using UnityEngine;

public enum PanelType {
	NONE,
	ATTACK,
	HEAL,
	COIN,
	PRIZE,
	SPCEICAL,
	NORMAL_MAX,
	PETRIFIED,
	TIMEBOMB,
	WILDCARD,
	MAX,
}
