// Stand-in for the Unity engine: UnityEngine.Color32, an RGBA colour of bytes.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "RGBA({0}, {1}, {2}, {3})", r, g, b, a);
		}
	}
}
