/*
 * Stand-in of the iTween plugin: MoveTo, MoveAdd, ScaleTo, ScaleAdd, RotateAdd and ValueTo as a
 * component on the tweened object that advances with the frames and ends at its target, with the
 * keys the game uses (case-insensitive; time, delay, speed, x/y/z, position, path, islocal,
 * easetype, looptype, from, to, onstart/onupdate/oncomplete and their targets). Callbacks are
 * sent by name to the tweened object or to the target given; ValueTo passes the value to onupdate.
 * Also iTweenPath, the named paths of the iTween Path Editor add-on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only these ease types exist in this stub; iTween has more, such as easeInOutQuad, spring and
    /// punch.
    /// </summary>
    public enum EaseType { linear, easeInQuad, easeOutQuad, easeInCubic, easeOutCubic, easeInSine, easeOutSine, easeInExpo, easeOutExpo, easeOutBounce }
    public enum LoopType { none, loop, pingPong }

    private enum Kind { MoveTo, MoveAdd, ScaleTo, ScaleAdd, RotateAdd, ValueTo }

    private Kind mKind;
    private Hashtable mArgs;
    private float mTime = 1f, mDelay, mElapsed;
    private EaseType mEase = EaseType.easeOutExpo;
    private LoopType mLoop = LoopType.none;
    private bool mStarted, mReverse, mLocal, mDone;
    private Vector3[] mPoints;
    private Vector3 mFrom, mTo;
    private Quaternion mFromRotation;
    private object mValueFrom, mValueTo;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable();
        // An odd trailing argument is dropped here, while iTween's Hash logs an error and returns
        // null when given an odd number of arguments.
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.MoveTo, args); }
    public static void MoveAdd(GameObject target, Hashtable args) { Launch(target, Kind.MoveAdd, args); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.ScaleTo, args); }
    public static void ScaleAdd(GameObject target, Hashtable args) { Launch(target, Kind.ScaleAdd, args); }
    public static void RotateAdd(GameObject target, Hashtable args) { Launch(target, Kind.RotateAdd, args); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, Kind.ValueTo, args); }

    /// <summary>Stops every tween of the object where it stands.</summary>
    public static void Stop(GameObject target)
    {
        foreach (iTween t in target.GetComponents<iTween>()) { t.mDone = true; Destroy(t); }
    }

    public static void Stop()
    {
        foreach (GameObject go in Engine.LiveObjects()) Stop(go);
    }

    private static void Launch(GameObject target, Kind kind, Hashtable args)
    {
        Hashtable lower = new Hashtable();
        foreach (DictionaryEntry e in args) lower[e.Key.ToString().ToLowerInvariant()] = e.Value;
        foreach (iTween old in target.GetComponents<iTween>())
        {
            if (old.mKind == kind && !old.mDone) { old.mDone = true; Destroy(old); }
        }
        iTween t = target.AddComponent<iTween>();
        t.mKind = kind;
        t.mArgs = lower;
        if (lower.ContainsKey("time")) t.mTime = Convert.ToSingle(lower["time"]);
        if (lower.ContainsKey("delay")) t.mDelay = Convert.ToSingle(lower["delay"]);
        // Only an EaseType value is read here. iTween also accepts the ease's name as a string,
        // which this stub ignores, so the easeOutExpo default stays.
        if (lower["easetype"] is EaseType ease) t.mEase = ease;
        if (lower["looptype"] is LoopType loop) t.mLoop = loop;
        t.mLocal = lower["islocal"] is bool local && local;
    }

    private float Float(string key, float fallback) { return mArgs.ContainsKey(key) ? Convert.ToSingle(mArgs[key]) : fallback; }

    private Vector3 Axes(Vector3 basis)
    {
        return new Vector3(Float("x", basis.x), Float("y", basis.y), Float("z", basis.z));
    }

    private Vector3 Amount() { return mArgs["amount"] is Vector3 v ? v : Axes(Vector3.zero); }

    private void Capture()
    {
        Transform tr = transform;
        switch (mKind)
        {
            case Kind.MoveTo:
                mFrom = mLocal ? tr.localPosition : tr.position;
                if (mArgs["path"] is Vector3[] path && path.Length > 0)
                {
                    mPoints = new Vector3[path.Length + 1];
                    mPoints[0] = mFrom;
                    Array.Copy(path, 0, mPoints, 1, path.Length);
                    mTo = path[path.Length - 1];
                }
                else if (mArgs["position"] is Transform p) mTo = mLocal ? p.localPosition : p.position;
                else mTo = mArgs["position"] is Vector3 v ? v : Axes(mFrom);
                break;
            case Kind.MoveAdd:
                mFrom = tr.position;
                mTo = mFrom + tr.rotation * Amount();
                break;
            case Kind.ScaleTo:
                mFrom = tr.localScale;
                mTo = mArgs["scale"] is Vector3 s ? s : Axes(mFrom);
                break;
            case Kind.ScaleAdd:
                mFrom = tr.localScale;
                mTo = mFrom + Amount();
                break;
            case Kind.RotateAdd:
                mFromRotation = tr.localRotation;
                mTo = Amount();
                break;
            case Kind.ValueTo:
                mValueFrom = mArgs["from"];
                mValueTo = mArgs["to"];
                break;
        }
        if (mArgs.ContainsKey("speed") && mKind != Kind.ValueTo && mKind != Kind.RotateAdd)
        {
            float speed = Float("speed", 1f);
            mTime = speed > 0f ? PathLength() / speed : 0f;
        }
    }

    private float PathLength()
    {
        if (mPoints == null) return Vector3.Distance(mFrom, mTo);
        float length = 0f;
        for (int i = 1; i < mPoints.Length; i++) length += Vector3.Distance(mPoints[i - 1], mPoints[i]);
        return length;
    }

    private Vector3 Along(float f)
    {
        // A path is followed along straight lines between its points here, while iTween curves
        // through them on a Catmull-Rom spline.
        if (mPoints == null) return mFrom + (mTo - mFrom) * f;
        float goal = PathLength() * f;
        for (int i = 1; i < mPoints.Length; i++)
        {
            float seg = Vector3.Distance(mPoints[i - 1], mPoints[i]);
            if (goal <= seg && seg > 0f) return mPoints[i - 1] + (mPoints[i] - mPoints[i - 1]) * (goal / seg);
            goal -= seg;
        }
        return mTo;
    }

    private object Apply(float f)
    {
        Transform tr = transform;
        switch (mKind)
        {
            case Kind.MoveTo:
                if (mLocal) tr.localPosition = Along(f); else tr.position = Along(f);
                return null;
            case Kind.MoveAdd: tr.position = Along(f); return null;
            case Kind.ScaleTo:
            case Kind.ScaleAdd: tr.localScale = Along(f); return null;
            case Kind.RotateAdd: tr.localRotation = mFromRotation * Quaternion.Euler(mTo * f); return null;
            default: return Interpolate(mValueFrom, mValueTo, f);
        }
    }

    /// <summary>
    /// A pair of Rect values is not handled and falls through to Convert.ToSingle, while iTween's
    /// ValueTo also tweens Rect values.
    /// </summary>
    private static object Interpolate(object a, object b, float f)
    {
        if (a is Color ca && b is Color cb) return new Color(ca.r + (cb.r - ca.r) * f, ca.g + (cb.g - ca.g) * f, ca.b + (cb.b - ca.b) * f, ca.a + (cb.a - ca.a) * f);
        if (a is Vector3 va && b is Vector3 vb) return va + (vb - va) * f;
        if (a is Vector2 wa && b is Vector2 wb) return wa + (wb - wa) * f;
        float fa = Convert.ToSingle(a), fb = Convert.ToSingle(b);
        return fa + (fb - fa) * f;
    }

    private float Ease(float t)
    {
        switch (mEase)
        {
            case EaseType.linear: return t;
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return 1f - (1f - t) * (1f - t);
            case EaseType.easeInCubic: return t * t * t;
            case EaseType.easeOutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
            case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
            case EaseType.easeInExpo: return t <= 0f ? 0f : (float)Math.Pow(2.0, 10.0 * (t - 1.0));
            case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * t);
            default:
                // Bounces on the way in: three falls of shrinking height.
                if (t < 1f / 2.75f) return 7.5625f * t * t;
                if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                t -= 2.625f / 2.75f;
                return 7.5625f * t * t + 0.984375f;
        }
    }

    private void Callback(string name, object value, bool hasValue)
    {
        if (!(mArgs[name] is string method)) return;
        GameObject target = mArgs[name + "target"] as GameObject ?? gameObject;
        if (target == null) return;
        if (mArgs.ContainsKey(name + "params")) target.SendMessage(method, mArgs[name + "params"], SendMessageOptions.DontRequireReceiver);
        else if (hasValue) target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
        else target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
    }

    private void Update()
    {
        if (mDone || mArgs == null) return;
        mElapsed += Time.deltaTime;
        if (mElapsed < mDelay) return;
        if (!mStarted)
        {
            mStarted = true;
            Capture();
            Callback("onstart", null, false);
            if (this == null || mDone) return;
        }
        float t = mTime <= 0f ? 1f : Mathf.Clamp01((mElapsed - mDelay) / mTime);
        object value = Apply(Ease(mReverse ? 1f - t : t));
        Callback("onupdate", value, mKind == Kind.ValueTo);
        if (t < 1f || this == null || mDone) return;
        Callback("oncomplete", null, false);
        if (this == null || mDone) return;
        if (mLoop == LoopType.none) { mDone = true; Destroy(this); return; }
        if (mLoop == LoopType.pingPong) mReverse = !mReverse; else Apply(Ease(0f));
        mElapsed = mDelay;
    }
}

public class iTweenPath : MonoBehaviour
{
    private static readonly Dictionary<string, iTweenPath> sPaths = new Dictionary<string, iTweenPath>();

    public string pathName = "";
    public List<Vector3> nodes = new List<Vector3>();

    private void Awake() { sPaths[pathName.ToLowerInvariant()] = this; }

    /// <summary>The nodes of the path of that name declared in a view, or null.</summary>
    public static Vector3[] GetPath(string requestedName)
    {
        if (requestedName != null && sPaths.TryGetValue(requestedName.ToLowerInvariant(), out iTweenPath p) && p != null) return p.nodes.ToArray();
        Debug.Log("No path with that name (" + requestedName + ") exists! Are you sure you wrote it correctly?");
        return null;
    }
}
