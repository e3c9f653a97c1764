/*
 * Holds a cut-in message label and plays any animation clip by name, such as the enter and exit
 * clips.
 */
using UnityEngine;

public class MenuPart_CutinMessage : MonoBehaviour
{
    public const string ANIMATION_ENTER = "Clip_Enter";

    public const string ANIMATION_EXIT = "Clip_Exit";

    public SpriteText Message;

    public void SetText(string aText)
    {
        Message.Text = aText;
    }

    public void Action(string aActionName)
    {
        GetComponent<Animation>().Play(aActionName);
    }
}
