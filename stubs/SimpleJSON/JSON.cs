// Stand-in for the SimpleJSON library: JSON.Parse, the entry point. Parsing is done for real by
// System.Text.Json; the result is a tree of JSONClass, JSONArray and JSONData nodes.
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		private static readonly JsonDocumentOptions Options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

		public static JSONNode Parse(string aJSON)
		{
			if (string.IsNullOrEmpty(aJSON))
				return null;
			using (JsonDocument doc = JsonDocument.Parse(aJSON, Options))
				return FromElement(doc.RootElement);
		}

		private static JSONNode FromElement(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					JSONClass obj = new JSONClass();
					foreach (JsonProperty p in e.EnumerateObject())
						obj[p.Name] = FromElement(p.Value);
					return obj;
				case JsonValueKind.Array:
					JSONArray arr = new JSONArray();
					foreach (JsonElement item in e.EnumerateArray())
						arr.Add(FromElement(item));
					return arr;
				case JsonValueKind.String:
					return new JSONData(e.GetString());
				case JsonValueKind.Number:
					return new JSONData(e.GetRawText(), JSONData.Kind.Number);
				case JsonValueKind.True:
					return new JSONData(true);
				case JsonValueKind.False:
					return new JSONData(false);
				default:
					return new JSONData(null, JSONData.Kind.Null);
			}
		}
	}
}
