// Stand-in for the Unity engine: UnityEngine.Material and Shader. Nothing is drawn; a material holds
// its shader and the property values set on it.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		Shader(string shaderName) { name = shaderName; }

		// Any shader name is known: the stand-in gives a shader holding that name.
		public static Shader Find(string name) { return new Shader(name); }
	}

	public class Material : Object
	{
		// Replaced, never changed in place, so a shallow copy of the material keeps its own values.
		Dictionary<string, object> _props = new Dictionary<string, object>();

		public Shader shader;

		public Material(Shader shader) { this.shader = shader; name = string.Empty; }

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			_props = new Dictionary<string, object>(source._props);
		}

		void Set(string propertyName, object value)
		{
			Dictionary<string, object> props = new Dictionary<string, object>(_props);
			props[propertyName] = value;
			_props = props;
		}

		T Get<T>(string propertyName, T fallback)
		{
			object value;
			return _props.TryGetValue(propertyName, out value) && value is T ? (T)value : fallback;
		}

		public void SetFloat(string propertyName, float value) { Set(propertyName, value); }
		// A colour never set reads as white, the usual default of a shader's colour property.
		public void SetColor(string propertyName, Color value) { Set(propertyName, value); }
		public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
		public void SetVector(string propertyName, Vector4 value) { Set(propertyName, value); }
		public void SetTexture(string propertyName, Texture value) { Set(propertyName, value); }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
		public void SetMatrix(string propertyName, Matrix4x4 value) { Set(propertyName, value); }

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
	}
}
