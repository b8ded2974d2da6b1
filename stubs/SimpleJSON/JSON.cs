// Replaces the SimpleJSON parser, not that library itself: the members that RadarSystem calls, handing the parsing on
// to System.Text.Json. A missing key or index gives a node that equals null and converts to null or 0.
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) => new JSONNode(JsonDocument.Parse(aJSON).RootElement);
    }

    public class JSONNode
    {
        private readonly JsonElement element;

        internal JSONNode(JsonElement element) => this.element = element;

        private bool IsNull => element.ValueKind is JsonValueKind.Undefined or JsonValueKind.Null;

        public JSONNode this[string aKey] =>
            new JSONNode(element.ValueKind == JsonValueKind.Object && element.TryGetProperty(aKey, out JsonElement value) ? value : default);

        public JSONNode this[int aIndex] =>
            new JSONNode(element.ValueKind == JsonValueKind.Array && aIndex >= 0 && aIndex < Count ? element[aIndex] : default);

        public int Count => element.ValueKind == JsonValueKind.Array ? element.GetArrayLength() : 0;

        /// <summary>A string's text without quotes, any other value's JSON text, or null.</summary>
        public string Value => IsNull ? null : element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();

        private double Number => element.ValueKind == JsonValueKind.Number ? element.GetDouble() : 0;

        public override string ToString() => IsNull ? "null" : element.GetRawText();

        public static implicit operator string(JSONNode d) => d?.Value;
        public static implicit operator double(JSONNode d) => d?.Number ?? 0;
        public static implicit operator float(JSONNode d) => (float)(d?.Number ?? 0);
        public static implicit operator int(JSONNode d) => (int)(d?.Number ?? 0);

        public static bool operator ==(JSONNode a, object b) => b is null ? a is null || a.IsNull : ReferenceEquals(a, b);
        public static bool operator !=(JSONNode a, object b) => !(a == b);

        public override bool Equals(object obj) => this == obj;

        public override int GetHashCode() => element.GetHashCode();
    }
}
