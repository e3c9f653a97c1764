/*
 * Stand-in of the MiniJSON plugin: Json.Deserialize and Json.Serialize handed on to
 * System.Text.Json, giving what the callers unbox: Dictionary<string, object>, List<object>,
 * whole numbers as long, other numbers as double, bool, string and null.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>The object tree of a JSON text; null when the text is not JSON.</summary>
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json)) return Convert(doc.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> d = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = Convert(p.Value);
                    return d;
                case JsonValueKind.Array:
                    List<object> l = new List<object>();
                    foreach (JsonElement i in e.EnumerateArray()) l.Add(Convert(i));
                    return l;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long n) ? (object)n : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        public static string Serialize(object obj) { return JsonSerializer.Serialize(Plain(obj)); }

        private static object Plain(object o)
        {
            if (o is IDictionary d)
            {
                Dictionary<string, object> r = new Dictionary<string, object>();
                foreach (DictionaryEntry e in d) r[e.Key.ToString()] = Plain(e.Value);
                return r;
            }
            if (o is IList l && !(o is string))
            {
                List<object> r = new List<object>();
                foreach (object i in l) r.Add(Plain(i));
                return r;
            }
            return o;
        }
    }
}
