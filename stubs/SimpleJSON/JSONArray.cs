// Stand-in for the SimpleJSON library: JSONArray, an ordered list of nodes.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	public class JSONArray : JSONNode, IEnumerable
	{
		private readonly List<JSONNode> m_List = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get { return aIndex < 0 || aIndex >= m_List.Count ? null : m_List[aIndex]; }
			set
			{
				if (aIndex < 0 || aIndex >= m_List.Count) m_List.Add(value);
				else m_List[aIndex] = value;
			}
		}

		public override JSONNode this[string aKey] { get { return null; } set { m_List.Add(value); } }
		public override int Count { get { return m_List.Count; } }
		public override IEnumerable<JSONNode> Children { get { return m_List; } }

		public override void Add(string aKey, JSONNode aItem) { m_List.Add(aItem); }

		public override JSONNode Remove(int aIndex)
		{
			if (aIndex < 0 || aIndex >= m_List.Count) return null;
			JSONNode node = m_List[aIndex];
			m_List.RemoveAt(aIndex);
			return node;
		}

		public IEnumerator GetEnumerator() { return m_List.GetEnumerator(); }

		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < m_List.Count; i++)
			{
				if (i > 0) sb.Append(',');
				if (m_List[i] == null) sb.Append("null"); else m_List[i].Write(sb);
			}
			sb.Append(']');
		}
	}
}
