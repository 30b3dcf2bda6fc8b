// Stand-in for the deltaDNA SDK: the products (real currency, items) of a transaction event.
using System.Collections.Generic;

namespace DeltaDNA
{
	public class Product
	{
		Dictionary<string, object> _realCurrency;
		readonly List<object> _items = new List<object>();

		public Product SetRealCurrency(string type, int amount)
		{
			_realCurrency = new Dictionary<string, object>
			{
				{ "realCurrencyType", type },
				{ "realCurrencyAmount", amount }
			};
			return this;
		}

		public Product AddItem(string name, string type, int amount)
		{
			_items.Add(new Dictionary<string, object>
			{
				{ "item", new Dictionary<string, object>
					{
						{ "itemName", name },
						{ "itemType", type },
						{ "itemAmount", amount }
					}
				}
			});
			return this;
		}

		internal Dictionary<string, object> AsDictionary()
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			if (_realCurrency != null)
				result["realCurrency"] = _realCurrency;
			if (_items.Count > 0)
				result["items"] = new List<object>(_items);
			return result;
		}
	}
}
