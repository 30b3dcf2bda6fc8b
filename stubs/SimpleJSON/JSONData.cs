// Stand-in for the SimpleJSON library: JSONData, a single value (string, number, bool or null).
// Numbers and bools are written unquoted, strings quoted and escaped.
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public class JSONData : JSONNode
	{
		internal enum Kind { String, Number, Bool, Null }

		private string m_Data;
		private Kind m_Kind;

		public JSONData(string aData) { Set(aData, aData == null ? Kind.Null : Kind.String); }
		public JSONData(float aData) { AsFloat = aData; }
		public JSONData(double aData) { AsDouble = aData; }
		public JSONData(int aData) { AsInt = aData; }
		public JSONData(bool aData) { AsBool = aData; }
		internal JSONData(string aData, Kind kind) { Set(aData, kind); }

		internal void Set(string text, Kind kind)
		{
			m_Kind = kind;
			m_Data = kind == Kind.Null ? "null" : text;
		}

		public override string Value
		{
			get { return m_Data; }
			set { Set(value, value == null ? Kind.Null : Kind.String); }
		}

		internal override void Write(StringBuilder sb)
		{
			if (m_Kind == Kind.String) WriteString(sb, m_Data);
			else sb.Append(m_Data);
		}
	}
}
