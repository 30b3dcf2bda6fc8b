// Stand-in for the Unity engine: UnityEngine.TextMesh, Font and the text enums. Nothing is drawn;
// a text mesh holds its text and settings.
namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }
	public enum FontStyle { Bold = 1 }

	public sealed class Font : Object
	{
		Material _material;

		// Every font has a material; one is made on first use when none was set.
		public Material material
		{
			get
			{
				if (_material == null) _material = new Material(Shader.Find("GUI/Text Shader")) { name = "Font Material" };
				return _material;
			}
			set { _material = value; }
		}
	}

	[RequireComponent(typeof(MeshRenderer))]
	public sealed class TextMesh : Component
	{
		public string text = string.Empty;
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public float offsetZ;
		public TextAlignment alignment = TextAlignment.Left;
		public TextAnchor anchor = TextAnchor.UpperLeft;
		public float characterSize = 1f;
		public float lineSpacing = 1f;
		public float tabSize = 4f;
		public bool richText = true;
		public Color color = Color.white;
	}
}
