/*
 * Exposes three tk2d sprite collections as public fields, for a theme's object icons and terrain
 * buttons.
 */
using UnityEngine;

public class UIThemeSpecificAssets : MonoBehaviour
{
	public	tk2dSpriteCollectionData	objectsIconsAtlas;
	public	tk2dSpriteCollectionData	additionalObjectsIconsAtlas;
	public  tk2dSpriteCollectionData	themeSpecificTerrainTypeButtons;
}
