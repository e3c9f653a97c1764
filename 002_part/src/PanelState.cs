/*
 * Two panel states, NORMAL at 0 and LOCKED at 1; MAX is 2.
 */
using UnityEngine;

public enum PanelState {
	NORMAL,
	LOCKED,
	MAX,
}
