// Stand-in for the networking client's Hashtable (room properties, RPC payloads), its dictionary
// extension methods Merge/ToStringFull, and the wire format used to send values to the relay.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ExitGames.Client.Photon
{
    // A plain key/value table; a missing key reads as null.
    public class Hashtable : System.Collections.Hashtable
    {
        public override string ToString() => this.ToStringFull();
    }
}

// Global namespace so that files without `using ExitGames.Client.Photon;` can call them too.
public static class Extensions
{
    // Copies every entry of addHash into target (existing keys are overwritten).
    public static void Merge(this IDictionary target, IDictionary addHash)
    {
        if (target == null || addHash == null || target == addHash) return;
        foreach (DictionaryEntry e in addHash) target[e.Key] = e.Value;
    }

    // "{(String)key=(Int32)1, ...}" with the entries sorted by key, so the text is stable.
    public static string ToStringFull(this IDictionary d)
    {
        if (d == null) return "null";
        var items = new List<string>();
        foreach (DictionaryEntry e in d) items.Add(Typed(e.Key) + "=" + Typed(e.Value));
        items.Sort(StringComparer.Ordinal);
        return "{" + string.Join(", ", items) + "}";
    }

    static string Typed(object o) => o == null ? "null" : "(" + o.GetType().Name + ")" + (o is IDictionary h ? h.ToStringFull() : Convert.ToString(o, CultureInfo.InvariantCulture));
}

// Values on the wire: bool, int and string as plain JSON, a float as {"f":1.5}, a table as
// {"h":[[key,value],...]}, an array as {"a":elementTag,"v":[...]}.
internal static class Wire
{
    static readonly Dictionary<Type, string> tags = new Dictionary<Type, string>
    {
        [typeof(object)] = "o", [typeof(bool)] = "b", [typeof(int)] = "i", [typeof(string)] = "s",
        [typeof(float)] = "f", [typeof(ExitGames.Client.Photon.Hashtable)] = "h",
    };

    public static JsonNode Enc(object v)
    {
        switch (v)
        {
            case null: return null;
            case bool b: return JsonValue.Create(b);
            case int i: return JsonValue.Create(i);
            case string s: return JsonValue.Create(s);
            case float f: return new JsonObject { ["f"] = float.IsFinite(f) ? JsonValue.Create((double)f) : JsonValue.Create(f.ToString(CultureInfo.InvariantCulture)) };
            case IDictionary h: return new JsonObject { ["h"] = Pairs(h) };
            case Array a when tags.TryGetValue(a.GetType().GetElementType(), out string et):
                var items = new JsonArray();
                foreach (object x in a) items.Add(Enc(x));
                return new JsonObject { ["a"] = et, ["v"] = items };
        }
        throw new ArgumentException("A value of type " + v.GetType().Name + " cannot be sent over the network");
    }

    public static object Dec(JsonNode n)
    {
        if (n == null) return null;
        switch (n.GetValueKind())
        {
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            case JsonValueKind.String: return (string)n;
            case JsonValueKind.Number: return (int)n;
        }
        var o = n.AsObject();
        if (o.ContainsKey("a"))
        {
            var type = tags.First(t => t.Value == (string)o["a"]).Key;
            var src = o["v"].AsArray();
            var arr = Array.CreateInstance(type, src.Count);
            for (int i = 0; i < src.Count; i++) arr.SetValue(Dec(src[i]), i);
            return arr;
        }
        if (o["h"] is JsonNode h) return Table(h);
        var f = o["f"];
        return f.GetValueKind() == JsonValueKind.String ? float.Parse((string)f, CultureInfo.InvariantCulture) : (float)(double)f;
    }

    public static JsonArray Pairs(IDictionary h)
    {
        var kv = new JsonArray();
        foreach (DictionaryEntry e in h) kv.Add(new JsonArray(Enc(e.Key), Enc(e.Value)));
        return kv;
    }

    public static ExitGames.Client.Photon.Hashtable Table(JsonNode pairs)
    {
        var h = new ExitGames.Client.Photon.Hashtable();
        foreach (JsonNode kv in pairs.AsArray()) h[Dec(kv[0])] = Dec(kv[1]);
        return h;
    }
}
