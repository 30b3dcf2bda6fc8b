// Stand-in for the 2D Toolkit (tk2d) library: tk2dSprite, a sprite of one collection definition.
using UnityEngine;

public class tk2dSprite : tk2dBaseSprite
{
	/// A new GameObject with a tk2dSprite showing the region of the texture, in a new collection
	/// of one definition named "unnamed".
	public static GameObject CreateFromTexture(Texture texture, tk2dSpriteCollectionSize size, Rect region, Vector2 anchor)
	{
		tk2dSpriteCollectionData data = tk2dSpriteCollectionData.CreateFromTexture(texture, size, new string[] { "unnamed" }, new Rect[] { region }, new Vector2[] { anchor });
		GameObject go = new GameObject();
		tk2dSprite sprite = go.AddComponent<tk2dSprite>();
		sprite.SetSprite(data, 0);
		return go;
	}
}
