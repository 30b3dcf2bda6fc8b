// Stand-in for the SimpleJSON library: JSONNode, the base of every node (object, array, value).
// Indexers, Value, the As* conversions and ToString (compact JSON text) work for real.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public class JSONNode
	{
		public virtual JSONNode this[int aIndex] { get { return null; } set { } }
		public virtual JSONNode this[string aKey] { get { return null; } set { } }
		public virtual string Value { get { return string.Empty; } set { } }
		public virtual int Count { get { return 0; } }
		public virtual IEnumerable<JSONNode> Children { get { yield break; } }

		public virtual void Add(string aKey, JSONNode aItem) { }
		public void Add(JSONNode aItem) { Add(null, aItem); }
		public virtual JSONNode Remove(string aKey) { return null; }
		public virtual JSONNode Remove(int aIndex) { return null; }

		public virtual int AsInt
		{
			get { double v; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? (int)v : 0; }
			set { SetNumber(value.ToString(CultureInfo.InvariantCulture)); }
		}

		public virtual float AsFloat
		{
			get { float v; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f; }
			set { SetNumber(value.ToString("R", CultureInfo.InvariantCulture)); }
		}

		public virtual double AsDouble
		{
			get { double v; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0; }
			set { SetNumber(value.ToString("R", CultureInfo.InvariantCulture)); }
		}

		public virtual bool AsBool
		{
			get { bool v; return bool.TryParse(Value, out v) ? v : !string.IsNullOrEmpty(Value) && Value != "0"; }
			set { JSONData d = this as JSONData; if (d != null) d.Set(value ? "true" : "false", JSONData.Kind.Bool); }
		}

		public JSONArray AsArray { get { return this as JSONArray; } }
		public JSONClass AsObject { get { return this as JSONClass; } }

		private void SetNumber(string text)
		{
			JSONData d = this as JSONData;
			if (d != null) d.Set(text, JSONData.Kind.Number);
		}

		public static implicit operator JSONNode(string s) { return new JSONData(s); }
		public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }

		public static JSONNode Parse(string aJSON) { return JSON.Parse(aJSON); }

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		internal virtual void Write(StringBuilder sb) { sb.Append("null"); }

		internal static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}
	}
}
