// Stand-in for the Unity engine: UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode).
// Scenes are engine assets and are not written: a loaded scene holds what the build action that
// the host registered (EngineLoop.RegisterScene) creates, or nothing. Loads happen at the start of
// the next frame; a single load destroys the loaded scenes' objects except DontDestroyOnLoad ones.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1,
	}

	internal sealed class SceneData
	{
		internal readonly string name;
		internal bool isLoaded = true;
		internal readonly List<GameObject> roots = new List<GameObject>();

		internal SceneData(string name) { this.name = name; }
	}

	public struct Scene : IEquatable<Scene>
	{
		internal readonly SceneData m_Data;

		internal Scene(SceneData data) { m_Data = data; }

		public string name { get { return m_Data != null ? m_Data.name : null; } }

		public bool IsValid() { return m_Data != null; }

		public GameObject[] GetRootGameObjects() { return m_Data != null ? m_Data.roots.ToArray() : new GameObject[0]; }

		public bool Equals(Scene other) { return ReferenceEquals(m_Data, other.m_Data); }
		public override bool Equals(object other) { return other is Scene && Equals((Scene)other); }
		public override int GetHashCode() { return m_Data != null ? m_Data.GetHashCode() : 0; }
	}

	public class SceneManager
	{
		sealed class Pending
		{
			internal string name;
			internal LoadSceneMode mode;
			internal AsyncOperation op;
		}

		static readonly List<KeyValuePair<string, Action>> s_Registered = new List<KeyValuePair<string, Action>>();
		static readonly List<SceneData> s_Loaded = new List<SceneData>();
		static readonly List<Pending> s_Pending = new List<Pending>();
		static SceneData s_Active = new SceneData(string.Empty), s_Loading, s_DontDestroy = new SceneData("DontDestroyOnLoad");

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		static SceneManager() { s_Loaded.Add(s_Active); }

		public static Scene GetSceneByName(string name)
		{
			foreach (SceneData s in s_Loaded) if (s.name == name) return new Scene(s);
			return new Scene();
		}

		public static void LoadScene(string sceneName) { Queue(sceneName, LoadSceneMode.Single, null); }

		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			// The operation completes at the start of the next frame, in one step, where Unity may
			// spread an asynchronous load over several frames.
			Queue(sceneName, mode, op);
			return op;
		}

		public static void MoveGameObjectToScene(GameObject go, Scene scene)
		{
			if (Object.IsNullLike(go)) throw new ArgumentException("The GameObject is null.");
			if (scene.m_Data == null || !scene.m_Data.isLoaded) throw new ArgumentException("The scene is not loaded.");
			if ((object)go.transform.m_Parent != null || go.m_Scene == null)
			{
				Debug.LogError("Gameobject is not a root in a scene");
				return;
			}
			MoveRoot(go, scene.m_Data);
		}

		// ---- internals ----

		internal static SceneData CreationScene { get { return s_Loading ?? s_Active; } }
		internal static SceneData DontDestroyScene { get { return s_DontDestroy; } }

		internal static void AddRoot(GameObject go, SceneData scene)
		{
			go.m_Scene = scene;
			scene.roots.Add(go);
		}

		internal static void MoveRoot(GameObject go, SceneData scene)
		{
			if (go.m_Scene == scene) return;
			if (go.m_Scene != null) go.m_Scene.roots.Remove(go);
			AddRoot(go, scene);
		}

		// The roots of every loaded scene and of the DontDestroyOnLoad scene.
		internal static List<GameObject> AllRoots()
		{
			List<GameObject> l = new List<GameObject>();
			foreach (SceneData s in s_Loaded) l.AddRange(s.roots);
			l.AddRange(s_DontDestroy.roots);
			return l;
		}

		internal static void Register(string sceneName, Action build)
		{
			int i = IndexOf(sceneName);
			KeyValuePair<string, Action> entry = new KeyValuePair<string, Action>(sceneName, build);
			if (i >= 0) s_Registered[i] = entry;
			else s_Registered.Add(entry);
		}

		static int IndexOf(string sceneName)
		{
			for (int i = 0; i < s_Registered.Count; i++) if (s_Registered[i].Key == sceneName) return i;
			return -1;
		}

		static void Queue(string name, LoadSceneMode mode, AsyncOperation op)
		{
			s_Pending.Add(new Pending { name = name, mode = mode, op = op });
		}

		// Called by EngineLoop.Frame at the start of a frame.
		internal static void ProcessPending()
		{
			if (s_Pending.Count == 0) return;
			Pending[] list = s_Pending.ToArray();
			s_Pending.Clear();
			foreach (Pending p in list)
			{
				Load(p.name, p.mode);
				if (p.op != null) p.op.Complete();
			}
		}

		static void Load(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
				foreach (SceneData s in s_Loaded.ToArray()) Unload(s);
			// Any name loads here, giving an empty scene when no build action is registered. Unity
			// logs an error and loads nothing for a scene that is not in the build.
			SceneData scene = new SceneData(name);
			s_Loaded.Add(scene);
			if (mode == LoadSceneMode.Single || !s_Loaded.Contains(s_Active)) s_Active = scene;
			Action build = null;
			int i = IndexOf(name);
			if (i >= 0) build = s_Registered[i].Value;
			List<GameObject> prev = EngineLoop.BeginDefer();
			SceneData prevLoading = s_Loading;
			s_Loading = scene;
			try { if (build != null) build(); }
			catch (Exception e) { Debug.LogException(e); }
			finally
			{
				s_Loading = prevLoading;
				EngineLoop.EndDefer(prev);
			}
			Action<Scene, LoadSceneMode> cb = sceneLoaded;
			if (cb != null)
			{
				try { cb(new Scene(scene), mode); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		static void Unload(SceneData scene)
		{
			if (!scene.isLoaded) return;
			foreach (GameObject go in scene.roots.ToArray()) EngineLoop.DestroyNow(go, true);
			scene.isLoaded = false;
			s_Loaded.Remove(scene);
			if (s_Active == scene && s_Loaded.Count > 0) s_Active = s_Loaded[0];
		}
	}
}
