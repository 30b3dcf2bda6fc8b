// Stand-in for the deltaDNA SDK: an event with a name and parameters. A Product added as a
// parameter is stored as its dictionary form, as the SDK does.
using System.Collections.Generic;

namespace DeltaDNA
{
	public class GameEvent
	{
		readonly Dictionary<string, object> _params = new Dictionary<string, object>();

		public GameEvent(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }

		public GameEvent AddParam(string key, object value)
		{
			Product product = value as Product;
			_params[key] = product != null ? (object)product.AsDictionary() : value;
			return this;
		}

		public override string ToString()
		{
			return Name + " " + Format(_params);
		}

		static string Format(object value)
		{
			Dictionary<string, object> dict = value as Dictionary<string, object>;
			if (dict != null)
			{
				List<string> pairs = new List<string>();
				foreach (KeyValuePair<string, object> pair in dict)
					pairs.Add(pair.Key + "=" + Format(pair.Value));
				return "{" + string.Join(", ", pairs) + "}";
			}
			List<object> list = value as List<object>;
			if (list != null)
				return "[" + string.Join(", ", list.ConvertAll(Format)) + "]";
			return value == null ? "null" : value.ToString();
		}
	}
}
