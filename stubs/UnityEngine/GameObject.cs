// Stand-in for the Unity engine: UnityEngine.GameObject, a named, tagged, layered holder of
// components in a scene (or in a prefab, outside any scene), with activation and messages.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_IsPrefab;
		internal SceneData m_Scene; // set on roots only; null for prefabs and objects being built
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }

		public GameObject(string name, params Type[] components)
		{
			Init(name);
			SceneManager.AddRoot(this, SceneManager.CreationScene);
			if (components != null) foreach (Type t in components) AddComponent(t);
		}

		GameObject(bool detached) { }

		void Init(string name)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
		}

		internal static GameObject CreateDetached(string name, bool prefab)
		{
			GameObject go = new GameObject(true);
			go.Init(name);
			go.m_IsPrefab = prefab;
			return go;
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is stored here, unlike Unity, which rejects a layer outside 0 to 31 and logs an
		/// error.
		/// </summary>
		public int layer { get; set; }

		public string tag
		{
			get { return m_Tag; }
			// Any string is taken as a tag here, and null or empty becomes "Untagged", unlike
			// Unity, which throws for a tag that is not defined in the project's tag list.
			set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public bool CompareTag(string tag) { return m_Tag == tag; }

		internal GameObject RootObject
		{
			get
			{
				Transform t = m_Transform;
				while ((object)t.m_Parent != null) t = t.m_Parent;
				return t.m_GameObject;
			}
		}

		// Live: in a loaded scene, so it gets messages (not a prefab, not being built, not destroyed).
		internal bool IsLive { get { return !m_Destroyed && RootObject.m_Scene != null; } }
		internal bool IsInPrefab { get { return RootObject.m_IsPrefab; } }

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed) return false;
				for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_Destroyed || m_ActiveSelf == value) return;
			m_ActiveSelf = value;
			EngineLoop.Refresh(this);
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + (componentType == null ? "null" : componentType.Name));
				return null;
			}
			if (componentType == typeof(Transform)) return m_Transform;
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (rc.m_Type != null && GetComponent(rc.m_Type) == null) AddComponent(rc.m_Type);
			Component c = (Component)EngineLoop.CreateObject(componentType);
			c.m_GameObject = this;
			m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null) EngineLoop.Sync(mb);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> l = new List<T>();
			foreach (Component c in m_Components) if (c is T) l.Add((T)(object)c);
			return l.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			List<Component> l = new List<Component>();
			CollectInChildren(this, typeof(T), false, l, true);
			return l.Count > 0 ? (T)(object)l[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<Component> l = new List<Component>();
			CollectInChildren(this, typeof(T), includeInactive, l, false);
			return l.ConvertAll(c => (T)(object)c).ToArray();
		}

		static bool CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> into, bool firstOnly)
		{
			if (!includeInactive && !go.activeInHierarchy) return false;
			foreach (Component c in go.m_Components)
			{
				if (!type.IsInstanceOfType(c)) continue;
				into.Add(c);
				if (firstOnly) return true;
			}
			foreach (Transform child in go.m_Transform.m_Children)
				if (CollectInChildren(child.m_GameObject, type, includeInactive, into, firstOnly)) return true;
			return false;
		}

		// ---- find ----

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rootOnly = name[0] == '/';
			string path = rootOnly ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			string rest = slash < 0 ? null : path.Substring(slash + 1);
			foreach (GameObject root in SceneManager.AllRoots())
			{
				GameObject found = FindIn(root, first, rest, rootOnly);
				if ((object)found != null) return found;
			}
			return null;
		}

		static GameObject FindIn(GameObject go, string first, string rest, bool rootOnly)
		{
			if (!go.activeInHierarchy) return null;
			if (go.name == first)
			{
				if (rest == null) return go;
				Transform t = go.m_Transform.Find(rest);
				if ((object)t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
			}
			if (rootOnly) return null;
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				GameObject found = FindIn(child.m_GameObject, first, rest, false);
				if ((object)found != null) return found;
			}
			return null;
		}

		// ---- messages ----

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = activeInHierarchy && Deliver(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		static bool Deliver(GameObject go, string methodName, object value)
		{
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.m_Destroyed) continue;
				MethodInfo m = FindReceiver(mb.GetType(), methodName, value);
				if (m == null) continue;
				received = true;
				object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
				EngineLoop.Call(mb, m, args);
			}
			return received;
		}

		static MethodInfo FindReceiver(Type type, string name, object value)
		{
			MethodInfo noArg = null, oneArg = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (m.Name != name || m.ContainsGenericParameters) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0) { if (noArg == null) noArg = m; }
					else if (ps.Length == 1 && oneArg == null)
					{
						Type pt = ps[0].ParameterType;
						if (value == null ? (!pt.IsValueType || Nullable.GetUnderlyingType(pt) != null) : pt.IsInstanceOfType(value)) oneArg = m;
					}
				}
			}
			if (value != null) return oneArg ?? noArg;
			return noArg ?? oneArg;
		}
	}
}
