/*
 * Pauses the puzzle while the menu is open: Boot turns off the puzzle user controller and
 * localizes the labels, Terminate turns it back on, and quitting goes through a yes/no
 * confirmation.
 */
using UnityEngine;

/// <summary>
/// フィールドポーズメニュー
/// ゲームを一時停止するメニュー
/// </summary>
public class Menu_Pause : GARRILIX_Menu
{
	public SpriteText QuitLabel;
	public SpriteText RestartLabel;

	/// <summary>
	/// ボタン入力時のコールバック関数
	/// </summary>
	/// <param name="iButton">入力されたボタン</param>
	public override void OnButtonPressed( GARRILIX_ButtonAction iButton )
	{
		string name = iButton.name;
		switch( name )
		{
		case "Button_BackGame":
			Terminate();
			break;
		case "Button_QuitGame":
			GUIManager.BootCommonDialog( gameObject, GameStrings.GetString( "MessageConfirm_Surrender" ), new int[] { GUIManager.DIALOG_BUTTON_YES, GUIManager.DIALOG_BUTTON_NO } );
			break;
		default:
			break;
		}
	}

	public override void Boot( GameObject iResumeObject )
	{
		PuzzleUserController controller = PuzzleSystem.GetPuzzleUserController();
		// Puzzle input stays off until Terminate re-enables it.
		controller.SetEnable( false );

		QuitLabel.Text = GameStrings.GetString( "ButtonName_Quit" );
		RestartLabel.Text = GameStrings.GetString( "ButtonName_Restart" );

		base.Boot( iResumeObject );
	}

	public override void Terminate()
	{
		PuzzleUserController controller = PuzzleSystem.GetPuzzleUserController();
		controller.SetEnable( true );

		base.Terminate();
	}

	private void OnDialogFinish( GARRILIX_Dialog iDialog )
	{
		if( iDialog.GetResult() == GUIManager.DIALOG_BUTTON_YES )
		{
			// A confirmed quit ends the puzzle and loads the Quest scene, then closes this menu,
			// which also re-enables the controller through Terminate.
			EL_Singleton<PuzzleSystem>.GetInstance().TerminatePuzzle( false );
			SceneManager.LoadScene( "Quest" );
			Terminate();
		}
	}
}
