// Stand-in for the SimpleJSON library: only the parts this project and the Babble stand-in call,
// parsed with System.Text.Json. A node's ToString() gives back its JSON text.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJSON {
    public class JSONNode {
        protected JsonElement element;

        public static JSONNode Parse(string text) {
            using (JsonDocument document = JsonDocument.Parse(text))
                return Wrap(document.RootElement.Clone());
        }

        protected static JSONNode Wrap(JsonElement element) {
            JSONNode node = element.ValueKind == JsonValueKind.Object ? new JSONObject()
                : element.ValueKind == JsonValueKind.Array ? new JSONArray() : new JSONNode();
            node.element = element;
            return node;
        }

        /// <summary>
        /// The member of an object, or null when there is none.
        /// </summary>
        public JSONNode this[string key] {
            get {
                JsonElement value;
                return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out value) ? Wrap(value) : null;
            }
        }

        /// <summary>
        /// A string without its quotes; any other value as its JSON text.
        /// </summary>
        public string Value {
            get { return element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText(); }
        }

        public override string ToString() {
            return element.GetRawText();
        }
    }

    public class JSONObject : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>> {
        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() {
            foreach (JsonProperty property in element.EnumerateObject())
                yield return new KeyValuePair<string, JSONNode>(property.Name, Wrap(property.Value));
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
    }

    public class JSONArray : JSONNode, IEnumerable<JSONNode> {
        public IEnumerator<JSONNode> GetEnumerator() {
            foreach (JsonElement item in element.EnumerateArray())
                yield return Wrap(item);
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
    }
}
