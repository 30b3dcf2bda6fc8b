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
		static int s_NextHandle;
		internal readonly string name;
		internal readonly int buildIndex;
		internal readonly int handle = ++s_NextHandle;
		internal bool isLoaded = true;
		internal readonly List<GameObject> roots = new List<GameObject>();

		internal SceneData(string name, int buildIndex)
		{
			this.name = name;
			this.buildIndex = buildIndex;
		}
	}

	public struct Scene : IEquatable<Scene>
	{
		internal readonly SceneData m_Data;

		internal Scene(SceneData data) { m_Data = data; }

		public string name { get { return m_Data != null ? m_Data.name : null; } }
		public int buildIndex { get { return m_Data != null ? m_Data.buildIndex : -1; } }
		public bool isLoaded { get { return m_Data != null && m_Data.isLoaded; } }
		public int handle { get { return m_Data != null ? m_Data.handle : 0; } }
		public int rootCount { get { return m_Data != null ? m_Data.roots.Count : 0; } }

		public bool IsValid() { return m_Data != null; }

		public GameObject[] GetRootGameObjects() { return m_Data != null ? m_Data.roots.ToArray() : new GameObject[0]; }

		public void GetRootGameObjects(List<GameObject> rootGameObjects)
		{
			rootGameObjects.Clear();
			if (m_Data != null) rootGameObjects.AddRange(m_Data.roots);
		}

		public bool Equals(Scene other) { return ReferenceEquals(m_Data, other.m_Data); }
		public override bool Equals(object other) { return other is Scene && Equals((Scene)other); }
		public override int GetHashCode() { return handle; }
		public static bool operator ==(Scene lhs, Scene rhs) { return lhs.Equals(rhs); }
		public static bool operator !=(Scene lhs, Scene rhs) { return !lhs.Equals(rhs); }
	}

	public class SceneManager
	{
		sealed class Pending
		{
			internal string name;
			internal int buildIndex;
			internal LoadSceneMode mode;
			internal SceneData unload;
			internal AsyncOperation op;
		}

		static readonly List<KeyValuePair<string, Action>> s_Registered = new List<KeyValuePair<string, Action>>();
		static readonly List<SceneData> s_Loaded = new List<SceneData>();
		static readonly List<Pending> s_Pending = new List<Pending>();
		static SceneData s_Active, s_Loading, s_DontDestroy;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;

		static SceneManager() { ResetScenes(); }

		public static int sceneCount { get { return s_Loaded.Count; } }
		public static int sceneCountInBuildSettings { get { return s_Registered.Count; } }

		public static Scene GetActiveScene() { return new Scene(s_Active); }

		public static bool SetActiveScene(Scene scene)
		{
			if (scene.m_Data == null || !s_Loaded.Contains(scene.m_Data)) return false;
			s_Active = scene.m_Data;
			return true;
		}

		public static Scene GetSceneAt(int index)
		{
			if (index < 0 || index >= s_Loaded.Count) throw new ArgumentException("Invalid scene index: " + index);
			return new Scene(s_Loaded[index]);
		}

		public static Scene GetSceneByName(string name)
		{
			foreach (SceneData s in s_Loaded) if (s.name == name) return new Scene(s);
			return new Scene();
		}

		public static Scene GetSceneByBuildIndex(int buildIndex)
		{
			foreach (SceneData s in s_Loaded) if (s.buildIndex == buildIndex && buildIndex >= 0) return new Scene(s);
			return new Scene();
		}

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(sceneName, IndexOf(sceneName), mode, null); }
		public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
		{
			string name = NameOf(sceneBuildIndex);
			if (name != null) Queue(name, sceneBuildIndex, mode, null);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			Queue(sceneName, IndexOf(sceneName), mode, op);
			return op;
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
		{
			string name = NameOf(sceneBuildIndex);
			if (name == null) return null;
			AsyncOperation op = new AsyncOperation();
			Queue(name, sceneBuildIndex, mode, op);
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
		public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex)); }

		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			if (scene.m_Data == null || !s_Loaded.Contains(scene.m_Data)) return null;
			if (s_Loaded.Count <= 1)
			{
				Debug.LogWarning("Unloading the last loaded scene " + scene.name + " is not supported.");
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			s_Pending.Add(new Pending { unload = scene.m_Data, op = op });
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

		static string NameOf(int index)
		{
			if (index >= 0 && index < s_Registered.Count) return s_Registered[index].Key;
			Debug.LogError("Cannot load scene: Invalid scene index (" + index + ").");
			return null;
		}

		static void Queue(string name, int index, LoadSceneMode mode, AsyncOperation op)
		{
			s_Pending.Add(new Pending { name = name, buildIndex = index, mode = mode, op = op });
		}

		// Called by EngineLoop.Frame at the start of a frame.
		internal static void ProcessPending()
		{
			if (s_Pending.Count == 0) return;
			Pending[] list = s_Pending.ToArray();
			s_Pending.Clear();
			for (int i = 0; i < list.Length; i++)
			{
				Pending p = list[i];
				if (p.op != null && !p.op.allowSceneActivation)
				{
					p.op.m_Progress = 0.9f;
					for (int j = i; j < list.Length; j++) s_Pending.Add(list[j]);
					return;
				}
				if (p.unload != null) Unload(p.unload);
				else Load(p.name, p.buildIndex, p.mode);
				if (p.op != null) p.op.Complete();
			}
		}

		static void Load(string name, int buildIndex, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
				foreach (SceneData s in s_Loaded.ToArray()) Unload(s);
			SceneData scene = new SceneData(name, buildIndex);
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
			if (mode == LoadSceneMode.Single) Time.LevelLoaded();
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
			Action<Scene> cb = sceneUnloaded;
			if (cb != null)
			{
				try { cb(new Scene(scene)); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		internal static void ResetScenes()
		{
			s_Registered.Clear();
			s_Loaded.Clear();
			s_Pending.Clear();
			sceneLoaded = null;
			sceneUnloaded = null;
			s_Loading = null;
			s_Active = new SceneData(string.Empty, -1);
			s_Loaded.Add(s_Active);
			s_DontDestroy = new SceneData("DontDestroyOnLoad", -1);
		}
	}
}
