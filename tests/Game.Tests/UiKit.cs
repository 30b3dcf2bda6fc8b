using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the scene and prefab objects the code reads (engine assets are not written), in the
/// plainest form the scripts read, with the game's own classes.
/// </summary>
static class UiKit
{
	/// <summary>An inactive root: its scripts wake when it is activated, after the test set their fields.</summary>
	public static GameObject Asleep(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return Add(go, components);
	}

	public static GameObject Go(GameObject parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent.transform, false);
		return Add(go, components);
	}

	public static GameObject Prefab(string name, params Type[] components)
	{
		return Add(EngineLoop.CreatePrefab(name), components);
	}

	public static void RegisterPrefab(string path, params Type[] components)
	{
		EngineLoop.RegisterResource(path, Prefab(path.Substring(path.LastIndexOf('/') + 1), components));
	}

	/// <summary>The components, their arrays and curves empty as the engine's serialization gives them.</summary>
	static GameObject Add(GameObject go, Type[] components)
	{
		foreach (Type type in components)
		{
			Component component = go.AddComponent(type);
			foreach (FieldInfo field in type.GetFields().Where(f => f.GetValue(component) == null))
			{
				if (field.FieldType.IsArray)
					field.SetValue(component, Array.CreateInstance(field.FieldType.GetElementType(), 0));
				else if (field.FieldType == typeof(AnimationCurve))
					field.SetValue(component, new AnimationCurve());
			}
		}
		return go;
	}

	public static GameObject Button(GameObject parent, string name)
	{
		return Go(parent, name, typeof(GUIWidgetInput), typeof(BaseButton));
	}

	public static TextFieldExtension Label(GameObject parent, string name, int maxChars = 9999)
	{
		GameObject go = Go(parent, name, typeof(MeshRenderer), typeof(TextMesh), typeof(BaseGraphicControl));
		go.GetComponent<TextMesh>().font = new Font();
		TextFieldExtension label = go.AddComponent<TextFieldExtension>();
		label.maxChars = maxChars;
		return label;
	}

	/// <summary>A label for each of the named fields of the component.</summary>
	public static void Labels(Component component, params string[] fields)
	{
		foreach (string name in fields)
		{
			FieldInfo field = component.GetType().GetField(name);
			TextFieldExtension label = Label(component.gameObject, name);
			field.SetValue(component, field.FieldType == typeof(GameObject) ? (object)label.gameObject : label);
		}
	}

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

	/// <summary>A popup of the type under the parent, with the base controls every shown popup reads.</summary>
	public static T Popup<T>(GameObject parent, PopupManager.EPopupType type) where T : BasePopup
	{
		T popup = Go(parent, type.ToString(), typeof(T)).GetComponent<T>();
		popup.popupType = type;
		Frame(popup);
		return popup;
	}

	public static void Frame(BasePopup popup)
	{
		popup.popupBaseControls = Go(popup.gameObject, "base", typeof(PopupBaseControl));
		PopupBaseControl controls = popup.popupBaseControls.GetComponent<PopupBaseControl>();
		controls.popupLabel = Label(popup.popupBaseControls, "label").gameObject;
		controls.popupBackground = Go(popup.popupBaseControls, "background", typeof(tk2dSlicedSprite));
		controls.topWindowBackground = Go(popup.popupBaseControls, "top", typeof(MeshRenderer), typeof(tk2dSlicedSprite), typeof(BaseGraphicControl));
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

	/// <summary>
	/// The GUI's popup manager with its background mask, block curtain and message popup, and the
	/// popups add puts under it before it wakes; it starts on the next frame.
	/// </summary>
	public static PopupManager Popups(Action<GameObject> add = null)
	{
		RegisterPrefab("Prefabs/GUI/Controls/ReferLabel", typeof(TextMesh), typeof(BaseGraphicControl), typeof(TextFieldExtension));
		GameObject root = Asleep("PopupManager", typeof(PopupManager));
		PopupManager manager = root.GetComponent<PopupManager>();
		manager.backgroundMask = Go(root, "mask", typeof(MeshRenderer), typeof(tk2dSlicedSprite), typeof(BaseGraphicControl));
		BlockCurtain curtain = Popup<BlockCurtain>(root, PopupManager.EPopupType.BLOCK_CURTAIN);
		curtain.RotateCircle = Go(curtain.gameObject, "circle", typeof(RotateBehaviour));
		curtain.infoLabel = Label(curtain.gameObject, "info").gameObject;
		MessagePopup message = Popup<MessagePopup>(root, PopupManager.EPopupType.MESSAGE_POPUP);
		Labels(message, "titleLabel", "messageLabel");
		message.questionButtons = Go(message.gameObject, "questionButtons", typeof(BaseControlContainer));
		message.infoButtons = Go(message.gameObject, "infoButtons", typeof(BaseControlContainer));
		message.myButtons = new[] { Button(message.questionButtons, "buttonYes"), Button(message.questionButtons, "buttonNo"), Button(message.infoButtons, "buttonOK") };
		if (add != null)
			add(root);
		root.SetActive(true);
		return manager;
	}

	/// <summary>The popup manager kept across scene loads as the game keeps it, started; RemovePopups ends it.</summary>
	public static PopupManager KeptPopups()
	{
		PopupManager manager = Popups();
		Object.DontDestroyOnLoad(manager.gameObject);
		GameRun.Frames(1);
		return manager;
	}

	public static void RemovePopups(PopupManager popups)
	{
		Singleton.GuiManager.Popups = null;
		Object.Destroy(popups.gameObject);
		GameRun.Frames(1);
	}
}
