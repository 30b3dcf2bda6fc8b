using System;
using System.Linq;
using UnityEngine;
using static SceneKit;

/// <summary>
/// Builds the parts of the popups and scenes the jobs open beyond the host's (engine assets are not
/// written), in the plainest form the scripts read, with the game's own classes.
/// </summary>
static class UiKit
{
	/// <summary>A tk2d sprite whose collection holds the given sprite names.</summary>
	public static tk2dSprite Sprite(GameObject parent, string name, params string[] spriteNames)
	{
		tk2dSpriteCollectionData collection = Go(parent, name + "Atlas", typeof(tk2dSpriteCollectionData)).GetComponent<tk2dSpriteCollectionData>();
		collection.spriteDefinitions = spriteNames.Select(s => new tk2dSpriteDefinition { name = s }).ToArray();
		tk2dSprite sprite = Go(parent, name, typeof(BaseControl), typeof(tk2dSprite)).GetComponent<tk2dSprite>();
		sprite.Collection = collection;
		return sprite;
	}

	public static string SpriteName(GameObject go)
	{
		return go.GetComponent<tk2dBaseSprite>().CurrentSprite.name;
	}

	/// <summary>A rank insignia: a background sprite and three icons, with the slots they go to.</summary>
	public static GameObject Pagon(GameObject parent)
	{
		string[] sprites = { "pagonBackground01", "pagonBackground02", "pagonIco01", "pagonIco02", "pagonIco03" };
		PagonControl pagon = Go(parent, "pagon", typeof(PagonControl)).GetComponent<PagonControl>();
		pagon.pagonBackground = Sprite(pagon.gameObject, "background", sprites).gameObject;
		pagon.ico1 = Sprite(pagon.gameObject, "ico1", sprites).gameObject;
		pagon.ico2 = Sprite(pagon.gameObject, "ico2", sprites).gameObject;
		pagon.ico3 = Sprite(pagon.gameObject, "ico3", sprites).gameObject;
		pagon.icoSlot1 = pagon.icoSlot2a = pagon.icoSlot2b = pagon.icoSlot3a = pagon.icoSlot3b = pagon.icoSlot3c = Go(pagon.gameObject, "slot");
		return pagon.gameObject;
	}

	public static ResourceControl Resource(GameObject parent, string name)
	{
		ResourceControl control = Go(parent, name, typeof(BaseControlContainer), typeof(ResourceControl)).GetComponent<ResourceControl>();
		control.CurrentAmountLabel = Label(control.gameObject, "amount");
		control.ResourceIconSprite = Go(control.gameObject, "resourceIco", typeof(MeshRenderer), typeof(BaseGraphicControl), typeof(ShakeBehaviour), typeof(PulseBehaviour));
		return control;
	}

	/// <summary>
	/// The prefab the popup manager loads for a popup type; build adds its parts and sets its
	/// fields before it is registered.
	/// </summary>
	public static void PopupPrefab<T>(PopupManager.EPopupType type, Action<GameObject, T> build) where T : BasePopup
	{
		string windowName = PopupManager.GetPopupDescriptor(type).windowName;
		T popup = Prefab(windowName, typeof(T)).GetComponent<T>();
		popup.popupType = type;
		Frame(popup);
		build(popup.gameObject, popup);
		EngineLoop.RegisterResource("Prefabs/GUI/Popups/" + windowName, popup.gameObject);
	}

	/// <summary>Hides the popups a test left up in the host's popup manager, as a scene change does.</summary>
	public static void HidePopups()
	{
		Singleton.GuiManager.Popups.HideAllPopupsExceptBars(0f);
		GameRun.Frames(1);
	}

	/// <summary>The popup of the type loaded from its prefab, as the popup manager preloads it.</summary>
	public static BasePopup Preload(PopupManager.EPopupType type)
	{
		PopupManager.PreloadWindow(type);
		GameRun.RunUntil(() => Singleton.GuiManager.Popups.GetPopup(type) != null, 30);
		return Singleton.GuiManager.Popups.GetPopup(type);
	}

	/// <summary>Whether the popup is up; popups that came up before it (a message, a story hint) are closed, as the player would.</summary>
	public static bool ShownAfterOthers(BasePopup popup)
	{
		foreach (BasePopup other in UnityEngine.Object.FindObjectsOfType<BasePopup>())
			if (other != popup && other.popupType != PopupManager.EPopupType.BLOCK_CURTAIN && other.IsShow())
				other.Hide(0f);
		return popup.IsShow();
	}
}
