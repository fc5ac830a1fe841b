// Stand-in for the Jayrock JSON library (not served by any registry): only the members that
// GaldaLia calls, handing the real work on to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Jayrock.Json
{
    public class JsonObject
    {
        readonly JObject obj;
        public JsonObject(JObject o) { obj = o; }
        public bool Contains(string name) { return obj.Property(name) != null; }
        public object this[string name] { get { return Conversion.JsonConvert.FromToken(obj[name]); } }
        public override string ToString() { return obj.ToString(Formatting.None); }
    }

    public class JsonArray : IEnumerable
    {
        readonly JArray arr;
        public JsonArray(JArray a) { arr = a; }
        public int Length { get { return arr.Count; } }
        public IEnumerator GetEnumerator()
        {
            foreach (JToken t in arr) yield return Conversion.JsonConvert.FromToken(t);
        }
        public override string ToString() { return arr.ToString(Formatting.None); }
    }
}

namespace Jayrock.Json.Conversion
{
    public static class JsonConvert
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
            DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind
        };

        public static string ExportToString(object value)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(value, settings);
        }

        public static T Import<T>(string text)
        {
            JToken token;
            using (var reader = new JsonTextReader(new System.IO.StringReader(text)) { DateParseHandling = DateParseHandling.None })
                token = JToken.ReadFrom(reader);
            object result = FromToken(token);
            if (result is T) return (T)result;
            return token.ToObject<T>();
        }

        internal static object FromToken(JToken t)
        {
            if (t == null) return null;
            switch (t.Type)
            {
                case JTokenType.Object: return new JsonObject((JObject)t);
                case JTokenType.Array: return new JsonArray((JArray)t);
                case JTokenType.Null:
                case JTokenType.Undefined: return null;
                // Numbers come back as the long or double Newtonsoft reads, where Jayrock itself
                // imports a number into object as its JsonNumber type.
                default: return ((JValue)t).Value;
            }
        }
    }
}
