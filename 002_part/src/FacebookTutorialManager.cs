using UnityEngine;

/// <summary>
/// The short Facebook tutorial that follows the main one: one message that points the player to
/// Facebook in the friend menu. It is booted while its message is up, and the friend menus
/// ignore their buttons meanwhile.
/// </summary>
public class FacebookTutorialManager : EL_Singleton<FacebookTutorialManager>
{
	public enum EntryPoint
	{
		TUTORIAL_FINISH,	// the main tutorial has just ended
	}

	// GameStrings key of the message, e.g. "FacebookTutorial_TUTORIAL_FINISH".
	private const string MESSAGE_KEY_FORMAT = "FacebookTutorial_{0}";

	private static bool	sIsBoot = false;

	public static bool IsBoot()
	{
		return sIsBoot;
	}

	/// <summary>
	/// Does nothing while booted; when the common dialog is busy the tutorial is skipped.
	/// </summary>
	public static void Boot(EntryPoint iEntryPoint)
	{
		if (sIsBoot) {
			return;
		}
		string lMessage = GameStrings.GetString(string.Format(MESSAGE_KEY_FORMAT, iEntryPoint));
		sIsBoot = GUIManager.BootCommonDialog(GetInstance().gameObject, lMessage, GUIManager.DIALOG_BUTTON_OK);
	}

	/// <summary>
	/// A Facebook error while booted ends the tutorial and shows the error in its place.
	/// </summary>
	public void Communication_FriendList_Facebook_FacebookError()
	{
		sIsBoot = false;
		string lMessage = GameStrings.GetString("Communication_FriendList_Facebook_FacebookError");
		GUIManager.BootCommonDialog(gameObject, lMessage, GUIManager.DIALOG_BUTTON_OK);
	}

	private void OnDialogFinish(GARRILIX_Dialog iDialog)
	{
		sIsBoot = false;
	}

	protected override void Initialize()
	{
		sIsBoot = false;
	}
}
