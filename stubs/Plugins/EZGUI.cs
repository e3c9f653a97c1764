/*
 * Stand-in of the EZ GUI plugin's sprites, text and buttons: SpriteRoot and UIButton keep colour,
 * size, UVs, hidden state and control state; a button's input goes through the virtual OnInput and,
 * when the control is enabled and shown, invokes methodToInvoke on scriptWithMethodToInvoke after
 * delay seconds. SpriteText keeps its text, colour, hidden state and size. Nothing is drawn.
 */
using System;
using UnityEngine;

public struct POINTER_INFO
{
    public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, TAP, MOVE, DRAG, RELEASE_OFF }
    public INPUT_EVENT evt;
}

[Flags]
public enum ControlCopyFlags { None = 0, Transitions = 1, Appearance = 2, Sound = 4, DragDrop = 8, Settings = 16, Invocation = 32, State = 64, Text = 128, All = 255 }

public enum EZDragDropEvent { Begin, Update, Dropped, Cancelled, CancelDone }

public class EZDragDropParams
{
    public EZDragDropEvent evt;
    public GameObject dragObj;
    public POINTER_INFO ptr;
    public EZDragDropParams(EZDragDropEvent e, GameObject obj, POINTER_INFO p) { evt = e; dragObj = obj; ptr = p; }
}

[RequireComponent(typeof(MeshRenderer))]
public class SpriteRoot : MonoBehaviour
{
    public Color color = Color.white;
    public float width;
    public float height;
    [SerializeField] private Rect uvRect = new Rect(0f, 0f, 1f, 1f);
    [SerializeField] private bool hidden;

    public virtual void SetColor(Color c) { color = c; }
    public virtual void Hide(bool tf) { hidden = tf; }
    public bool IsHidden() { return hidden; }
    public void SetSize(float w, float h) { width = w; height = h; }
    public Rect GetUVs() { return uvRect; }
    public void SetUVs(Rect uv) { uvRect = uv; }
    public virtual void Copy(SpriteRoot s) { color = s.color; width = s.width; height = s.height; uvRect = s.uvRect; }
}

public class AutoSpriteControlBase : SpriteRoot
{
    [SerializeField] protected bool m_controlIsEnabled = true;
    protected bool deleted;
    public bool IsDraggable;

    public virtual bool controlIsEnabled { get { return m_controlIsEnabled; } set { m_controlIsEnabled = value; } }

    protected virtual void OnDestroy() { deleted = true; }
}

public class UIButton : AutoSpriteControlBase
{
    public enum CONTROL_STATE { NORMAL, OVER, ACTIVE, DISABLED }

    public MonoBehaviour scriptWithMethodToInvoke;
    public string methodToInvoke = "";
    public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
    public float delay;
    public bool repeat;
    [SerializeField] private CONTROL_STATE m_ctrlState = CONTROL_STATE.NORMAL;

    public CONTROL_STATE controlState { get { return m_ctrlState; } }

    public override bool controlIsEnabled
    {
        get { return m_controlIsEnabled; }
        set
        {
            m_controlIsEnabled = value;
            SetControlState(value ? CONTROL_STATE.NORMAL : CONTROL_STATE.DISABLED, false);
        }
    }

    /// <summary>
    /// This stub only stores the state and ignores suppressTransitions. In EZ GUI the call also
    /// changes the button's look and runs its state transitions unless they are suppressed.
    /// </summary>
    public virtual void SetControlState(CONTROL_STATE s, bool suppressTransitions) { m_ctrlState = s; }

    /// <summary>A press makes the button active, the end of a press makes it normal again; the event
    /// chosen by whenToInvoke invokes the method, unless the control is disabled or hidden.</summary>
    public virtual void OnInput(ref POINTER_INFO ptr)
    {
        if (deleted || !m_controlIsEnabled || IsHidden()) return;
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) SetControlState(CONTROL_STATE.ACTIVE, false);
        else if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF) SetControlState(CONTROL_STATE.NORMAL, false);
        if (ptr.evt == whenToInvoke && scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
        {
            // The repeat setting is never read here. In EZ GUI, when repeat is set, the method is
            // called again every frame while the button is held down.
            scriptWithMethodToInvoke.Invoke(methodToInvoke, delay);
        }
    }

    public override void Copy(SpriteRoot s) { Copy(s, ControlCopyFlags.All); }

    public virtual void Copy(SpriteRoot s, ControlCopyFlags flags)
    {
        if ((flags & ControlCopyFlags.Appearance) != 0) base.Copy(s);
        UIButton b = s as UIButton;
        if (b == null) return;
        if ((flags & ControlCopyFlags.Invocation) != 0)
        {
            scriptWithMethodToInvoke = b.scriptWithMethodToInvoke;
            methodToInvoke = b.methodToInvoke;
            whenToInvoke = b.whenToInvoke;
            delay = b.delay;
        }
        if ((flags & ControlCopyFlags.Settings) != 0) repeat = b.repeat;
        if ((flags & ControlCopyFlags.State) != 0) m_controlIsEnabled = b.m_controlIsEnabled;
    }
}

[RequireComponent(typeof(MeshRenderer))]
public class SpriteText : MonoBehaviour
{
    public string text = "";
    public Color color = Color.white;
    public float characterSize = 1f;
    [SerializeField] private bool hidden;

    public string Text { get { return text; } set { text = value ?? ""; } }
    public void SetColor(Color c) { color = c; }
    public void Hide(bool tf) { hidden = tf; }
    public bool IsHidden() { return hidden; }
    public void SetCharacterSize(float size) { characterSize = size; }
}
