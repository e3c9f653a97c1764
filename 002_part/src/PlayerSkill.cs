/*
 * Six player skill ids, from Attack at 0 to Skill6 at 5; Attack is the default.
 */
using UnityEngine;

public enum PlayerSkill {
	Attack,
	Heal,
	Skill3,
	Skill4,
	Skill5,
	Skill6,
}
