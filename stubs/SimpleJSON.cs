// Stand-in for the SimpleJSON plug-in: JSON.Parse and the node members the scripts use, handed on to Newtonsoft.Json.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON {
	public static class JSON {
		public static JSONNode Parse(string text) {
			return new JSONNode(JToken.ReadFrom(new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None }));
		}
	}

	// A missing key or index gives a node that prints "" and converts to null.
	public class JSONNode {
		readonly JToken t;
		public JSONNode(JToken t) { this.t = t; }
		public JSONNode this[string key] { get { JObject o = t as JObject; return new JSONNode(o == null ? null : o[key]); } }
		public JSONNode this[int i] { get { JArray a = t as JArray; return new JSONNode(a != null && i >= 0 && i < a.Count ? a[i] : null); } }
		public int Count { get { JContainer c = t as JContainer; return c == null ? 0 : c.Count; } }
		// JSON text: a string prints quoted.
		public override string ToString() { return t == null ? "" : t.ToString(Formatting.None); }
		// The value: a string unquoted, anything else as its JSON text.
		public static implicit operator string(JSONNode n) { return n == null || n.t == null ? null : n.t.Type == JTokenType.String ? (string)n.t : n.ToString(); }
	}
}
