/// <summary>
/// Six panel directions, 0 to 5, listed clockwise from UPPER_LEFT.
/// </summary>
public enum PanelDirection
{
		UPPER_LEFT,
		UPPER,
		UPPER_RIGHT,
		DOWNER_RIGHT,
		DOWNER,
		DOWNER_LEFT
}
