// Stand-in for the Unity engine: UnityEngine.Object, the base of every engine object. A destroyed
// object equals null; Destroy takes effect at the end of the frame; Instantiate clones a hierarchy
// and its components' fields, remapping references that point inside the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextInstanceID;
		internal int m_InstanceID;
		internal bool m_Destroyed;
		internal bool m_Dying;
		string m_Name = string.Empty;

		public Object() { InitObject(); }

		internal void InitObject()
		{
			m_InstanceID = ++s_NextInstanceID;
			EngineLoop.Track(this);
		}

		public string name
		{
			get
			{
				Component c = this as Component;
				if (c == null) return m_Name;
				return (object)c.m_GameObject != null ? c.m_GameObject.name : string.Empty;
			}
			set
			{
				Component c = this as Component;
				if (c == null) m_Name = value;
				else if ((object)c.m_GameObject != null) c.m_GameObject.name = value;
			}
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return m_InstanceID; }

		public override int GetHashCode() { return m_InstanceID; }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null && !(other is Object)) return false;
			return this == o;
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		internal static bool IsNullLike(Object o) { return (object)o == null || o.m_Destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNullLike(x), yNull = IsNullLike(y);
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object exists) { return !IsNullLike(exists); }

		// ---- Destroy ----

		public static void Destroy(Object obj) { EngineLoop.QueueDestroy(obj, 0f); }
		public static void DestroyObject(Object obj) { EngineLoop.QueueDestroy(obj, 0f); }
		public static void DestroyImmediate(Object obj) { EngineLoop.DestroyNow(obj, false); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target).m_GameObject;
			if (IsNullLike(go)) return;
			if ((object)go.transform.m_Parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			if (go.m_Scene != null) UnityEngine.SceneManagement.SceneManager.MoveRoot(go, UnityEngine.SceneManagement.SceneManager.DontDestroyScene);
		}

		// ---- Find ----

		public static Object FindObjectOfType(Type type)
		{
			Object found = null;
			EngineLoop.ForEachLiveObject(type, o => { found = o; return false; });
			return found;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			EngineLoop.ForEachLiveObject(type, o => { found.Add(o); return true; });
			if (!typeof(Object).IsAssignableFrom(type)) return found.ToArray();
			Array arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
			return (Object[])arr;
		}

		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }

		// ---- Instantiate ----

		public static Object Instantiate(Object original) { return Clone(original, null, false, Vector3.zero, Quaternion.identity); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, Vector3.zero, Quaternion.identity); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, Vector3.zero, Quaternion.identity); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, true, position, rotation); }

		// Under a parent the clone keeps the original's local values; as a root it takes the given
		// position and rotation when placed, else the original's world ones.
		static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
		{
			if (IsNullLike(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			if ((object)srcGo == null && original is Component) srcGo = ((Component)original).m_GameObject;
			if ((object)srcGo == null)
			{
				// MemberwiseClone makes a shallow copy, so arrays, lists and nested objects in the
				// copy's fields are the same instances as in the original, unlike Unity's
				// Instantiate, which copies serialized fields and gives the clone its own arrays
				// and lists.
				Object copy = (Object)original.MemberwiseClone();
				copy.m_Destroyed = false;
				copy.m_Dying = false;
				copy.InitObject();
				copy.m_Name = original.m_Name + "(Clone)";
				return copy;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> pairs = new List<Component>();
			GameObject root = CloneHierarchy(srcGo, null, map, pairs);
			root.name = srcGo.name + "(Clone)";
			foreach (Component src in pairs) CopyFields(src, (Component)map[src], map);

			Transform t = root.transform, st = srcGo.transform;
			if ((object)parent != null && !IsNullLike(parent))
			{
				t.AttachTo(parent);
			}
			else
			{
				UnityEngine.SceneManagement.SceneManager.AddRoot(root, UnityEngine.SceneManagement.SceneManager.CreationScene);
				if (placed) { t.m_LocalPosition = position; t.m_LocalRotation = rotation; }
				else { t.m_LocalPosition = st.position; t.m_LocalRotation = st.rotation; }
			}
			EngineLoop.Refresh(root);
			return original is GameObject ? root : map[original];
		}

		static GameObject CloneHierarchy(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> pairs)
		{
			GameObject go = GameObject.CreateDetached(src.name, false);
			go.tag = src.tag;
			go.layer = src.layer;
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.hideFlags = src.hideFlags;
			map[src] = go;
			Transform st = src.transform, t = go.transform;
			map[st] = t;
			t.m_LocalPosition = st.m_LocalPosition;
			t.m_LocalRotation = st.m_LocalRotation;
			t.m_LocalScale = st.m_LocalScale;
			if ((object)parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
			foreach (Component c in src.m_Components)
			{
				if (c is Transform) continue;
				Component nc = (Component)EngineLoop.CreateObject(c.GetType());
				nc.m_GameObject = go;
				go.m_Components.Add(nc);
				Behaviour b = c as Behaviour;
				if (b != null) ((Behaviour)nc).m_Enabled = b.m_Enabled;
				map[c] = nc;
				pairs.Add(c);
			}
			foreach (Transform child in st.m_Children) CloneHierarchy(child.m_GameObject, t, map, pairs);
			return go;
		}

		// ---- field copy for Instantiate ----

		static readonly Dictionary<Type, FieldInfo[]> s_CopyFields = new Dictionary<Type, FieldInfo[]>();

		static bool IsEngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
				|| t == typeof(Transform) || t == typeof(GameObject) || t == typeof(object);
		}

		internal static FieldInfo[] GetCopyFields(Type type)
		{
			FieldInfo[] fields;
			lock (s_CopyFields)
			{
				if (s_CopyFields.TryGetValue(type, out fields)) return fields;
			}
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					// Every instance field is copied except readonly, [NonSerialized] and delegate
					// ones, including private fields without [SerializeField], unlike Unity's
					// Instantiate, which copies only serialized fields and leaves the others at
					// the values a new instance starts with.
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					list.Add(f);
				}
			}
			fields = list.ToArray();
			lock (s_CopyFields) s_CopyFields[type] = fields;
			return fields;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in GetCopyFields(src.GetType()))
			{
				object v;
				if (TryCopyValue(f.GetValue(src), map, 0, out v)) f.SetValue(dst, v);
			}
		}

		// False means "leave the clone's own value" (delegates, running enumerators, system containers).
		static bool TryCopyValue(object v, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = v;
			if (v == null) return true;
			Object uo = v as Object;
			if ((object)uo != null)
			{
				Object mapped;
				if (map.TryGetValue(uo, out mapped)) result = mapped;
				return true;
			}
			Type t = v.GetType();
			if (t.IsValueType || v is string) return true;
			if (v is Delegate) return false;
			Array arr = v as Array;
			if (arr != null)
			{
				Array copy = (Array)arr.Clone();
				Type et = t.GetElementType();
				if (et.IsValueType || et == typeof(string)) { result = copy; return true; }
				int[] lengths = new int[arr.Rank], idx = new int[arr.Rank];
				for (int d = 0; d < arr.Rank; d++) lengths[d] = arr.GetLength(d);
				for (int n = 0; n < arr.Length; n++)
				{
					int rest = n;
					for (int d = arr.Rank - 1; d >= 0; d--) { idx[d] = rest % lengths[d]; rest /= lengths[d]; }
					object e;
					if (TryCopyValue(arr.GetValue(idx), map, depth + 1, out e)) copy.SetValue(e, idx);
				}
				result = copy;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)v;
				IList copy = (IList)Activator.CreateInstance(t, src.Count);
				foreach (object item in src)
				{
					object e;
					copy.Add(TryCopyValue(item, map, depth + 1, out e) ? e : item);
				}
				result = copy;
				return true;
			}
			if (t.IsDefined(typeof(CompilerGeneratedAttribute), false)) return false;
			string ns = t.Namespace ?? string.Empty;
			if (t.Assembly == typeof(object).Assembly || ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal)) return false;
			if (t.IsDefined(typeof(SerializableAttribute), false) && depth < 10)
			{
				object copy = EngineLoop.CreatePlain(t);
				if (copy == null) return true;
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				{
					foreach (FieldInfo f in bt.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					{
						if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
						object e;
						if (TryCopyValue(f.GetValue(v), map, depth + 1, out e)) f.SetValue(copy, e);
					}
				}
				result = copy;
				return true;
			}
			// A reference to a class without [Serializable] is kept as it stands, so the original
			// and the clone share that instance, unlike Unity, which does not copy such fields and
			// leaves the clone's own value.
			return true;
		}
	}
}
