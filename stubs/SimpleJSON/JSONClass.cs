// Stand-in for the SimpleJSON library: JSONClass, a JSON object (keys kept in insertion order).
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	public class JSONClass : JSONNode, IEnumerable
	{
		private readonly List<KeyValuePair<string, JSONNode>> m_Items = new List<KeyValuePair<string, JSONNode>>();

		private int IndexOf(string aKey)
		{
			for (int i = 0; i < m_Items.Count; i++)
				if (m_Items[i].Key == aKey) return i;
			return -1;
		}

		public override JSONNode this[string aKey]
		{
			get { int i = IndexOf(aKey); return i < 0 ? null : m_Items[i].Value; }
			set
			{
				int i = IndexOf(aKey);
				if (i < 0) m_Items.Add(new KeyValuePair<string, JSONNode>(aKey, value));
				else m_Items[i] = new KeyValuePair<string, JSONNode>(aKey, value);
			}
		}

		public override JSONNode this[int aIndex]
		{
			get { return aIndex < 0 || aIndex >= m_Items.Count ? null : m_Items[aIndex].Value; }
			set
			{
				if (aIndex < 0 || aIndex >= m_Items.Count) Add(null, value);
				else m_Items[aIndex] = new KeyValuePair<string, JSONNode>(m_Items[aIndex].Key, value);
			}
		}

		public override int Count { get { return m_Items.Count; } }

		public override IEnumerable<JSONNode> Children
		{
			get { foreach (KeyValuePair<string, JSONNode> item in m_Items) yield return item.Value; }
		}

		public IEnumerable<string> Keys
		{
			get { foreach (KeyValuePair<string, JSONNode> item in m_Items) yield return item.Key; }
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			if (aKey == null) m_Items.Add(new KeyValuePair<string, JSONNode>(System.Guid.NewGuid().ToString(), aItem));
			else this[aKey] = aItem;
		}

		public override JSONNode Remove(string aKey)
		{
			int i = IndexOf(aKey);
			return i < 0 ? null : Remove(i);
		}

		public override JSONNode Remove(int aIndex)
		{
			if (aIndex < 0 || aIndex >= m_Items.Count) return null;
			JSONNode node = m_Items[aIndex].Value;
			m_Items.RemoveAt(aIndex);
			return node;
		}

		public IEnumerator GetEnumerator() { return m_Items.GetEnumerator(); }

		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < m_Items.Count; i++)
			{
				if (i > 0) sb.Append(',');
				WriteString(sb, m_Items[i].Key);
				sb.Append(':');
				if (m_Items[i].Value == null) sb.Append("null"); else m_Items[i].Value.Write(sb);
			}
			sb.Append('}');
		}
	}
}
