using System.IO;
using UnityEngine;

/// <summary>
/// Builds tk2d sprites at run time from an image: a texture, a stream or a file holding a PNG or
/// JPEG. The sprite shows the width by height region from the texture's corner at the 1:1 size used
/// for the GUI; bCenterAnchor puts the sprite's origin in its middle, else at its top-left corner.
/// </summary>
public static class tk2dHelper
{
	public static GameObject CreateGameObjectWithTexturedSpriteFromTexture2D(Texture2D texture, int width, int height, bool bCenterAnchor)
	{
		Vector2 anchor = bCenterAnchor ? new Vector2(width / 2, height / 2) : Vector2.zero;
		return tk2dSprite.CreateFromTexture(texture, tk2dSpriteCollectionSize.Explicit(1.0f, 1.0f), new Rect(0, 0, width, height), anchor);
	}

	public static tk2dSprite CreateTexturedSprite(Texture2D texture, int width, int height, bool bCenterAnchor)
	{
		return CreateGameObjectWithTexturedSpriteFromTexture2D(texture, width, height, bCenterAnchor).GetComponent<tk2dSprite>();
	}

	public static tk2dSprite CreateTexturedSprite(Stream stream, int width, int height, bool bCenterAnchor)
	{
		MemoryStream imageStream = new MemoryStream();
		stream.CopyTo(imageStream);
		return CreateTexturedSprite(LoadTexture(imageStream.ToArray()), width, height, bCenterAnchor);
	}

	/// <summary>
	/// Only the collection is kept: the sprite object built on the way is destroyed.
	/// </summary>
	public static tk2dSpriteCollectionData CreateTexturedSpriteCollectionData(Texture2D texture, int width, int height, bool bCenterAnchor)
	{
		tk2dSprite sprite = CreateTexturedSprite(texture, width, height, bCenterAnchor);
		tk2dSpriteCollectionData collection = sprite.Collection;
		Object.Destroy(sprite.gameObject);
		return collection;
	}

	public static tk2dSpriteCollectionData CreateTexturedSpriteCollectionData(string fullPath, int width, int height, bool bCenterAnchor)
	{
		return CreateTexturedSpriteCollectionData(LoadTexture(File.ReadAllBytes(fullPath)), width, height, bCenterAnchor);
	}

	private static Texture2D LoadTexture(byte[] imageBytes)
	{
		// The size given here is replaced by the image's own when it is decoded.
		Texture2D texture = new Texture2D(2, 2);
		texture.LoadImage(imageBytes);
		return texture;
	}
}
