/*
 * Calls a method by name as Unity does for its messages: public or not, declared on the class or
 * on a base class (the most derived declaration wins, and an override dispatches as usual), with
 * no argument or one. An exception thrown by the call is logged and does not stop the caller.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string), MethodInfo[]> sCache = new Dictionary<(Type, string), MethodInfo[]>();

        /// <summary>The methods of that name on the most derived class that declares one.</summary>
        internal static MethodInfo[] Find(Type type, string name)
        {
            lock (sCache)
            {
                if (sCache.TryGetValue((type, name), out MethodInfo[] cached)) return cached;
                MethodInfo[] found = new MethodInfo[0];
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    List<MethodInfo> list = new List<MethodInfo>();
                    foreach (MethodInfo m in t.GetMethods(ALL))
                    {
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
                    }
                    if (list.Count > 0) { found = list.ToArray(); break; }
                }
                return sCache[(type, name)] = found;
            }
        }

        private static MethodInfo Pick(MethodInfo[] methods, object value, bool hasValue, out object[] args)
        {
            args = null;
            MethodInfo none = null;
            foreach (MethodInfo m in methods)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { none = m; continue; }
                if (!hasValue) continue;
                Type pt = ps[0].ParameterType;
                if (value == null ? !pt.IsValueType : pt.IsInstanceOfType(value)) { args = new[] { value }; return m; }
                if (value != null && pt.IsPrimitive && value.GetType().IsPrimitive)
                {
                    args = new[] { Convert.ChangeType(value, pt) };
                    return m;
                }
            }
            if (none != null) return none;
            // With no value given, a method that takes one parameter is still called in this stub,
            // with null or the type's zero value; Unity logs that the function requires a
            // parameter and does not call it.
            foreach (MethodInfo m in methods)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && !hasValue)
                {
                    Type pt = ps[0].ParameterType;
                    args = new[] { pt.IsValueType ? Activator.CreateInstance(pt) : null };
                    return m;
                }
            }
            return null;
        }

        /// <summary>Calls the method on one behaviour; false when it has none of that name.</summary>
        internal static bool Call(MonoBehaviour target, string name, object value, bool hasValue)
        {
            MethodInfo m = Pick(Find(target.GetType(), name), value, hasValue, out object[] args);
            if (m == null) return false;
            Invoke(target, m, args);
            return true;
        }

        internal static object CallForResult(MonoBehaviour target, string name, object value)
        {
            MethodInfo m = Pick(Find(target.GetType(), name), value, value != null, out object[] args);
            return m == null ? null : Invoke(target, m, args);
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Engine.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static bool Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            if (!Object.IsNull(go) && go.mActive)
            {
                foreach (Component c in go.mComponents.ToArray())
                {
                    if (c is MonoBehaviour mb && !Object.IsNull(mb)) received |= Call(mb, name, value, hasValue);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
            return received;
        }

        internal static void Broadcast(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            foreach (Transform t in go.GetComponentsInChildren<Transform>())
            {
                received |= Send(t.gameObject, name, value, hasValue, SendMessageOptions.DontRequireReceiver);
            }
            if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + name + " has no receiver!");
        }
    }
}
