// Small working replacement for SimpleJSON, built on System.Text.Json: JSON.Parse gives a JSONNode
// read by key or index; a missing key or index gives a node that == null; ToString() is the node's
// JSON text, so a string keeps its quotes.
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text) => new JSONNode(JsonNode.Parse(text));
    }

    public class JSONNode
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        readonly JsonNode node;

        internal JSONNode(JsonNode node) => this.node = node;

        public JSONNode this[string key] => new JSONNode(node is JsonObject o && o.TryGetPropertyValue(key, out var v) ? v : null);
        public JSONNode this[int index] => new JSONNode(node is JsonArray a && index >= 0 && index < a.Count ? a[index] : null);
        public int Count => node is JsonArray a ? a.Count : node is JsonObject o ? o.Count : 0;
        public string Value => node is JsonValue v && v.TryGetValue(out string s) ? s : node?.ToJsonString(options) ?? "";
        public override string ToString() => node?.ToJsonString(options) ?? "";

        public static implicit operator string(JSONNode d) => d == null ? null : d.Value;
        public static implicit operator int(JSONNode d) => d == null ? 0 : int.Parse(d.Value, CultureInfo.InvariantCulture);

        /// <summary>null matches a missing node or JSON null; a number or text compares by value.</summary>
        public static bool operator ==(JSONNode a, object b)
        {
            bool aNull = a is null || a.node is null;
            if (b is null || aNull) return aNull && (b is null || b is JSONNode n && n.node is null);
            return a.Value == (b is JSONNode other ? other.Value : System.Convert.ToString(b, CultureInfo.InvariantCulture));
        }

        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object obj) => this == obj;
        public override int GetHashCode() => Value.GetHashCode();
    }
}
