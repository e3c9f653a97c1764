/*
 * Stand-in of Unity's GameObject (3.x semantics: each object has its own active flag, and
 * SetActiveRecursively sets a whole tree): components, tag, layer, Find by name and tag,
 * AddComponent honouring [RequireComponent], GetComponent* including children and interfaces,
 * and messages by name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Holds a game object's components with its Transform always first, and registers objects that
    /// are not templates with Engine when they are built. Changes of the active flag, added
    /// components and messages are passed on to Engine and Messages. Lookups walk mComponents and
    /// the Transform child tree, and they skip any component for which IsNull holds.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActive = true;
        internal bool mDontDestroyOnLoad;
        internal bool mIsTemplate;
        internal int mSerial;
        private Transform mTransform;

        /// <summary>
        /// Any string can be stored here, whereas Unity's tag property throws for a tag that is not
        /// defined in the project.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is kept here, whereas Unity's layer setter accepts only 0 to 31 and logs an
        /// error for any other value.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool template)
        {
            this.name = name;
            mIsTemplate = template || Engine.sBuildingTemplate;
            mTransform = new Transform();
            mTransform.mGameObject = this;
            mComponents.Add(mTransform);
            if (!mIsTemplate) Engine.Register(this);
        }

        public Transform transform { get { return mTransform; } }
        public GameObject gameObject { get { return this; } }

        public bool active
        {
            get { return mActive; }
            set
            {
                if (mActive == value) return;
                mActive = value;
                if (value) Engine.Awaken(this, false); else Engine.Deactivated(this);
            }
        }
        public bool activeSelf { get { return mActive; } }

        public void SetActiveRecursively(bool state)
        {
            List<GameObject> changed = new List<GameObject>();
            SetTree(this, state, changed);
            foreach (GameObject go in changed)
            {
                if (state) Engine.Awaken(go, false); else Engine.Deactivated(go);
            }
        }

        private static void SetTree(GameObject go, bool state, List<GameObject> changed)
        {
            if (go.mActive != state) { go.mActive = state; changed.Add(go); }
            foreach (Transform child in go.transform.mChildren.ToArray()) SetTree(child.gameObject, state, changed);
        }

        internal Component GetComponentAt(int index) { return mComponents[index]; }

        public Component GetComponent(Type type)
        {
            foreach (Component c in mComponents)
            {
                if (!IsNull(c) && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(string type)
        {
            foreach (Component c in mComponents) if (!IsNull(c) && c.GetType().Name == type) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in mComponents) if (!IsNull(c) && c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            if (mActive)
            {
                T mine = GetComponent<T>();
                if (mine != null && !IsNull(mine as Object)) return mine;
            }
            foreach (Transform child in transform.mChildren)
            {
                T found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (includeInactive || go.mActive)
            {
                foreach (Component c in go.mComponents) if (!IsNull(c) && c is T t) list.Add(t);
            }
            foreach (Transform child in go.transform.mChildren) Collect(child.gameObject, includeInactive, list);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return null;
            List<Component> added = new List<Component>();
            Component c = AddWithRequirements(type, added);
            if (!mIsTemplate && mActive)
            {
                foreach (Component a in added) Engine.AwakeComponent(a);
            }
            return c;
        }

        internal Component AddWithRequirements(Type type, List<Component> added)
        {
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (r != null && GetComponent(r) == null) AddWithRequirements(r, added);
                }
            }
            Component c = CreateComponent(type);
            added.Add(c);
            return c;
        }

        internal Component CreateComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.mGameObject = this;
            c.mSerial = ++Engine.sSerial;
            mComponents.Add(c);
            return c;
        }

        public void SendMessage(string methodName) { Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { Messages.Send(this, methodName, null, false, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Messages.Send(this, methodName, value, true, options); }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { Messages.Broadcast(this, methodName, null, false, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { Messages.Broadcast(this, methodName, parameter, true, options); }

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                received |= Messages.Send(t.gameObject, methodName, value, true, SendMessageOptions.DontRequireReceiver);
            }
            if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (!go.mActive) continue;
                if (name.Contains("/") ? go.transform.PathEndsWith(name) : go.name == name) return go;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        /// <summary>
        /// A tag that is not defined matches nothing and gives null in this stub, unlike Unity,
        /// which throws; FindGameObjectsWithTag gives an empty array in the same case, where Unity
        /// also throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.LiveObjects()) if (go.mActive && go.tag == tag) return go;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in Engine.LiveObjects()) if (go.mActive && go.tag == tag) list.Add(go);
            return list.ToArray();
        }
    }
}
