/*
 * The driver of the EZ GUI stand-in (not plugin API): the host and the tests press buttons by
 * object name through their OnInput, as a finger would (a button behind a disabled collider cannot
 * be reached, nor one without a collider), drag a control onto another object, and read what the
 * screen shows.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GuiDriver
{
    /// <summary>Buttons a finger can reach: active, shown, enabled, with a collider that is on.</summary>
    public static List<UIButton> Reachable()
    {
        List<UIButton> list = new List<UIButton>();
        foreach (GameObject go in Engine.LiveObjects())
        {
            if (!go.active) continue;
            UIButton b = go.GetComponent<UIButton>();
            if (b == null || !b.enabled || b.IsHidden() || !b.controlIsEnabled) continue;
            Collider c = go.GetComponent<Collider>();
            if (c == null || !c.enabled) continue;
            list.Add(b);
        }
        return list;
    }

    /// <summary>The object of that name, or that path ending; the last made wins (the front menu).</summary>
    public static T Find<T>(IEnumerable<T> items, string name) where T : Component
    {
        T found = null;
        string[] parts = name.Split('/');
        foreach (T item in items)
        {
            Transform t = item.transform;
            bool match = true;
            for (int i = parts.Length - 1; i >= 0 && match; i--, t = t == null ? null : t.parent)
            {
                match = t != null && t.name == parts[i];
            }
            if (match) found = item;
        }
        return found;
    }

    /// <summary>Presses and releases the reachable button of that name; false when there is none.</summary>
    public static bool Tap(string name)
    {
        UIButton b = Find(Reachable(), name);
        if (b == null) return false;
        POINTER_INFO press = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.PRESS };
        b.OnInput(ref press);
        POINTER_INFO tap = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP };
        b.OnInput(ref tap);
        return true;
    }

    /// <summary>Drags a draggable control onto an object and lets go: Begin, Update over the
    /// target, then the drop is cancelled (no drop target) and the control goes back.</summary>
    public static bool Drag(string name, string target)
    {
        UIButton b = Find(Reachable(), name);
        List<Transform> all = new List<Transform>();
        foreach (GameObject go in Engine.LiveObjects()) if (go.active) all.Add(go.transform);
        Transform to = Find(all, target);
        if (b == null || !b.IsDraggable || to == null) return false;
        Vector3 origin = b.transform.position;
        POINTER_INFO ptr = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.DRAG };
        b.SendMessage("OnEZDragDrop", new EZDragDropParams(EZDragDropEvent.Begin, b.gameObject, ptr), SendMessageOptions.DontRequireReceiver);
        b.transform.position = to.position;
        b.SendMessage("OnEZDragDrop", new EZDragDropParams(EZDragDropEvent.Update, b.gameObject, ptr), SendMessageOptions.DontRequireReceiver);
        b.SendMessage("OnEZDragDrop", new EZDragDropParams(EZDragDropEvent.Cancelled, b.gameObject, ptr), SendMessageOptions.DontRequireReceiver);
        b.transform.position = origin;
        b.SendMessage("OnEZDragDrop", new EZDragDropParams(EZDragDropEvent.CancelDone, b.gameObject, ptr), SendMessageOptions.DontRequireReceiver);
        return true;
    }

    /// <summary>Every shown text of an active object, as "path: text"; one scaled to nothing (the
    /// game hides panels and tabs so) is not drawn.</summary>
    public static List<string> Texts()
    {
        List<string> list = new List<string>();
        foreach (GameObject go in Engine.LiveObjects())
        {
            if (!go.active) continue;
            Vector3 scale = go.transform.lossyScale;
            if (scale.x == 0f || scale.y == 0f) continue;
            SpriteText s = go.GetComponent<SpriteText>();
            if (s != null && !s.IsHidden() && s.Text.Length > 0) list.Add(go.name + ": " + s.Text.Replace("\n", "\\n"));
        }
        return list;
    }
}
