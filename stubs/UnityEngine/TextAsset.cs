// Stand-in for the Unity engine: UnityEngine.TextAsset, a text or binary file under Resources.
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_Bytes;
		string m_Text;

		public TextAsset() : this(string.Empty) { }

		public TextAsset(string text)
		{
			m_Text = text ?? string.Empty;
			m_Bytes = Encoding.UTF8.GetBytes(m_Text);
		}

		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

		// Decoded as UTF-8 (or by its byte order mark), without the mark.
		public string text
		{
			get
			{
				if (m_Text == null)
					using (StreamReader r = new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true))
						m_Text = r.ReadToEnd();
				return m_Text;
			}
		}

		public byte[] bytes { get { return m_Bytes; } }

		public override string ToString() { return text; }
	}
}
