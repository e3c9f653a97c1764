/// <summary>
/// Draws an FPS counter in the bottom-left corner on each OnGUI call, from the last frame's
/// deltaTime, e.g. 0.016 s gives 62.
/// </summary>
public class DevelopGUIComponent : UnityEngine.MonoBehaviour {
	public DevelopGUIComponent()
	{
	}
	
	void OnGUI()
	{
		UnityEngine.Rect position = new UnityEngine.Rect(0, 0, 128, 20);

		// ウィンドウの左下にラベルを表示する
		position.y = UnityEngine.Screen.height - position.height;
		string text = string.Format("FPS:{0:00}", (int)(1.0f/UnityEngine.Time.deltaTime));
		UnityEngine.GUI.Label(position, text);
	}
}
