// Stand-in for the MiniJSON library (MiniJSON.Json). Deserialize parses JSON text into
// Dictionary<string, object>, List<object>, long, double, string, bool or null (null on invalid
// input, as the library does); Serialize writes IDictionary, IList, strings, numbers, bools and
// null as JSON text, and any other value as its ToString() in quotes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null)
				return null;
			Parser parser = new Parser(json);
			try
			{
				object value = parser.ParseValue();
				parser.SkipWhite();
				return parser.AtEnd ? value : null;
			}
			catch (FormatException)
			{
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			StringBuilder sb = new StringBuilder();
			SerializeValue(obj, sb);
			return sb.ToString();
		}

		private sealed class Parser
		{
			private readonly string _s;
			private int _i;

			public Parser(string s) { _s = s; }

			public bool AtEnd { get { return _i >= _s.Length; } }

			public void SkipWhite()
			{
				while (_i < _s.Length && char.IsWhiteSpace(_s[_i])) _i++;
			}

			private char Next()
			{
				if (_i >= _s.Length) throw new FormatException("unexpected end");
				return _s[_i++];
			}

			private void Expect(string word)
			{
				if (string.CompareOrdinal(_s, _i, word, 0, word.Length) != 0) throw new FormatException("expected " + word);
				_i += word.Length;
			}

			public object ParseValue()
			{
				SkipWhite();
				if (AtEnd) throw new FormatException("unexpected end");
				char c = _s[_i];
				switch (c)
				{
					case '{': return ParseObject();
					case '[': return ParseArray();
					case '"': return ParseString();
					case 't': Expect("true"); return true;
					case 'f': Expect("false"); return false;
					case 'n': Expect("null"); return null;
					default:
						if (c == '-' || char.IsDigit(c)) return ParseNumber();
						throw new FormatException("unexpected character " + c);
				}
			}

			private Dictionary<string, object> ParseObject()
			{
				Dictionary<string, object> table = new Dictionary<string, object>();
				_i++;
				SkipWhite();
				if (!AtEnd && _s[_i] == '}') { _i++; return table; }
				while (true)
				{
					SkipWhite();
					if (AtEnd || _s[_i] != '"') throw new FormatException("expected key");
					string key = ParseString();
					SkipWhite();
					if (Next() != ':') throw new FormatException("expected :");
					table[key] = ParseValue();
					SkipWhite();
					char c = Next();
					if (c == '}') return table;
					if (c != ',') throw new FormatException("expected , or }");
				}
			}

			private List<object> ParseArray()
			{
				List<object> array = new List<object>();
				_i++;
				SkipWhite();
				if (!AtEnd && _s[_i] == ']') { _i++; return array; }
				while (true)
				{
					array.Add(ParseValue());
					SkipWhite();
					char c = Next();
					if (c == ']') return array;
					if (c != ',') throw new FormatException("expected , or ]");
				}
			}

			private string ParseString()
			{
				StringBuilder sb = new StringBuilder();
				_i++;
				while (true)
				{
					char c = Next();
					if (c == '"') return sb.ToString();
					if (c != '\\') { sb.Append(c); continue; }
					c = Next();
					switch (c)
					{
						case '"': case '\\': case '/': sb.Append(c); break;
						case 'b': sb.Append('\b'); break;
						case 'f': sb.Append('\f'); break;
						case 'n': sb.Append('\n'); break;
						case 'r': sb.Append('\r'); break;
						case 't': sb.Append('\t'); break;
						case 'u':
							if (_i + 4 > _s.Length) throw new FormatException("bad escape");
							sb.Append((char)int.Parse(_s.Substring(_i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
							_i += 4;
							break;
						default: throw new FormatException("bad escape");
					}
				}
			}

			private object ParseNumber()
			{
				int start = _i;
				while (_i < _s.Length && "+-0123456789.eE".IndexOf(_s[_i]) >= 0) _i++;
				string text = _s.Substring(start, _i - start);
				if (text.IndexOfAny(new[] { '.', 'e', 'E' }) < 0)
				{
					long l;
					if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l;
				}
				double d;
				if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
				throw new FormatException("bad number " + text);
			}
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
