/*
 * The phone stand-in: the Java side behind AndroidJNI. There is no phone and no Java here; this
 * plays both activities the game looks up. Any class name is found and has one instance (its static
 * object fields answer it); method lookups answer a handle standing for the name and signature, and
 * a call is dispatched by the Java method name. The Java side answers as it would, with
 * UnitySendMessage(object, method, text): delivered to the active GameObject of that name on the
 * next frame.
 * - CreateUUID: a new one each call. GetApplicationURL: a placeholder address. Mail, market,
 *   clipboard, ads, analytics and LINE: logged.
 * - Facebook, a sign-in stand-in answering Facebook_Callback to the object "Native": GetUser answers
 *   GetUser{"id":..} with Engine.Settings["facebook-id"], GetFriends answers
 *   GetFriends{"data":[{"id":..},..]} with Engine.Settings["facebook-friends"] (comma-separated);
 *   without a facebook-id both answer "Error". A wall post answers "Complete", and so does a tweet
 *   (Twitter_Callback).
 * - Billing, answering the object "EL_PurchaseManager": supported; a purchase request answers
 *   RESULT_USER_CANCELED. Only the tests can make it answer paid (Paid, internal to them).
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

[assembly: InternalsVisibleTo("Game.Tests")]

namespace UnityEngine
{
    internal static class Phone
    {
        /// <summary>The GameObjects the Java side sends its answers to.</summary>
        internal const string NATIVE_OBJECT = "Native";
        internal const string BILLING_OBJECT = "EL_PurchaseManager";

        private const string FACEBOOK_ERROR = "Error";
        private const string POSTED = "Complete";
        private const string APPLICATION_URL = "http://127.0.0.1/app";

        /// <summary>Set by the tests only: purchase requests then answer paid. Engine.Start clears it.</summary>
        internal static bool Paid;

        private sealed class Handle
        {
            public string Kind;
            public string Name;
            public string Sig;
        }

        // Handles are interned, so one name always has one handle, across Engine.Start too.
        private static readonly List<Handle> sHandles = new List<Handle>();
        private static readonly Dictionary<(string, string, string), IntPtr> sInterned = new Dictionary<(string, string, string), IntPtr>();

        internal static void Reset() { Paid = false; }

        private static IntPtr Intern(string kind, string name, string sig)
        {
            if (name == null) return IntPtr.Zero;
            if (sInterned.TryGetValue((kind, name, sig), out IntPtr h)) return h;
            sHandles.Add(new Handle { Kind = kind, Name = name, Sig = sig });
            h = new IntPtr(sHandles.Count);
            sInterned[(kind, name, sig)] = h;
            return h;
        }

        private static Handle Get(IntPtr h, string kind)
        {
            long i = h.ToInt64();
            if (i < 1 || i > sHandles.Count) return null;
            Handle found = sHandles[(int)i - 1];
            return found.Kind == kind ? found : null;
        }

        internal static IntPtr Class(string name) { return Intern("class", name, null); }
        internal static IntPtr String(string text) { return Intern("string", text, null); }
        internal static string Text(IntPtr h) { Handle s = Get(h, "string"); return s == null ? null : s.Name; }

        internal static IntPtr Field(IntPtr clazz, string name, string sig)
        {
            return Get(clazz, "class") == null ? IntPtr.Zero : Intern("field", name, sig);
        }

        /// <summary>Every static object field of a class answers its one instance.</summary>
        internal static IntPtr Instance(IntPtr clazz, IntPtr field)
        {
            Handle c = Get(clazz, "class");
            return c == null || Get(field, "field") == null ? IntPtr.Zero : Intern("object", c.Name, null);
        }

        internal static IntPtr Method(IntPtr clazz, string name, string sig)
        {
            return Get(clazz, "class") == null ? IntPtr.Zero : Intern("method", name, sig);
        }

        /// <summary>Calls a method of an instance; the answer is a bool, a string or null.</summary>
        internal static object Call(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            Handle m = Get(methodID, "method");
            if (Get(obj, "object") == null || m == null)
            {
                Debug.LogError("AndroidJNI: call without an object or a method");
                return null;
            }
            object[] a = Arguments(m.Sig, args);
            switch (m.Name)
            {
                case "CreateUUID": return Guid.NewGuid().ToString();
                case "GetApplicationURL": return APPLICATION_URL;
                case "SendMail": Log("mail to '{0}': {1}\n{2}", a); return null;
                case "LoadMarketURL": Log("market page opened", a); return null;
                case "SetUsercodeClipboard": Log("clipboard: {0}", a); return null;
                case "SetAdmobVisibility": Log("ads visible: {0}", a); return null;
                case "GoogleAnalyticsEvent": Log("analytics: {0} / {1} / {2} / {3}", a); return null;
                case "LoadLineURL": Log("LINE: {0}", a); return null;

                case "Facebook_IsLoggedIn": return FacebookID() != null;
                case "Facebook_GetUser": Facebook(User()); return null;
                case "Facebook_GetFriends": Facebook(Friends()); return null;
                case "Facebook_WallPost": Log("Facebook wall: {0} {1}", a); Facebook(POSTED); return null;
                case "Twitter_Tweets": Log("tweet: {0} {1}", a); Engine.Post(NATIVE_OBJECT, "Twitter_Callback", POSTED); return null;

                case "ClearProducts": return true;
                case "RegisterProduct_InApp": return true;
                case "CheckBillingSupported_InApp":
                    Engine.Post(BILLING_OBJECT, "OnBillingSupported", "{\"Supported\":true}");
                    return true;
                case "RequestPurchase_InApp": Purchase(a.Length > 0 ? a[0] as string : null, a.Length > 1 ? a[1] as string : null); return true;
                case "QueryInventory":
                    Engine.Post(BILLING_OBJECT, "OnQueryInventoryFinished", "");
                    return true;
            }
            Debug.LogError("AndroidJNI: no method " + m.Name);
            return null;
        }

        /// <summary>The arguments read by the JNI signature: strings from their handles.</summary>
        private static object[] Arguments(string sig, jvalue[] args)
        {
            List<object> list = new List<object>();
            int i = sig == null ? -1 : sig.IndexOf('(');
            if (i < 0) return list.ToArray();
            for (i++; i < sig.Length && sig[i] != ')'; i++)
            {
                jvalue v = args != null && list.Count < args.Length ? args[list.Count] : new jvalue();
                char t = sig[i];
                while (sig[i] == '[') i++;
                if (sig[i] == 'L') i = sig.IndexOf(';', i);
                switch (t)
                {
                    case 'Z': list.Add(v.z); break;
                    case 'B': list.Add(v.b); break;
                    case 'C': list.Add(v.c); break;
                    case 'S': list.Add(v.s); break;
                    case 'I': list.Add(v.i); break;
                    case 'J': list.Add(v.j); break;
                    case 'F': list.Add(v.f); break;
                    case 'D': list.Add(v.d); break;
                    default: list.Add(Text(v.l)); break;
                }
            }
            return list.ToArray();
        }

        private static void Log(string format, object[] a)
        {
            Debug.Log("Phone: " + string.Format(format, a));
        }

        private static void Facebook(string answer)
        {
            Engine.Post(NATIVE_OBJECT, "Facebook_Callback", answer);
        }

        private static string FacebookID()
        {
            return Engine.Settings.TryGetValue("facebook-id", out string id) && id.Trim().Length > 0 ? id.Trim() : null;
        }

        private static string User()
        {
            string id = FacebookID();
            return id == null ? FACEBOOK_ERROR : "GetUser{\"id\":" + JsonSerializer.Serialize(id) + "}";
        }

        private static string Friends()
        {
            if (FacebookID() == null) return FACEBOOK_ERROR;
            StringBuilder data = new StringBuilder();
            Engine.Settings.TryGetValue("facebook-friends", out string friends);
            foreach (string f in (friends ?? "").Split(','))
            {
                if (f.Trim().Length == 0) continue;
                data.Append(data.Length > 0 ? "," : "").Append("{\"id\":").Append(JsonSerializer.Serialize(f.Trim())).Append('}');
            }
            return "GetFriends{\"data\":[" + data + "]}";
        }

        /// <summary>The buyer cancels, unless a test set Paid: then it is paid and reported purchased.</summary>
        private static void Purchase(string productID, string developerPayload)
        {
            string pid = JsonSerializer.Serialize(productID);
            string code = Paid ? "RESULT_OK" : "RESULT_USER_CANCELED";
            Engine.Post(BILLING_OBJECT, "OnRequestPurchaseResponse", "{\"ProductID\":" + pid + ",\"ResponseCode\":\"" + code + "\"}");
            if (!Paid) return;
            Engine.Post(BILLING_OBJECT, "OnPurchaseStateChange", "{\"PurchaseState\":\"PURCHASED\",\"ProductID\":" + pid
                + ",\"DeveloperPayload\":" + JsonSerializer.Serialize(developerPayload) + "}");
        }
    }
}
