// Plain stand-in for the SimpleJSON library, which can't be had here: a small node tree
// (JSONNode / JSONArray / JSONClass / leaf JSONData) whose parsing is handed to System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    public abstract class JSONNode
    {
        /// <summary>A missing key or index reads as this kind of empty leaf.</summary>
        protected static JSONNode Missing() { return new JSONData(""); }

        /// <summary>
        /// Both indexers can only be read. A missing key or index gives a fresh empty leaf, and
        /// that leaf does not compare equal to null. SimpleJSON returns a lazy node that compares
        /// equal to null, and it adds the entry once a value is assigned through it.
        /// </summary>
        public virtual JSONNode this[string key] { get { return Missing(); } }
        public virtual JSONNode this[int index] { get { return Missing(); } }
        public virtual string Value { get { return ""; } }
        public virtual int Count { get { return 0; } }
        protected virtual IEnumerable<JSONNode> Children { get { yield break; } }

        public int AsInt
        {
            get
            {
                int i; double d;
                if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
                return TryDouble(out d) && d >= int.MinValue && d <= int.MaxValue ? (int)d : 0;
            }
        }
        public JSONArray AsArray { get { return this as JSONArray; } }

        private bool TryDouble(out double d)
        {
            return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
        }

        public IEnumerator<JSONNode> GetEnumerator() { return Children.GetEnumerator(); }

        public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }
        internal abstract void Write(StringBuilder sb);

        public static implicit operator JSONNode(string s) { return new JSONData(s ?? ""); }
        public static implicit operator string(JSONNode node) { return node is null ? null : node.Value; }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }

    /// <summary>A leaf: a string (written quoted), or a number/bool/null kept as its raw text (unquoted).</summary>
    public class JSONData : JSONNode
    {
        private string text;
        /// <summary>False for parsed numbers, bools and null, which are written without quotes.</summary>
        internal bool Quoted = true;

        public JSONData(string value) { text = value ?? ""; }
        internal static JSONData Raw(string value) { return new JSONData(value) { Quoted = false }; }

        public override string Value { get { return text; } }

        internal override void Write(StringBuilder sb)
        {
            if (Quoted) WriteString(sb, text);
            else sb.Append(text.Length == 0 ? "null" : text);
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> items = new List<JSONNode>();

        public override JSONNode this[int index] { get { return index >= 0 && index < items.Count ? items[index] : Missing(); } }
        public override int Count { get { return items.Count; } }
        public void Add(JSONNode item) { items.Add(item ?? JSONData.Raw("")); }
        protected override IEnumerable<JSONNode> Children { get { return items; } }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < items.Count; i++) { if (i > 0) sb.Append(','); items[i].Write(sb); }
            sb.Append(']');
        }
    }

    /// <summary>A JSON object; keys keep their insertion order.</summary>
    public class JSONClass : JSONNode
    {
        private readonly OrderedDictionary<string, JSONNode> items = new OrderedDictionary<string, JSONNode>();

        public override JSONNode this[string key] { get { JSONNode n; return key != null && items.TryGetValue(key, out n) ? n : Missing(); } }
        public override JSONNode this[int index] { get { return index >= 0 && index < items.Count ? items.GetAt(index).Value : Missing(); } }
        public override int Count { get { return items.Count; } }
        /// <summary>Adds at the end, or replaces the value in place when the key exists.</summary>
        public void Add(string key, JSONNode item) { items[key] = item ?? JSONData.Raw(""); }
        protected override IEnumerable<JSONNode> Children { get { return items.Values; } }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (var kv in items)
            {
                if (!first) sb.Append(',');
                first = false;
                WriteString(sb, kv.Key);
                sb.Append(':');
                kv.Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    public static class JSON
    {
        /// <summary>Parses with System.Text.Json; its exception propagates on malformed text.</summary>
        public static JSONNode Parse(string text)
        {
            using (JsonDocument doc = JsonDocument.Parse(text))
                return Convert(doc.RootElement);
        }

        private static JSONNode Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JSONClass();
                    foreach (JsonProperty p in e.EnumerateObject()) obj.Add(p.Name, Convert(p.Value));
                    return obj;
                case JsonValueKind.Array:
                    var arr = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray()) arr.Add(Convert(item));
                    return arr;
                case JsonValueKind.String: return new JSONData(e.GetString());
                case JsonValueKind.Null: return JSONData.Raw("");
                default: return JSONData.Raw(e.GetRawText());
            }
        }
    }
}
