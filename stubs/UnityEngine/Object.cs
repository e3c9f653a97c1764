/*
 * Stand-in of Unity's Object: the name, Unity's == that treats a destroyed object as null,
 * Instantiate as a deep clone of a GameObject tree (serialized fields copied, references inside
 * the tree remapped to the copy), Destroy deferred to the end of the frame, DontDestroyOnLoad.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string mName = "";
        internal bool mDestroyed;
        internal bool mDestroyPending;

        public virtual string name { get { return mName; } set { mName = value; } }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.mDestroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other)
        {
            if (other == null) return mDestroyed;
            return ReferenceEquals(this, other);
        }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        /// <summary>
        /// Unity writes the namespace-qualified type, as in "Cube (UnityEngine.GameObject)"; this
        /// stub writes only the short type name.
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static Object Instantiate(Object original)
        {
            if (original is GameObject go) return Cloner.CloneTree(go, true);
            if (original is Component c)
            {
                GameObject copy = Cloner.CloneTree(c.gameObject, true);
                return copy.GetComponentAt(c.gameObject.mComponents.IndexOf(c));
            }
            return Cloner.CloneAsset(original);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // Only a GameObject or a Component gets through this cast, and any other Object throws
            // here, while Unity's overload with a position and rotation also clones other Objects
            // such as assets.
            GameObject src = original is Component c ? c.gameObject : (GameObject)original;
            GameObject copy = Cloner.CloneTree(src, false);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.Awaken(copy);
            if (original is Component oc) return copy.GetComponentAt(src.mComponents.IndexOf(oc));
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static void Destroy(Object obj) { Engine.RequestDestroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { Engine.RequestDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            // Unity keeps only a root GameObject (or one holding the given component) across scene
            // loads and warns for a child; this stub marks any GameObject, child or not.
            if (go != null) go.mDontDestroyOnLoad = true;
        }
    }

    /// <summary>Unity's serialization rules, used by Instantiate and by the view loader.</summary>
    internal static class Cloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> sFields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The fields Unity serializes on a type: public or [SerializeField], not static, const or readonly.</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (sFields)
            {
                if (sFields.TryGetValue(type, out FieldInfo[] cached)) return cached;
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsNotSerialized) continue;
                        if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                        if (!IsSerializable(f.FieldType)) continue;
                        list.Add(f);
                    }
                }
                return sFields[type] = list.ToArray();
            }
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            // The element check recurses, so jagged arrays such as int[][] and lists of lists such
            // as List<List<int>> count as serializable here, whereas Unity serializes neither.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
            if (t.IsGenericType || t.IsAbstract || t.IsInterface) return false;
            return t.GetCustomAttribute<SerializableAttribute>() != null && !typeof(Delegate).IsAssignableFrom(t) && t != typeof(Hashtable);
        }

        /// <summary>Unity never leaves a serialized string, array or serializable class null.</summary>
        internal static object DefaultFor(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (!t.IsValueType && !typeof(Object).IsAssignableFrom(t)) return Activator.CreateInstance(t, true);
            return null;
        }

        internal static object Copy(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return depth < 7 ? DefaultFor(type) : null;
            if (value is Object o)
            {
                if (map != null && !ReferenceEquals(o, null) && map.TryGetValue(o, out Object mapped)) return mapped;
                return o;
            }
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType && type.Namespace == "UnityEngine") return value;
            if (type.IsArray)
            {
                Array src = (Array)value;
                Type et = type.GetElementType();
                Array dst = Array.CreateInstance(et, src.Length);
                for (int i = 0; i < src.Length; i++) dst.SetValue(Copy(src.GetValue(i), et, map, depth + 1), i);
                return dst;
            }
            if (value is IList list && type.IsGenericType)
            {
                Type et = type.GetGenericArguments()[0];
                IList dst = (IList)Activator.CreateInstance(type);
                foreach (object item in list) dst.Add(Copy(item, et, map, depth + 1));
                return dst;
            }
            object copy = type.IsValueType ? Activator.CreateInstance(type) : Activator.CreateInstance(type, true);
            CopyFields(value, copy, map, depth + 1);
            return copy;
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
            {
                f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map, depth));
            }
        }

        internal static Object CloneAsset(Object original)
        {
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, null, 0);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        /// <summary>Copies the tree, remaps references inside it, and wakes it when asked.</summary>
        internal static GameObject CloneTree(GameObject root, bool awake)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CloneObject(root, null, map, pairs);
            copy.name = root.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> p in pairs)
            {
                if (p.Key is Transform) continue;
                CopyFields(p.Key, p.Value, map, 0);
            }
            if (awake) Engine.Awaken(copy);
            return copy;
        }

        private static GameObject CloneObject(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject dst = new GameObject(src.name, false);
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.mActive = src.mActive;
            map[src] = dst;
            Transform st = src.transform, dt = dst.transform;
            map[st] = dt;
            if (parent != null) dt.SetParentLocal(parent);
            dt.localPosition = st.localPosition;
            dt.localRotation = st.localRotation;
            dt.localScale = st.localScale;
            foreach (Component c in src.mComponents)
            {
                if (c is Transform) continue;
                Component n = dst.CreateComponent(c.GetType());
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform child in st.mChildren.ToArray()) CloneObject(child.gameObject, dt, map, pairs);
            return dst;
        }
    }

    internal sealed class ReferenceComparer : IEqualityComparer<Object>
    {
        public static readonly ReferenceComparer Instance = new ReferenceComparer();
        public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
        public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
    }
}
