/*
 * Stand-in of the EZ GUI plugin's panels and UIManager. BringIn and Dismiss start a transition that
 * runs for a few frames, then ends: a dismissed panel deactivates its objects when
 * deactivateAllOnDismiss is set, and the temporary transition delegates are called once.
 * GetTransition returns the same EZTransition object each time. UIManager.instance holds the UI
 * cameras. Nothing is drawn.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPanelManager : MonoBehaviour
{
    public enum SHOW_MODE { BringInForward, BringInBack, DismissForward, DismissBack }
}

public class EZTransition
{
    internal UIPanelBase mPanel;
    internal int mFramesLeft;
    public bool IsRunning() { return mFramesLeft > 0; }
    public void End() { if (IsRunning()) mPanel.Finish(this); }
}

public class UIPanelBase : MonoBehaviour
{
    public delegate void TransitionCompleteDelegate(UIPanelBase panel, EZTransition transition);

    /// <summary>
    /// Every transition lasts this many Update calls, whatever the frame time. EZ GUI's transitions
    /// instead run for the durations set on them.
    /// </summary>
    internal const int TRANSITION_FRAMES = 5;
    public bool deactivateAllOnDismiss;
    [SerializeField] private bool m_controlIsEnabled = true;
    private EZTransition[] mTransitions;
    private readonly List<TransitionCompleteDelegate> mTemp = new List<TransitionCompleteDelegate>();

    public bool controlIsEnabled { get { return m_controlIsEnabled; } set { m_controlIsEnabled = value; } }

    public EZTransition GetTransition(UIPanelManager.SHOW_MODE mode)
    {
        if (mTransitions == null)
        {
            mTransitions = new EZTransition[4];
            for (int i = 0; i < 4; i++) mTransitions[i] = new EZTransition { mPanel = this };
        }
        return mTransitions[(int)mode];
    }

    public void AddTempTransitionDelegate(TransitionCompleteDelegate del) { mTemp.Add(del); }

    public virtual void BringIn()
    {
        gameObject.SetActiveRecursively(true);
        Begin(UIPanelManager.SHOW_MODE.BringInForward);
    }

    public virtual void Dismiss() { Begin(UIPanelManager.SHOW_MODE.DismissForward); }

    private void Begin(UIPanelManager.SHOW_MODE mode)
    {
        EZTransition next = GetTransition(mode);
        foreach (EZTransition t in mTransitions) t.mFramesLeft = 0;
        next.mFramesLeft = TRANSITION_FRAMES;
    }

    internal void Finish(EZTransition t)
    {
        t.mFramesLeft = 0;
        if (t == GetTransition(UIPanelManager.SHOW_MODE.DismissForward) && deactivateAllOnDismiss) gameObject.SetActiveRecursively(false);
        TransitionCompleteDelegate[] calls = mTemp.ToArray();
        mTemp.Clear();
        foreach (TransitionCompleteDelegate d in calls) d(this, t);
    }

    protected virtual void Update()
    {
        if (mTransitions == null) return;
        foreach (EZTransition t in mTransitions)
        {
            if (t.mFramesLeft > 0 && --t.mFramesLeft == 0) Finish(t);
        }
    }
}

public class UIPanel : UIPanelBase
{
}

[System.Serializable]
public class EZCameraSettings
{
    public Camera camera;
    public LayerMask mask = -1;
    public float rayDepth = float.PositiveInfinity;
}

public class UIManager : MonoBehaviour
{
    public enum RAY_ACTIVE_STATE { Inactive, Momentary, Constant }

    private static UIManager sInstance;
    public EZCameraSettings[] uiCameras = new EZCameraSettings[0];
    private RAY_ACTIVE_STATE mRayActive = RAY_ACTIVE_STATE.Inactive;

    public static UIManager instance { get { return sInstance; } }
    public RAY_ACTIVE_STATE RayActive { get { return mRayActive; } set { mRayActive = value; } }

    protected virtual void Awake() { sInstance = this; }
}
