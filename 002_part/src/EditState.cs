/*
 * Edit-mode states; NONE is 0 and the default, and FINISH_BUY is last at 9.
 */
using UnityEngine;

public enum EditState
{
	NONE,
	SELECT,
	SELECTED,
	MOVE_REQUEST,
	MOVE,
	DELETE,
	MOVE_BUY,
	IMMEDIATE,
	FINISH,
	FINISH_BUY,
}
