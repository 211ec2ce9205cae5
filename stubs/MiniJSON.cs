// Stands in for MiniJSON (Calvin Rien's small JSON parser): Json.Deserialize reads JSON text, here
// with Newtonsoft.Json, into the objects MiniJSON gives: Dictionary<string, object>,
// List<object>, string, long (a number without a point), double, bool and null. Text that is not
// JSON gives null, as MiniJSON does. Only Deserialize: the scripts call nothing else.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null)
				return null;
			JsonTextReader reader = new JsonTextReader(new StringReader(json));
			reader.DateParseHandling = DateParseHandling.None;
			reader.FloatParseHandling = FloatParseHandling.Double;
			try {
				return Value(JToken.ReadFrom(reader));
			} catch (JsonReaderException) {
				return null;
			}
		}

		static object Value(JToken token)
		{
			switch (token.Type) {
			case JTokenType.Object:
				Dictionary<string, object> table = new Dictionary<string, object>();
				foreach (JProperty property in ((JObject)token).Properties())
					table[property.Name] = Value(property.Value);
				return table;
			case JTokenType.Array:
				return token.Select(Value).ToList();
			case JTokenType.Integer:
				return token.Value<long>();
			default:
				return ((JValue)token).Value;
			}
		}
	}
}
