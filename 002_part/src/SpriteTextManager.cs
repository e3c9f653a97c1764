using UnityEngine;

/// <summary>
/// Texts of a menu by key: a key is the name of an object under this one (inactive ones
/// included) that carries a SpriteText.
/// </summary>
public class SpriteTextManager : MonoBehaviour
{
	public void SetString(string iName, string iText)
	{
		SpriteText lText = GetSpriteText(iName);
		if (lText == null) {
			Debug.LogWarning("SpriteTextManager : no text " + iName + " under " + name);
			return;
		}
		lText.Text = iText;
	}

	/// <summary>
	/// Returns what was set last, or null for an unknown key.
	/// </summary>
	public string GetString(string iName)
	{
		SpriteText lText = GetSpriteText(iName);
		return lText != null ? lText.Text : null;
	}

	/// <summary>
	/// Searched each time, so texts of objects added later are found too; the first match wins.
	/// </summary>
	public SpriteText GetSpriteText(string iName)
	{
		foreach (SpriteText lText in GetComponentsInChildren< SpriteText >(true)) {
			if (lText.name == iName) {
				return lText;
			}
		}
		return null;
	}
}
