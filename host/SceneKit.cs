// Builders of scene and prefab objects (engine assets are not written): the plainest form the
// scripts read, with the game's own classes. The host's scenes are built with them, and the tests
// build the popups and scenes a job opens beyond the host's with them.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class SceneKit
{
	/// <summary>An inactive root: its scripts wake when it is activated, after their fields are set.</summary>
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
}
