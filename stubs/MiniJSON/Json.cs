// Stand-in for the MiniJSON library (MiniJSON.Json): Serialize writes IDictionary, IList, strings,
// numbers, bools and null as JSON text, and any other value as its ToString() in quotes.
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace MiniJSON
{
	/// <summary>
	/// Only Serialize is provided here, whereas MiniJSON's Json class also offers Deserialize for
	/// parsing JSON text back into dictionaries and lists.
	/// </summary>
	public static class Json
	{
		public static string Serialize(object obj)
		{
			StringBuilder sb = new StringBuilder();
			SerializeValue(obj, sb);
			return sb.ToString();
		}

		private static void SerializeValue(object value, StringBuilder sb)
		{
			if (value == null) sb.Append("null");
			else if (value is string) SerializeString((string)value, sb);
			else if (value is bool) sb.Append((bool)value ? "true" : "false");
			else if (value is IDictionary) SerializeObject((IDictionary)value, sb);
			else if (value is IList) SerializeArray((IList)value, sb);
			else if (value is char) SerializeString(new string((char)value, 1), sb);
			else SerializeOther(value, sb);
		}

		private static void SerializeObject(IDictionary obj, StringBuilder sb)
		{
			bool first = true;
			sb.Append('{');
			foreach (object key in obj.Keys)
			{
				if (!first) sb.Append(',');
				SerializeString(key.ToString(), sb);
				sb.Append(':');
				SerializeValue(obj[key], sb);
				first = false;
			}
			sb.Append('}');
		}

		private static void SerializeArray(IList array, StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < array.Count; i++)
			{
				if (i > 0) sb.Append(',');
				SerializeValue(array[i], sb);
			}
			sb.Append(']');
		}

		private static void SerializeString(string str, StringBuilder sb)
		{
			sb.Append('"');
			foreach (char c in str)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c < ' ' || c > '~') sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}

		private static void SerializeOther(object value, StringBuilder sb)
		{
			if (value is float)
				sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
			else if (value is int || value is uint || value is long || value is sbyte || value is byte || value is short || value is ushort || value is ulong)
				sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			else if (value is double || value is decimal)
				sb.Append(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture));
			else
				SerializeString(value.ToString(), sb);
		}
	}
}
