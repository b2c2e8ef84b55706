// Stand-in for the MyJson library (namespace MyJson): Parse turns JSON text into nodes, built on System.Text.Json.
// An object's or array's ToString() is its JSON text, a value's ToString() is its bare value.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MyJson
{
    public interface IJsonNode
    {
        IList<IJsonNode> AsList();
        IDictionary<string, IJsonNode> asDict();
    }

    public class JsonNode_Object : Dictionary<string, IJsonNode>, IJsonNode
    {
        public IList<IJsonNode> AsList() { throw new InvalidCastException("not a JSON array"); }
        public IDictionary<string, IJsonNode> asDict() { return this; }
        public override string ToString() { return MyJson.ToJson(this); }
    }

    public class JsonNode_Array : List<IJsonNode>, IJsonNode
    {
        public IList<IJsonNode> AsList() { return this; }
        public IDictionary<string, IJsonNode> asDict() { throw new InvalidCastException("not a JSON object"); }
        public override string ToString() { return MyJson.ToJson(this); }
    }

    public abstract class JsonNode_Value : IJsonNode
    {
        public IList<IJsonNode> AsList() { throw new InvalidCastException("not a JSON array"); }
        public IDictionary<string, IJsonNode> asDict() { throw new InvalidCastException("not a JSON object"); }
    }

    // JSON null is a string node whose value is null.
    public class JsonNode_ValueString : JsonNode_Value
    {
        public string value;
        public JsonNode_ValueString(string value) { this.value = value; }
        public override string ToString() { return value; }
    }

    public class JsonNode_ValueNumber : JsonNode_Value
    {
        public string text; // the number as written
        public JsonNode_ValueNumber(string text) { this.text = text; }
        public double value { get { return double.Parse(text, CultureInfo.InvariantCulture); } }
        public override string ToString() { return text; }
    }

    public class JsonNode_ValueBool : JsonNode_Value
    {
        public bool value;
        public JsonNode_ValueBool(bool value) { this.value = value; }
        public override string ToString() { return value ? "true" : "false"; }
    }

    public class MyJson
    {
        public static IJsonNode Parse(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json)) {
                return fromElement(doc.RootElement);
            }
        }

        static IJsonNode fromElement(JsonElement e)
        {
            switch (e.ValueKind) {
                case JsonValueKind.Object:
                    JsonNode_Object o = new JsonNode_Object();
                    foreach (JsonProperty p in e.EnumerateObject()) o[p.Name] = fromElement(p.Value);
                    return o;
                case JsonValueKind.Array:
                    JsonNode_Array a = new JsonNode_Array();
                    foreach (JsonElement item in e.EnumerateArray()) a.Add(fromElement(item));
                    return a;
                case JsonValueKind.String: return new JsonNode_ValueString(e.GetString());
                case JsonValueKind.Number: return new JsonNode_ValueNumber(e.GetRawText());
                case JsonValueKind.True: return new JsonNode_ValueBool(true);
                case JsonValueKind.False: return new JsonNode_ValueBool(false);
                default: return new JsonNode_ValueString(null);
            }
        }

        internal static string ToJson(IJsonNode node)
        {
            using (MemoryStream ms = new MemoryStream()) {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) write(w, node);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        static void write(Utf8JsonWriter w, IJsonNode node)
        {
            if (node is JsonNode_Object o) {
                w.WriteStartObject();
                foreach (KeyValuePair<string, IJsonNode> kv in o) { w.WritePropertyName(kv.Key); write(w, kv.Value); }
                w.WriteEndObject();
            } else if (node is JsonNode_Array a) {
                w.WriteStartArray();
                foreach (IJsonNode item in a) write(w, item);
                w.WriteEndArray();
            } else if (node is JsonNode_ValueNumber n) {
                w.WriteRawValue(n.text);
            } else if (node is JsonNode_ValueBool b) {
                w.WriteBooleanValue(b.value);
            } else {
                string s = ((JsonNode_ValueString)node).value;
                if (s == null) w.WriteNullValue(); else w.WriteStringValue(s);
            }
        }
    }
}
