// Stand-in for the 2D Toolkit (tk2d) library: tk2dSpriteCollectionData, a sprite atlas: its sprite
// definitions, looked up by id (index) or by name. CreateFromTexture builds a collection from
// regions of a texture on a new GameObject, computing each definition's bounds and uvs.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	public int Count { get { return spriteDefinitions == null ? 0 : spriteDefinitions.Length; } }

	public int GetSpriteIdByName(string name)
	{
		return GetSpriteIdByName(name, 0);
	}

	public int GetSpriteIdByName(string name, int defaultValue)
	{
		for (int i = 0; i < Count; i++)
		{
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name)
				return i;
		}
		return defaultValue;
	}

	/// Regions are in pixels from the texture's top left; each anchor is in pixels from its
	/// region's top left and becomes the sprite's local origin.
	public static tk2dSpriteCollectionData CreateFromTexture(Texture texture, tk2dSpriteCollectionSize size, string[] names, Rect[] regions, Vector2[] anchors)
	{
		GameObject go = new GameObject("SpriteCollection");
		tk2dSpriteCollectionData data = go.AddComponent<tk2dSpriteCollectionData>();
		data.spriteDefinitions = new tk2dSpriteDefinition[names.Length];

		float unit = size.UnitsPerPixel;
		float texWidth = texture != null && texture.width > 0 ? texture.width : 1f;
		float texHeight = texture != null && texture.height > 0 ? texture.height : 1f;
		for (int i = 0; i < names.Length; i++)
		{
			Rect r = regions[i];
			float left = -anchors[i].x * unit;
			float top = anchors[i].y * unit;
			Vector3 center = new Vector3(left + r.width * unit * 0.5f, top - r.height * unit * 0.5f, 0f);
			Vector3 extent = new Vector3(r.width * unit, r.height * unit, 0f);

			tk2dSpriteDefinition def = new tk2dSpriteDefinition();
			def.name = names[i];
			def.boundsData = new Vector3[] { center, extent };
			def.untrimmedBoundsData = new Vector3[] { center, extent };
			def.texelSize = new Vector2(unit, unit);
			float u0 = r.x / texWidth, u1 = (r.x + r.width) / texWidth;
			float v0 = 1f - (r.y + r.height) / texHeight, v1 = 1f - r.y / texHeight;
			def.uvs = new Vector2[] { new Vector2(u0, v0), new Vector2(u1, v0), new Vector2(u0, v1), new Vector2(u1, v1) };
			data.spriteDefinitions[i] = def;
		}
		return data;
	}
}
