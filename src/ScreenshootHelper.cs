/*
 * Renders the main camera's view into a 256×256 JPEG and builds tk2d sprites and sprite
 * collections at that same resolution. It also offers checks for the JPEG start and end markers.
 * SaveScreenshot(Stream) does the capture, while the file-path and byte-array overloads wrap it
 * with a FileStream or a MemoryStream.
 */
using System;
using System.IO;
using UnityEngine;

public class ScreenshootHelper
{
	private const int _TextureResolution = 256;
	private const int _JpegQuality = 80;

	public static void SaveScreenshot(Stream stream)
	{
		Texture2D imageTexture = new Texture2D(_TextureResolution, _TextureResolution);

		GameObject cameraGO = new GameObject("screenshootCamera");
		Camera camera = cameraGO.AddComponent<Camera>();
		// Disabled so this copy draws only on the explicit Render call below and not every frame.
		camera.enabled = false;
		camera.CopyFrom(Camera.main);
		// Depth buffer of 24 bits so the copied camera's scene sorts correctly.
		RenderTexture renderTexture = new RenderTexture(_TextureResolution, _TextureResolution, 24);
		camera.targetTexture = renderTexture;
		// Overrides the culling mask copied from the main camera, so only the layers in this mask
		// appear in the capture.
		camera.cullingMask = Singleton.DataViewer.LayerData.ScreenShootCullingMask;
		camera.Render();
		// ReadPixels reads from the active RenderTexture, so it is set just before the read and
		// cleared right after.
		RenderTexture.active = camera.targetTexture;
		
		imageTexture.ReadPixels(new Rect(0, 0, _TextureResolution, _TextureResolution), 0, 0);
		RenderTexture.active = null;

		// JPEG quality on the 0–100 scale.
		byte[] bytes = imageTexture.EncodeToJPG(_JpegQuality);
		stream.Write(bytes, 0, bytes.Length);

		// The target is detached before release, and all three temporary objects are destroyed, so
		// each capture creates and removes its own camera and textures.
		camera.targetTexture = null;
		renderTexture.Release();
		UnityEngine.Object.Destroy(renderTexture);
		UnityEngine.Object.Destroy(cameraGO);
		UnityEngine.Object.Destroy(imageTexture);
	}

    public static void SaveScreenshot (string fullPath, int aa)
	{
		using (FileStream fileStream = new FileStream(fullPath,FileMode.Create))
		{
			SaveScreenshot(fileStream);
			fileStream.Close();
		}
	}

	/// <summary>
	/// Returns the JPEG bytes in memory instead of writing them to a file.
	/// </summary>
	public static byte[] SaveScreenshot ()
	{
		byte[] bytesRet = null;

		using (MemoryStream memoryStream = new MemoryStream())
		{
			SaveScreenshot(memoryStream);
			bytesRet = memoryStream.ToArray();
			memoryStream.Close();
		}

		return bytesRet;
	}

	public static GameObject CreateGameObjectWithTexturedSpriteFromTexture2D(Texture2D texture)
	{
		// Both dimensions are _TextureResolution, so sprites match the captured image size.
		return tk2dHelper.CreateGameObjectWithTexturedSpriteFromTexture2D(texture, _TextureResolution, _TextureResolution, false);
	}

	public static tk2dSpriteCollectionData CreateTexturedSpriteCollectionData(string fullPath)
	{
		return tk2dHelper.CreateTexturedSpriteCollectionData(fullPath, _TextureResolution, _TextureResolution, false);
	}

	public static tk2dSpriteCollectionData CreateMissingTexturedSpriteCollectionData()
	{
		Texture2D tex = (Texture2D)Resources.Load(DataManager.PathData.MissingThumbnailPathName);
		tk2dSpriteCollectionSize spriteCollectionSize = tk2dSpriteCollectionSize.Explicit(1.0f, 1.0f);
		// The anchor is half of _TextureResolution on each axis, 128,128, whatever size the loaded
		// texture has.
		var sprite = tk2dSprite.CreateFromTexture(tex, spriteCollectionSize, new Rect(0, 0, tex.width, tex.height), new Vector2(_TextureResolution / 2, _TextureResolution / 2));
		sprite.name = "_ScreenshootHelper_RuntimeSprite";

		tk2dSprite tk2DSprite = sprite.GetComponent<tk2dSprite>();
		// Only the collection is kept: the sprite component is read first, then its GameObject is
		// destroyed.
		UnityEngine.Object.DestroyObject(sprite);

		return tk2DSprite.Collection;
	}

	public static tk2dSpriteCollectionData CreateTexturedSpriteCollectionData(Stream stream)
	{
		return CreateTexturedSprite(stream).Collection;
	}

	public static tk2dSpriteCollectionData CreateTexturedSpriteCollectionData(Texture2D texture)
	{
		return CreateTexturedSprite(texture).Collection;
	}

	public static tk2dSprite CreateTexturedSprite(Stream stream)
	{
		return tk2dHelper.CreateTexturedSprite(stream, _TextureResolution, _TextureResolution, false);
	}

	public static tk2dSprite CreateTexturedSprite(Texture2D texture)
	{
		return tk2dHelper.CreateTexturedSprite(texture, _TextureResolution, _TextureResolution, false);
	}
    /// <summary>
    /// True only when the first two bytes are the JPEG start-of-image marker 0xFF 0xD8; a null
    /// array or one shorter than two bytes gives false.
    /// </summary>
    public static bool HasJPEGStartOfImage(byte[] imageBytes)
    {
        if (imageBytes == null)
        {
            return false;
        }

        if (imageBytes.Length < 2)
        {
            return false;
        }

        if (imageBytes[0] == 0xFF && imageBytes[1] == 0xD8)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Checks the last two bytes for the end-of-image marker 0xFF 0xD9; the bytes between the two
    /// markers are never examined.
    /// </summary>
    public static bool HasJPEGEndOfImage (byte[] imageBytes)
    {
        if (imageBytes == null)
        {
            return false;
        }

        if (imageBytes.Length < 2)
        {
            return false;
        }

        if (imageBytes[imageBytes.Length - 2] == 0xFF && imageBytes[imageBytes.Length - 1] == 0xD9)
        {
            return true;
        }
        return false;
    }
}
