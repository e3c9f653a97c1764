using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Scene switching by name. LoadScene records the name at once and switches at the end of the
/// frame, so the caller may still use the old scene's board and menus in that frame: the menus
/// are destroyed, the scene is loaded, and once it is in, its root menus are booted from
/// SceneMenus.
/// </summary>
public class SceneManager : EL_Singleton<SceneManager>
{
	/// <summary>
	/// The menus booted when a scene comes in.
	/// </summary>
	[Serializable]
	public class SceneMenu
	{
		public string	Scene;
		public string[]	Menus;
	}

	public SceneMenu[]	SceneMenus;

	private static string	sLoadSceneName = null;

	public static void LoadScene(string iSceneName)
	{
		sLoadSceneName = iSceneName;

		SceneManager lInstance = GetInstance();
		lInstance.StartCoroutine(lInstance.LoadAtEndOfFrame());
	}

	/// <summary>
	/// The scene last asked for, from the moment it is asked; the first scene until then.
	/// </summary>
	public static string GetLoadSceneName()
	{
		return sLoadSceneName;
	}

	private IEnumerator LoadAtEndOfFrame()
	{
		yield return new WaitForEndOfFrame();

		// Two calls in one frame both land here; the name asked for last is loaded.
		GUIManager.DestroyMenusForced();
		Application.LoadLevel(sLoadSceneName);
	}

	/// <summary>
	/// Sent once the new scene's objects are awake, before they start.
	/// </summary>
	private void OnLevelWasLoaded(int iLevel)
	{
		foreach (SceneMenu lSceneMenu in SceneMenus) {
			if (lSceneMenu.Scene != Application.loadedLevelName) {
				continue;
			}
			foreach (string lMenu in lSceneMenu.Menus) {
				GUIManager.BootMenu(null, lMenu);
			}
		}
	}

	/// <summary>
	/// The first scene is not loaded through LoadScene; its root menus are booted once every
	/// system has woken.
	/// </summary>
	private void Start()
	{
		OnLevelWasLoaded(0);
	}

	protected override void Initialize()
	{
		sLoadSceneName = Application.loadedLevelName;
	}
}
