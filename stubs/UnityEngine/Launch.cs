/*
 * Part of the driver (not Unity API): every Engine.Start is a new launch of the app, as if the
 * process were new. The static fields of the script assemblies (every assembly that references
 * this engine) get back the values they had at the first launch; collections held in read-only
 * statics get back their first contents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Launch
    {
        private static readonly Dictionary<FieldInfo, object> sFirst = new Dictionary<FieldInfo, object>();
        private static readonly HashSet<Assembly> sSeen = new HashSet<Assembly>();
        private static bool sLoaded;

        /// <summary>Every assembly beside the program, loaded once (the views name their classes).</summary>
        internal static void LoadScripts()
        {
            if (sLoaded) return;
            sLoaded = true;
            foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                try { Assembly.LoadFrom(dll); } catch (Exception) { }
            }
        }

        internal static void Fresh()
        {
            LoadScripts();
            string engine = typeof(Launch).Assembly.GetName().Name;
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (sSeen.Contains(asm) || asm.IsDynamic || !Array.Exists(asm.GetReferencedAssemblies(), r => r.Name == engine)) continue;
                sSeen.Add(asm);
                Remember(asm);
            }
            foreach (KeyValuePair<FieldInfo, object> f in sFirst) Restore(f.Key, f.Value);
        }

        private static void Remember(Assembly asm)
        {
            Type[] types;
            try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, t => t != null); }
            foreach (Type t in types)
            {
                if (t.ContainsGenericParameters) continue;
                try { RuntimeHelpers.RunClassConstructor(t.TypeHandle); } catch (Exception) { continue; }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral || f.GetCustomAttribute<CompilerGeneratedAttribute>() != null) continue;
                    object v = f.GetValue(null);
                    if (f.IsInitOnly && !(v is ICollection)) continue;
                    sFirst[f] = Copy(v);
                }
            }
        }

        private static object Copy(object v)
        {
            if (v is Array a) return a.Clone();
            if (v is IDictionary || v is IList || v is Queue || v is Stack)
            {
                try { return Activator.CreateInstance(v.GetType(), v); } catch (Exception) { }
            }
            return v;
        }

        private static void Restore(FieldInfo f, object first)
        {
            if (!f.IsInitOnly) { f.SetValue(null, Copy(first)); return; }
            object now = f.GetValue(null);
            if (now is Array a) Array.Copy((Array)first, a, a.Length);
            else if (now is IDictionary d)
            {
                d.Clear();
                foreach (DictionaryEntry e in (IDictionary)first) d[e.Key] = e.Value;
            }
            else if (now is IList l && !l.IsFixedSize)
            {
                l.Clear();
                foreach (object o in (IList)first) l.Add(o);
            }
        }
    }
}
