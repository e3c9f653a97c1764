/*
 * PAPER is 0, STONE 1 and SCISSORS 2; with no NONE entry, the default is PAPER.
 */
using UnityEngine;

public enum JankenBase{
	PAPER,
	STONE,
	SCISSORS
};
