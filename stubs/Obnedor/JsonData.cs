// A small working replacement of the maker's utility library (Obnedor.UniLib.Data), not the library
// itself: JSON read with the framework's System.Text.Json into plain objects.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Obnedor.UniLib.Data
{
	public static class JsonData
	{
		public static object Parse(string json)
		{
			if (string.IsNullOrEmpty(json)) {
				return null;
			}
			using (JsonDocument document = JsonDocument.Parse(json)) {
				return Read(document.RootElement);
			}
		}

		private static object Read(JsonElement json)
		{
			switch (json.ValueKind) {
			case JsonValueKind.Object:
				return json.EnumerateObject().ToDictionary(p => p.Name, p => Read(p.Value));
			case JsonValueKind.Array:
				return json.EnumerateArray().Select(Read).ToList();
			case JsonValueKind.String:
				return json.GetString();
			case JsonValueKind.Number:
				long number;
				return json.TryGetInt64(out number) ? (object)number : json.GetDouble();
			case JsonValueKind.True:
			case JsonValueKind.False:
				return json.GetBoolean();
			default:
				return null;
			}
		}
	}
}
