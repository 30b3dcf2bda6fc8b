using UnityEngine;

public static partial class Usefull
{
	/// <summary>
	/// Sprite helpers for the GUI. Sizes are in GUI units: the scene is SCENE_VIRTUAL_HEIGHT units
	/// tall (as BaseCamera counts it) and as wide as the screen's aspect makes it.
	/// </summary>
	public static class Sprite
	{
		private const float SCENE_VIRTUAL_HEIGHT = 1536.0f;

		/// <summary>
		/// The GUI camera's virtual size; before the cameras exist, the same size worked out from
		/// the screen. For example a 2048x1536 screen gives (2048, 1536).
		/// </summary>
		public static Vector2 GetSceneSize()
		{
			if (Singleton.IsValid && Singleton.CameraManager.GUICamera == null)
			{
				Singleton.CameraManager.RefreshCameraReferences();
			}
			if (Singleton.IsValid && Singleton.CameraManager.GUICamera != null)
			{
				BaseCamera guiCamera = Singleton.CameraManager.GUICamera;
				return new Vector2(guiCamera.GetVirtualWidth(), guiCamera.GetVirtualHeight());
			}
			float aspect = Screen.height > 0 ? (float)Screen.width / (float)Screen.height : 1f;
			return new Vector2(SCENE_VIRTUAL_HEIGHT * aspect, SCENE_VIRTUAL_HEIGHT);
		}

		/// <summary>
		/// Looks the name up in the collection of the object's sprite. An unknown name falls back to
		/// defaultSpriteName, and with no default the sprite stays as it was.
		/// </summary>
		public static void ChangeSprite(GameObject go, string spriteName, string defaultSpriteName = "")
		{
			if (go == null)
			{
				return;
			}
			tk2dBaseSprite sprite = go.GetComponent<tk2dBaseSprite>();
			if (sprite == null)
			{
				DebugUtils.LogWarning("ChangeSprite - game object isn't tk2dsprite ?, Object: " + go.name + " Sprite: " + spriteName);
				return;
			}
			ChangeSprite(sprite, spriteName, defaultSpriteName);
		}

		public static void ChangeSprite(tk2dBaseSprite sprite, string spriteName, string defaultSpriteName = "")
		{
			if (sprite == null || sprite.Collection == null)
			{
				return;
			}
			int iSpriteID = sprite.Collection.GetSpriteIdByName(spriteName, -1);
			if (iSpriteID == -1 && !string.IsNullOrEmpty(defaultSpriteName))
			{
				iSpriteID = sprite.Collection.GetSpriteIdByName(defaultSpriteName, -1);
			}
			if (iSpriteID == -1)
			{
				DebugUtils.LogWarning("ChangeSprite - can't find sprite: wrong sprite name ?, Object: " + sprite.name + " Sprite: " + spriteName);
				return;
			}
			sprite.spriteId = iSpriteID;
		}

		/// <summary>
		/// Puts the named sprite of the given collection on the object's sprite.
		/// </summary>
		public static void SetSprite(tk2dSpriteCollectionData collection, GameObject go, string spriteName)
		{
			tk2dBaseSprite sprite = go.GetComponent<tk2dBaseSprite>();
			int iSpriteID = collection.GetSpriteIdByName(spriteName, -1);
			if (sprite == null || iSpriteID == -1)
			{
				DebugUtils.LogWarning("SetSprite - can't set sprite " + spriteName + " on " + go.name);
				return;
			}
			sprite.SetSprite(collection, iSpriteID);
		}

		/// <summary>
		/// A sliced sprite covers the scene by its dimensions, times fScale (3 leaves a margin when
		/// the camera moves).
		/// </summary>
		public static void SetSpriteToFullscreen(tk2dSlicedSprite sprite, float fScale)
		{
			sprite.dimensions = GetSceneSize() * fScale;
		}

		/// <summary>
		/// A plain sprite is scaled so its trimmed size covers the scene times fScale: stretched on
		/// each axis, or with bKeepAspect by one factor that covers both axes (the overflow is cut
		/// off by the screen edges).
		/// </summary>
		public static void SetSpriteToFullscreen(tk2dBaseSprite sprite, float fScale, bool bKeepAspect = false)
		{
			tk2dSpriteDefinition definition = sprite.GetCurrentSpriteDef();
			ScaleSpriteToScene(sprite, definition.boundsData[1], fScale, bKeepAspect);
		}

		/// <summary>
		/// As SetSpriteToFullscreen, measured on the sprite's untrimmed size, so an image whose
		/// empty border was trimmed in the atlas still lines up with the screen edges.
		/// </summary>
		public static void SetSpriteToFullscreenWithTrimming(tk2dBaseSprite sprite, float fScale, bool bKeepAspect = false)
		{
			tk2dSpriteDefinition definition = sprite.GetCurrentSpriteDef();
			ScaleSpriteToScene(sprite, definition.untrimmedBoundsData[1], fScale, bKeepAspect);
		}

		private static void ScaleSpriteToScene(tk2dBaseSprite sprite, Vector3 v3SpriteSize, float fScale, bool bKeepAspect)
		{
			if (v3SpriteSize.x <= 0f || v3SpriteSize.y <= 0f)
			{
				return;
			}
			Vector2 sceneSize = GetSceneSize() * fScale;
			float scaleX = sceneSize.x / v3SpriteSize.x;
			float scaleY = sceneSize.y / v3SpriteSize.y;
			if (bKeepAspect)
			{
				scaleX = scaleY = Mathf.Max(scaleX, scaleY);
			}
			sprite.scale = new Vector3(scaleX, scaleY, sprite.scale.z);
		}

		/// <summary>
		/// Sets the width of the sliced sprite on the object and keeps its height.
		/// </summary>
		public static void ChangeSlicedSpriteWidth(GameObject go, float fWidth)
		{
			tk2dSlicedSprite sprite = go.GetComponent<tk2dSlicedSprite>();
			Vector2 dimensions = sprite.dimensions;
			dimensions.x = fWidth;
			sprite.dimensions = dimensions;
		}
	}
}
