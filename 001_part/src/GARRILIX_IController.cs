/*
 * Receives the presses of the buttons below it (see GARRILIX_ButtonAction.Setup).
 */
public interface GARRILIX_IController
{
	void OnButtonPressed(GARRILIX_ButtonAction iButton);
}
