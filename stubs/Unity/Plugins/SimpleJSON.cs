// Stand-in for SimpleJSON (Bunny83): JSON.Parse and JSONNode (indexers, Value, string cast) over System.Text.Json.
// A missing key answers a node that casts to a null string, as SimpleJSON's lazy creator does.
using System.Text.Json.Nodes;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON) { return new JSONNode(JsonNode.Parse(aJSON), true); }
	}

	public class JSONNode
	{
		readonly JsonNode node;
		readonly bool present;
		internal JSONNode(JsonNode node, bool present) { this.node = node; this.present = present; }

		public JSONNode this[string aKey]
		{
			get { return node is JsonObject o && o.TryGetPropertyValue(aKey, out var v) ? new JSONNode(v, true) : new JSONNode(null, false); }
		}
		public JSONNode this[int aIndex]
		{
			get { return node is JsonArray a && aIndex >= 0 && aIndex < a.Count ? new JSONNode(a[aIndex], true) : new JSONNode(null, false); }
		}
		public int Count { get { return node is JsonObject o ? o.Count : node is JsonArray a ? a.Count : 0; } }
		public string Value
		{
			get { return node == null ? "" : node is JsonValue v && v.TryGetValue<string>(out var s) ? s : node.ToJsonString(); }
		}
		public static implicit operator string(JSONNode d) { return d == null || !d.present ? null : d.Value; }
		public override string ToString() { return node?.ToJsonString() ?? "null"; }
	}
}
