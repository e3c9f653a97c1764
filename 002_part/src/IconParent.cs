/*
 * Icon parent choices: DEFAULT is 0 and the default, EQUIP_A is 1 and EQUIP_B is 2.
 */
using UnityEngine;

public enum IconParent
{
		DEFAULT,
		EQUIP_A,
		EQUIP_B,
}
