/*
 * Every frame, in edit mode as well, passes the UIButton's current color back to it through
 * SetColor.
 */
using UnityEngine;

[AddComponentMenu("GARRILIX/Support/Color Updater")]
[RequireComponent(typeof(UIButton))]
[ExecuteInEditMode]
public class GARRILIX_ColorUpdater : MonoBehaviour {
	void Update () {
		UIButton tButton =	GetComponent<UIButton>();
		tButton.SetColor(tButton.color);
	}
}
