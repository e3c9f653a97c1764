/*
 * The driver of the engine stand-in (not Unity API): the host and the tests use it to point the
 * engine at the game's views, load a scene, run frames and feed input. It also holds the player
 * loop, 30 frames a second: Start before an object's first Update, Update, invokes, coroutines,
 * animations, LateUpdate, OnGUI, end-of-frame coroutines, deferred destroys, then a pending scene
 * load. Messages posted from outside the engine (the phone's UnitySendMessage) are delivered at the
 * start of the next frame, before Start and Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>The folder that holds Scenes/ and Resources/ (002_part).</summary>
        public static string DataRoot;
        /// <summary>Host settings (the phone stand-in reads them), e.g. "facebook-id".</summary>
        public static readonly Dictionary<string, string> Settings = new Dictionary<string, string>();
        /// <summary>Every exception a script threw during a call from the engine.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        internal static readonly List<GameObject> sObjects = new List<GameObject>();
        internal static bool sBuildingTemplate;
        internal static int sSerial;
        internal static int sFrame;
        internal static float sTime;
        internal static string sPendingScene;
        internal static bool sInFrame;

        private static readonly List<KeyValuePair<Object, float>> sDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly List<Invocation> sInvokes = new List<Invocation>();
        private static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        internal static readonly List<WWW> sRequests = new List<WWW>();
        private static readonly List<(string Object, string Method, string Text)> sPosted = new List<(string, string, string)>();

        private sealed class Invocation
        {
            public MonoBehaviour Target;
            public string Name;
            public float Due;
            public float Repeat;
        }

        /// <summary>A new launch: clears every object, the scripts' statics and the clock, points at the views and opens the prefs file.</summary>
        public static void Start(string dataRoot, string prefsFile)
        {
            foreach (GameObject go in sObjects.ToArray()) DestroyNow(go);
            sObjects.Clear();
            Launch.Fresh();
            sDestroys.Clear();
            sInvokes.Clear();
            sCoroutines.Clear();
            sRequests.Clear();
            sPosted.Clear();
            Phone.Reset();
            Errors.Clear();
            Resources.Clear();
            sFrame = 0;
            sTime = 0f;
            sPendingScene = null;
            DataRoot = dataRoot;
            Input.Reset();
            TouchScreenKeyboard.sOpen = null;
            PlayerPrefs.Open(prefsFile);
        }

        /// <summary>Loads a scene at once (outside a frame), as Unity does with the first scene.</summary>
        public static void LoadScene(string name)
        {
            sPendingScene = null;
            string file = Path.Combine(DataRoot, "Scenes", name + ".xml");
            if (!File.Exists(file))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded: there is no view " + file);
                return;
            }
            foreach (GameObject go in sObjects.ToArray())
            {
                if (!Object.IsNull(go) && go.transform.parent == null && !go.mDontDestroyOnLoad) DestroyNow(go);
            }
            Application.sLoadedLevelName = name;
            List<GameObject> roots = Views.Load(file, false);
            foreach (GameObject root in roots) Awaken(root);
        }

        /// <summary>Application.LoadLevel's load: the scene, then OnLevelWasLoaded to every running behaviour, before any starts (no build indices here: the level is 0).</summary>
        internal static void LoadLevel(string name)
        {
            LoadScene(name);
            if (Application.loadedLevelName != name) return;
            foreach (MonoBehaviour b in Behaviours()) if (b.mAwoken && Runs(b)) Messages.Call(b, "OnLevelWasLoaded", 0, true);
        }

        public static void Frames(int count) { for (int i = 0; i < count; i++) Frame(); }
        public static void Seconds(float seconds) { Frames((int)Math.Round(seconds * 30f)); }

        public static void Frame()
        {
            sInFrame = true;
            sFrame++;
            sTime += Time.deltaTime;
            foreach (WWW w in sRequests.ToArray()) w.Wait();
            sRequests.Clear();
            Input.BeginFrame();
            DeliverPosted();

            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.mAwoken && !b.mStarted && Runs(b)) { b.mStarted = true; Messages.Call(b, "Start", null, false); }
            }
            // No FixedUpdate is sent anywhere in this loop, unlike Unity, which runs it on a fixed
            // timestep before Update.
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.mStarted && Runs(b)) Messages.Call(b, "Update", null, false);
            }
            RunInvokes();
            RunCoroutines(false);
            foreach (GameObject go in sObjects.ToArray())
            {
                if (!go.mActive || Object.IsNull(go)) continue;
                foreach (Component c in go.mComponents.ToArray())
                {
                    if (c is Animation a && a.enabled) a.Step(Time.deltaTime);
                    else if (c is AudioSource s) s.Step(Time.deltaTime);
                }
            }
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.mStarted && Runs(b)) Messages.Call(b, "LateUpdate", null, false);
            }
            foreach (MonoBehaviour b in Behaviours())
            {
                // OnGUI is called once a frame here. Unity calls it at least twice a frame, for
                // layout and repaint, and again for input events.
                if (b.mStarted && Runs(b)) Messages.Call(b, "OnGUI", null, false);
            }
            RunCoroutines(true);
            RunDestroys();
            sInFrame = false;
            if (sPendingScene != null) LoadLevel(sPendingScene);
        }

        /// <summary>OnApplicationPause(true/false) to every live behaviour; saving on pause is the game's.</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in Behaviours()) if (b.mAwoken && b.gameObject.mActive) Messages.Call(b, "OnApplicationPause", paused, true);
        }

        /// <summary>OnApplicationQuit to every live behaviour, then the prefs are written.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour b in Behaviours()) if (b.mAwoken && b.gameObject.mActive) Messages.Call(b, "OnApplicationQuit", null, false);
            PlayerPrefs.Save();
        }

        /// <summary>Fingers down at these screen pixels (origin bottom left), seen from the next frame on.</summary>
        public static void Touch(params Vector2[] points)
        {
            Input.Enqueue(() => { for (int i = 0; i < points.Length; i++) Input.Press(i, points[i]); });
        }

        /// <summary>The fingers moved to these pixels, one frame.</summary>
        public static void Move(params Vector2[] points)
        {
            Input.Enqueue(() => { for (int i = 0; i < points.Length; i++) Input.Move(i, points[i]); });
        }

        /// <summary>Every finger lifted: Ended for one frame, then no touch.</summary>
        public static void Release()
        {
            Input.Enqueue(() => { for (int i = 0; i < Input.touchCount; i++) Input.Lift(Input.GetTouch(i).fingerId); });
        }

        public static void Key(KeyCode key) { Input.Enqueue(() => Input.Key(key)); }

        /// <summary>Finishes the open TouchScreenKeyboard with this text; false when none is open.
        /// As on a phone, the text is there for a frame before the keyboard reports done.</summary>
        public static bool Type(string text)
        {
            TouchScreenKeyboard k = TouchScreenKeyboard.sOpen;
            if (k == null || !k.active || k.done) return false;
            k.text = text;
            Frame();
            k.done = true;
            return true;
        }

        /// <summary>Runs frames until every queued input has been seen.</summary>
        public static void Flush() { while (Input.Pending) Frame(); }

        /// <summary>Every live object, in creation order.</summary>
        public static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in sObjects.ToArray()) if (!Object.IsNull(go)) yield return go;
        }

        public static int FrameCount { get { return sFrame; } }

        private static bool Runs(MonoBehaviour b)
        {
            return !Object.IsNull(b) && b.enabled && b.gameObject.mActive && !b.mDestroyPending && !b.gameObject.mDestroyPending;
        }

        private static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in sObjects.ToArray())
            {
                foreach (Component c in go.mComponents) if (c is MonoBehaviour mb && !Object.IsNull(mb)) list.Add(mb);
            }
            return list;
        }

        /// <summary>UnitySendMessage: the text goes to the active object of that name on the next frame.</summary>
        internal static void Post(string objectName, string method, string text)
        {
            sPosted.Add((objectName, method, text));
        }

        private static void DeliverPosted()
        {
            var posted = sPosted.ToArray();
            sPosted.Clear();
            foreach (var p in posted)
            {
                GameObject go = GameObject.Find(p.Object);
                if (go == null) Debug.LogError("SendMessage: object " + p.Object + " not found!");
                else Messages.Send(go, p.Method, p.Text, true, SendMessageOptions.RequireReceiver);
            }
        }

        internal static void Register(GameObject go) { sObjects.Add(go); }

        internal static void LogException(Exception e)
        {
            Errors.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        /// <summary>Awake for the behaviours of the active objects of a tree (or of one object), once each.</summary>
        internal static void Awaken(GameObject root, bool recursive = true)
        {
            if (root.mIsTemplate) return;
            List<GameObject> order = new List<GameObject>();
            Collect(root, recursive, order);
            foreach (GameObject go in order)
            {
                if (!go.mActive || Object.IsNull(go)) continue;
                foreach (Component c in go.mComponents.ToArray()) AwakeComponent(c);
            }
        }

        private static void Collect(GameObject go, bool recursive, List<GameObject> order)
        {
            order.Add(go);
            if (!recursive) return;
            foreach (Transform child in go.transform.mChildren) Collect(child.gameObject, true, order);
        }

        internal static void AwakeComponent(Component c)
        {
            if (c is MonoBehaviour mb && !mb.mAwoken && !Object.IsNull(mb) && !c.gameObject.mIsTemplate)
            {
                mb.mAwoken = true;
                // Only Awake is sent. Unity follows it with OnEnable for an enabled behaviour, and
                // this path does not send that.
                Messages.Call(mb, "Awake", null, false);
            }
        }

        internal static void Deactivated(GameObject go)
        {
            sCoroutines.RemoveAll(co => ReferenceEquals(co.mOwner.gameObject, go));
        }

        internal static void RequestDestroy(Object obj, float delay)
        {
            if (Object.IsNull(obj)) return;
            obj.mDestroyPending = delay <= 0f || obj.mDestroyPending;
            sDestroys.Add(new KeyValuePair<Object, float>(obj, sTime + delay));
        }

        private static void RunDestroys()
        {
            foreach (KeyValuePair<Object, float> d in sDestroys.ToArray())
            {
                if (d.Value > sTime + 1E-4f) continue;
                sDestroys.Remove(d);
                DestroyNow(d.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.mChildren.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.mComponents.ToArray()) DestroyComponent(c);
                go.transform.SetParentLocal(null);
                go.mDestroyed = true;
                sObjects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                DestroyComponent(c);
                c.gameObject.mComponents.Remove(c);
            }
            else
            {
                obj.mDestroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                // Only OnDestroy is sent. Unity calls OnDisable first for an enabled behaviour,
                // and this path does not send that.
                if (mb.mAwoken && !mb.gameObject.mIsTemplate) Messages.Call(mb, "OnDestroy", null, false);
                sCoroutines.RemoveAll(co => ReferenceEquals(co.mOwner, mb));
                sInvokes.RemoveAll(i => ReferenceEquals(i.Target, mb));
            }
            c.mDestroyed = true;
        }

        internal static void AddInvoke(MonoBehaviour target, string name, float time, float repeat)
        {
            sInvokes.Add(new Invocation { Target = target, Name = name, Due = sTime + time, Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour target, string name)
        {
            sInvokes.RemoveAll(i => ReferenceEquals(i.Target, target) && (name == null || i.Name == name));
        }

        internal static bool IsInvoking(MonoBehaviour target, string name)
        {
            return sInvokes.Exists(i => ReferenceEquals(i.Target, target) && i.Name == name);
        }

        private static void RunInvokes()
        {
            foreach (Invocation inv in sInvokes.ToArray())
            {
                if (inv.Due > sTime + 1E-4f || !sInvokes.Contains(inv)) continue;
                if (inv.Repeat > 0f) inv.Due += inv.Repeat; else sInvokes.Remove(inv);
                if (Object.IsNull(inv.Target)) { sInvokes.Remove(inv); continue; }
                if (!Messages.Call(inv.Target, inv.Name, null, false))
                {
                    Debug.LogError("Trying to Invoke method: " + inv.Target.GetType().Name + "." + inv.Name + " couldn't be called.");
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name = null)
        {
            Coroutine co = new Coroutine { mOwner = owner, mRoutine = routine, mName = name };
            Step(co);
            if (!co.mDone) sCoroutines.Add(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (Coroutine co in sCoroutines.ToArray())
            {
                if (ReferenceEquals(co.mOwner, owner) && (name == null || co.mName == name)) { co.mDone = true; sCoroutines.Remove(co); }
            }
        }

        private static void Step(Coroutine co)
        {
            bool more;
            try
            {
                more = co.mRoutine.MoveNext();
            }
            catch (Exception e)
            {
                LogException(e);
                more = false;
            }
            if (!more) { co.mDone = true; return; }
            co.mWaiting = co.mRoutine.Current;
            co.mWaitUntil = co.mWaiting is WaitForSeconds w ? sTime + w.mSeconds : 0f;
            co.mYieldFrame = sFrame;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in sCoroutines.ToArray())
            {
                if (co.mDone || !sCoroutines.Contains(co)) continue;
                if (Object.IsNull(co.mOwner)) { sCoroutines.Remove(co); continue; }
                object w = co.mWaiting;
                bool ready;
                if (w is WaitForEndOfFrame) ready = endOfFrame;
                else if (endOfFrame) ready = false;
                else if (w is WaitForSeconds) ready = sTime + 1E-4f >= co.mWaitUntil;
                else if (w is WWW www) ready = www.isDone;
                else if (w is Coroutine inner) ready = inner.mDone;
                else ready = co.mYieldFrame < sFrame;
                if (!ready) continue;
                Step(co);
                if (co.mDone) sCoroutines.Remove(co);
            }
        }
    }
}
