/*
 * Two skill slots; Left is 0 and therefore the default.
 */
using UnityEngine;

public enum PlayerSkillSlot {
	Left,
	Right,
}
