/*
 * The nine points of the screen (or of a quad) that EL_UITexture anchors to.
 */
public enum EL_UIAnchor
{
	UPPER_LEFT,
	UPPER_CENTER,
	UPPER_RIGHT,
	MIDDLE_LEFT,
	MIDDLE_CENTER,
	MIDDLE_RIGHT,
	LOWER_LEFT,
	LOWER_CENTER,
	LOWER_RIGHT,
}
