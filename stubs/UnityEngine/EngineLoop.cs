// Stand-in for the Unity engine: the player loop. Not an engine type: the host and the tests call
// EngineLoop.Frame once per frame; it sends the scripts' messages in the engine's order and runs
// coroutines, Invoke and the end-of-frame Destroy. It also holds prefabs (objects outside any scene).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal enum WaitKind { None, NextFrame, Seconds, EndOfFrame, Coroutine, Poll }

		sealed class Messages
		{
			internal MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationPause, OnApplicationQuit;
		}

		sealed class InvokeEntry
		{
			internal MonoBehaviour owner;
			internal string name;
			internal MethodInfo method;
			internal double due;
			internal float repeat;
			internal bool cancelled;
		}

		struct PendingDestroy
		{
			internal Object obj;
			internal double due;
		}

		static readonly List<WeakReference<Object>> s_All = new List<WeakReference<Object>>();
		static int s_AllPruneAt = 4096;
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<PendingDestroy> s_Destroys = new List<PendingDestroy>();
		static readonly Dictionary<Type, Messages> s_Messages = new Dictionary<Type, Messages>();
		static readonly Dictionary<Type, Func<object, bool>> s_Polls = new Dictionary<Type, Func<object, bool>>();
		static List<GameObject> s_Deferred;
		static bool s_InEndOfFrame;

		// ======== public entry points (host and tests) ========

		// Runs one frame: pending scene loads, Start, FixedUpdate (fixed steps), Update, Invoke,
		// coroutines, LateUpdate, end-of-frame coroutines, then the pending Destroys.
		public static void Frame(float deltaTime)
		{
			if (float.IsNaN(deltaTime) || deltaTime < 0f) deltaTime = 0f;
			Time.BeginFrame(deltaTime);
			SceneManager.ProcessPending();
			RunStarts();
			float step = Time.fixedDeltaTime;
			while (step > 0f && Time.s_FixedTime + step <= Time.s_Time + 1e-6)
			{
				Time.s_FixedTime += step;
				Time.s_InFixedStep = true;
				try { RunPhase(m => m.FixedUpdate, true); }
				finally { Time.s_InFixedStep = false; }
			}
			// The loop sends no physics, rendering or GUI messages, such as OnCollisionEnter,
			// OnTriggerEnter, OnBecameVisible or OnGUI, which the engine's player loop does send.
			RunPhase(m => m.Update, true);
			RunInvokes();
			RunCoroutines(false);
			RunPhase(m => m.LateUpdate, false);
			RunCoroutines(true);
			ProcessDestroys();
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		// A GameObject held outside any scene: it and what is added to it get no messages until
		// it is instantiated (the clone is a normal live object in the active scene).
		public static GameObject CreatePrefab(string name) { return GameObject.CreateDetached(name, true); }

		// Registers a scene the loader can load by name; build (may be null) creates that scene's
		// objects when it is loaded.
		public static void RegisterScene(string sceneName, Action build) { SceneManager.Register(sceneName, build); }

		// Registers an asset Resources.Load returns for this path (a prefab from CreatePrefab, a TextAsset …).
		public static void RegisterResource(string path, Object asset) { Resources.Register(path, asset); }

		public static void Pause(bool paused) { Broadcast(m => m.OnApplicationPause, new object[] { paused }); }

		/// <summary>
		/// Only OnApplicationQuit is sent and nothing is torn down, unlike the engine, which then
		/// disables and destroys the remaining objects, so OnDisable and OnDestroy follow as it
		/// quits.
		/// </summary>
		public static void Quit() { Broadcast(m => m.OnApplicationQuit, null); }

		// ======== object registry ========

		internal static void Track(Object o)
		{
			s_All.Add(new WeakReference<Object>(o));
			if (s_All.Count >= s_AllPruneAt)
			{
				s_All.RemoveAll(w => { Object x; return !w.TryGetTarget(out x); });
				s_AllPruneAt = Math.Max(4096, s_All.Count * 2);
			}
		}

		internal static List<Object> AllObjects(Type type)
		{
			List<Object> l = new List<Object>();
			foreach (WeakReference<Object> w in s_All.ToArray())
			{
				Object o;
				if (w.TryGetTarget(out o) && !o.m_Destroyed && type.IsInstanceOfType(o)) l.Add(o);
			}
			return l;
		}

		// Visits active scene objects of the type (and non-scene objects for non-component types);
		// visit returns false to stop.
		internal static void ForEachLiveObject(Type type, Func<Object, bool> visit)
		{
			List<GameObject> all = new List<GameObject>();
			foreach (GameObject root in SceneManager.AllRoots()) CollectHierarchy(root, all);
			foreach (GameObject go in all)
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go) && !visit(go)) return;
				foreach (Component c in go.m_Components.ToArray())
					if (type.IsInstanceOfType(c) && !visit(c)) return;
			}
			if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) return;
			foreach (Object o in AllObjects(type))
			{
				if (o is GameObject || o is Component) continue;
				if (!visit(o)) return;
			}
		}

		internal static void CollectHierarchy(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform child in go.m_Transform.m_Children) CollectHierarchy(child.m_GameObject, into);
		}

		// Creates an engine object of the type: its parameterless constructor (any access), else the
		// shortest constructor with default arguments, else an uninitialized instance.
		internal static object CreateObject(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			List<ConstructorInfo> ctors = new List<ConstructorInfo>(t.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic));
			ctors.Sort((a, b) => a.GetParameters().Length.CompareTo(b.GetParameters().Length));
			foreach (ConstructorInfo c in ctors)
			{
				ParameterInfo[] ps = c.GetParameters();
				object[] args = new object[ps.Length];
				for (int i = 0; i < ps.Length; i++)
					args[i] = ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
				try { return c.Invoke(args); }
				catch (Exception) { }
			}
			object o = RuntimeHelpers.GetUninitializedObject(t);
			Object uo = o as Object;
			if ((object)uo != null) uo.InitObject();
			Behaviour b = o as Behaviour;
			if ((object)b != null) b.m_Enabled = true;
			return o;
		}

		// A plain (non-engine) object of the type, for copies and JSON.
		internal static object CreatePlain(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (Exception) { }
			try { return RuntimeHelpers.GetUninitializedObject(t); }
			catch (Exception) { return null; }
		}

		// ======== messages ========

		static Messages GetMessages(Type type)
		{
			Messages m;
			if (s_Messages.TryGetValue(type, out m)) return m;
			Type[] none = Type.EmptyTypes, oneBool = new Type[] { typeof(bool) };
			m = new Messages
			{
				Awake = FindMessage(type, "Awake", none),
				OnEnable = FindMessage(type, "OnEnable", none),
				Start = FindMessage(type, "Start", none),
				FixedUpdate = FindMessage(type, "FixedUpdate", none),
				Update = FindMessage(type, "Update", none),
				LateUpdate = FindMessage(type, "LateUpdate", none),
				OnDisable = FindMessage(type, "OnDisable", none),
				OnDestroy = FindMessage(type, "OnDestroy", none),
				OnApplicationPause = FindMessage(type, "OnApplicationPause", oneBool),
				OnApplicationQuit = FindMessage(type, "OnApplicationQuit", none),
			};
			s_Messages[type] = m;
			return m;
		}

		static MethodInfo FindMessage(Type type, string name, Type[] args)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
				if (m != null) return m.ContainsGenericParameters ? null : m;
			}
			return null;
		}

		// Calls a script method; an exception is logged and the frame goes on, as in the engine.
		internal static object Call(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try { return m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null); }
			catch (Exception e)
			{
				Debug.LogException(e, mb);
				return null;
			}
		}

		static void Send(MonoBehaviour mb, Func<Messages, MethodInfo> pick)
		{
			MethodInfo m = pick(GetMessages(mb.GetType()));
			if (m != null) Call(mb, m, null);
		}

		static void Broadcast(Func<Messages, MethodInfo> pick, object[] args)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Destroyed || !mb.m_Awakened || !mb.m_GameObject.activeInHierarchy) continue;
				MethodInfo m = pick(GetMessages(mb.GetType()));
				if (m != null) Call(mb, m, args);
			}
		}

		static void CallStart(MonoBehaviour mb)
		{
			mb.m_Started = true;
			MethodInfo m = GetMessages(mb.GetType()).Start;
			if (m == null) return;
			IEnumerator routine = Call(mb, m, null) as IEnumerator;
			if (routine != null && !mb.m_Destroyed) StartCoroutine(mb, routine);
		}

		static void RunStarts()
		{
			for (int i = 0; i < s_Behaviours.Count; i++)
			{
				MonoBehaviour mb = s_Behaviours[i];
				if (!mb.m_Destroyed && mb.m_On && !mb.m_Started) CallStart(mb);
			}
		}

		static void RunPhase(Func<Messages, MethodInfo> pick, bool startFirst)
		{
			int n = s_Behaviours.Count;
			for (int i = 0; i < n; i++)
			{
				MonoBehaviour mb = s_Behaviours[i];
				if (mb.m_Destroyed || !mb.m_On) continue;
				if (!mb.m_Started)
				{
					if (!startFirst) continue;
					CallStart(mb);
					if (mb.m_Destroyed || !mb.m_On) continue;
				}
				Send(mb, pick);
			}
		}

		// Brings a script's state in line with its object: Awake once the object is live and
		// active, then OnEnable / OnDisable as enabled and activeInHierarchy change.
		internal static void Sync(MonoBehaviour mb)
		{
			if (s_Deferred != null) { s_Deferred.Add(mb.m_GameObject); return; }
			SyncNow(mb);
		}

		static void SyncNow(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || mb.m_Dying || (object)mb.m_GameObject == null) return;
			GameObject go = mb.m_GameObject;
			bool active = go.IsLive && go.activeInHierarchy;
			if (active && !mb.m_Awakened)
			{
				mb.m_Awakened = true;
				s_Behaviours.Add(mb);
				Send(mb, m => m.Awake);
				if (mb.m_Destroyed || mb.m_Dying) return;
				active = go.IsLive && go.activeInHierarchy;
			}
			bool on = active && mb.m_Enabled;
			if (on && !mb.m_On)
			{
				mb.m_On = true;
				Send(mb, m => m.OnEnable);
			}
			else if (!on && mb.m_On)
			{
				mb.m_On = false;
				Send(mb, m => m.OnDisable);
			}
			if (!active && !mb.m_Dying) StopCoroutines(mb, c => true);
		}

		// Syncs every script in the object's hierarchy (after activation, parenting, instantiation).
		internal static void Refresh(GameObject go)
		{
			if (s_Deferred != null) { s_Deferred.Add(go); return; }
			if (go.m_Destroyed) return;
			List<GameObject> all = new List<GameObject>();
			CollectHierarchy(go, all);
			foreach (GameObject g in all)
			{
				if (g.m_Destroyed) continue;
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null) SyncNow(mb);
				}
			}
		}

		// While a scene is being built its objects get no messages; they come alive together after.
		internal static List<GameObject> BeginDefer()
		{
			List<GameObject> prev = s_Deferred;
			s_Deferred = new List<GameObject>();
			return prev;
		}

		internal static void EndDefer(List<GameObject> prev)
		{
			List<GameObject> list = s_Deferred;
			s_Deferred = prev;
			foreach (GameObject g in list) Refresh(g);
		}

		// ======== Destroy ========

		static bool IsAsset(Object obj)
		{
			GameObject go = obj as GameObject;
			if ((object)go == null && obj is Component) go = ((Component)obj).m_GameObject;
			if ((object)go != null) return go.IsInPrefab;
			return Resources.IsLoadedAsset(obj);
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			if (Object.IsNullLike(obj) || obj.m_Dying) return;
			if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Instead, Destroy the game object."); return; }
			if (IsAsset(obj)) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
			s_Destroys.Add(new PendingDestroy { obj = obj, due = Time.s_Time + Math.Max(0f, t) });
		}

		static void ProcessDestroys()
		{
			for (int guard = 0; guard < 100 && s_Destroys.Count > 0; guard++)
			{
				List<Object> due = new List<Object>();
				double now = Time.s_Time + 1e-6;
				s_Destroys.RemoveAll(p =>
				{
					if (p.due > now) return false;
					due.Add(p.obj);
					return true;
				});
				if (due.Count == 0) break;
				foreach (Object o in due) DestroyNow(o, true);
			}
		}

		internal static void DestroyNow(Object obj, bool allowDestroyingAssets)
		{
			if (Object.IsNullLike(obj) || obj.m_Dying) return;
			if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Instead, Destroy the game object."); return; }
			if (!allowDestroyingAssets && IsAsset(obj)) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
			GameObject go = obj as GameObject;
			if ((object)go != null) { DestroyGameObject(go); return; }
			Component comp = obj as Component;
			if ((object)comp != null) { DestroyComponent(comp); return; }
			obj.m_Destroyed = true;
			Resources.Forget(obj);
		}

		static void DestroyGameObject(GameObject go)
		{
			List<GameObject> all = new List<GameObject>();
			CollectHierarchy(go, all);
			foreach (GameObject g in all)
			{
				g.m_Dying = true;
				foreach (Component c in g.m_Components) c.m_Dying = true;
			}
			foreach (GameObject g in all)
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null && mb.m_On) { mb.m_On = false; Send(mb, m => m.OnDisable); }
				}
			foreach (GameObject g in all)
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null && mb.m_Awakened && !mb.m_DestroyCalled) { mb.m_DestroyCalled = true; Send(mb, m => m.OnDestroy); }
				}
			go.m_Transform.Detach();
			foreach (GameObject g in all)
			{
				foreach (Component c in g.m_Components)
				{
					c.m_Destroyed = true;
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null) { StopCoroutines(mb, x => true); CancelInvokes(mb, null); }
				}
				g.m_Destroyed = true;
			}
			Resources.Forget(go);
		}

		static void DestroyComponent(Component comp)
		{
			comp.m_Dying = true;
			MonoBehaviour mb = comp as MonoBehaviour;
			if ((object)mb != null)
			{
				if (mb.m_On) { mb.m_On = false; Send(mb, m => m.OnDisable); }
				if (mb.m_Awakened && !mb.m_DestroyCalled) { mb.m_DestroyCalled = true; Send(mb, m => m.OnDestroy); }
				StopCoroutines(mb, x => true);
				CancelInvokes(mb, null);
			}
			if ((object)comp.m_GameObject != null) comp.m_GameObject.m_Components.Remove(comp);
			comp.m_Destroyed = true;
		}

		// ======== coroutines ========

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				Debug.LogError("Coroutine couldn't be started because the routine is null.");
				return null;
			}
			if (owner.m_Destroyed || owner.m_Dying || !owner.m_GameObject.IsLive || !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine };
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}

		// Runs the coroutine until it waits for something or ends.
		static void Step(Coroutine co)
		{
			while (!co.m_Done)
			{
				if (co.m_Owner.m_Destroyed) { Stop(co); return; }
				IEnumerator top = co.m_Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e, co.m_Owner);
					Finish(co);
					return;
				}
				if (co.m_Done) return;
				if (!moved)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0) { Finish(co); return; }
					continue;
				}
				if (SetWait(co, top.Current)) return;
			}
		}

		// Records what the coroutine waits for; false means go on at once (a nested enumerator
		// or a coroutine that has already ended).
		static bool SetWait(Coroutine co, object y)
		{
			co.m_WaitFrame = Time.frameCount;
			co.m_WaitPoll = null;
			co.m_WaitCoroutine = null;
			co.m_Wait = WaitKind.NextFrame;
			if (y == null) return true;
			WaitForSeconds wfs = y as WaitForSeconds;
			if (wfs != null)
			{
				co.m_Wait = WaitKind.Seconds;
				co.m_WaitUntil = Time.s_Time + wfs.m_Seconds;
				return true;
			}
			if (y is WaitForEndOfFrame)
			{
				co.m_Wait = WaitKind.EndOfFrame;
				co.m_WaitFrame = s_InEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
				return true;
			}
			Coroutine other = y as Coroutine;
			if (other != null)
			{
				if (other.m_Done) return false;
				co.m_Wait = WaitKind.Coroutine;
				co.m_WaitCoroutine = other;
				if (other.m_Waiters == null) other.m_Waiters = new List<Coroutine>();
				other.m_Waiters.Add(co);
				return true;
			}
			AsyncOperation op = y as AsyncOperation;
			if (op != null)
			{
				co.m_Wait = WaitKind.Poll;
				co.m_WaitPoll = () => op.isDone;
				return true;
			}
			Func<object, bool> poll = GetPoll(y.GetType());
			if (poll != null)
			{
				co.m_Wait = WaitKind.Poll;
				co.m_WaitPoll = () => poll(y);
				return true;
			}
			IEnumerator nested = y as IEnumerator;
			if (nested != null)
			{
				co.m_Stack.Push(nested);
				return false;
			}
			return true;
		}

		// Objects written elsewhere (WWW, HTTP requests) are waited on through a public bool isDone.
		static Func<object, bool> GetPoll(Type t)
		{
			Func<object, bool> f;
			if (s_Polls.TryGetValue(t, out f)) return f;
			PropertyInfo p = t.GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
			if (p != null && p.PropertyType == typeof(bool) && p.CanRead) f = o => (bool)p.GetValue(o);
			s_Polls[t] = f;
			return f;
		}

		// Ended by itself: the coroutines waiting for it go on at once.
		static void Finish(Coroutine co)
		{
			if (co.m_Done) return;
			co.m_Done = true;
			co.m_Stack.Clear();
			if (co.m_Waiters == null) return;
			foreach (Coroutine w in co.m_Waiters.ToArray())
			{
				if (w.m_Done || w.m_Wait != WaitKind.Coroutine || w.m_WaitCoroutine != co) continue;
				w.m_Wait = WaitKind.None;
				w.m_WaitCoroutine = null;
				Step(w);
			}
		}

		// Stopped: the coroutines waiting for it go on at the next coroutine pass.
		static void Stop(Coroutine co)
		{
			if (co.m_Done) return;
			co.m_Done = true;
			co.m_Stack.Clear();
			if (co.m_Waiters == null) return;
			foreach (Coroutine w in co.m_Waiters)
			{
				if (w.m_Done || w.m_Wait != WaitKind.Coroutine || w.m_WaitCoroutine != co) continue;
				w.m_Wait = WaitKind.NextFrame;
				w.m_WaitFrame = Time.frameCount - 1;
				w.m_WaitCoroutine = null;
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
				if (!co.m_Done && co.m_Owner == (object)owner && match(co)) Stop(co);
		}

		static void RunCoroutines(bool endOfFrame)
		{
			s_InEndOfFrame = endOfFrame;
			try
			{
				int n = s_Coroutines.Count, frame = Time.frameCount;
				for (int i = 0; i < n; i++)
				{
					Coroutine co = s_Coroutines[i];
					if (co.m_Done) continue;
					bool ready = false;
					switch (co.m_Wait)
					{
						case WaitKind.EndOfFrame: ready = endOfFrame && frame >= co.m_WaitFrame; break;
						case WaitKind.NextFrame: ready = !endOfFrame && frame > co.m_WaitFrame; break;
						case WaitKind.Seconds: ready = !endOfFrame && frame > co.m_WaitFrame && Time.s_Time + 1e-6 >= co.m_WaitUntil; break;
						case WaitKind.Poll:
							if (endOfFrame || frame <= co.m_WaitFrame) break;
							try { ready = co.m_WaitPoll(); }
							catch (Exception e) { Debug.LogException(e, co.m_Owner); Finish(co); }
							break;
					}
					if (ready && !co.m_Done) Step(co);
				}
			}
			finally { s_InEndOfFrame = false; }
		}

		// ======== Invoke ========

		internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeat)
		{
			MethodInfo m = null;
			for (Type t = owner.GetType(); t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
				m = t.GetMethod(methodName, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (m == null)
			{
				Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + methodName + " couldn't be called.");
				return;
			}
			s_Invokes.Add(new InvokeEntry { owner = owner, name = methodName, method = m, due = Time.s_Time + Math.Max(0f, time), repeat = repeat });
		}

		internal static void CancelInvokes(MonoBehaviour owner, string methodName)
		{
			foreach (InvokeEntry e in s_Invokes)
				if (e.owner == (object)owner && (methodName == null || e.name == methodName)) e.cancelled = true;
		}

		internal static bool IsInvoking(MonoBehaviour owner, string methodName)
		{
			foreach (InvokeEntry e in s_Invokes)
				if (!e.cancelled && e.owner == (object)owner && (methodName == null || e.name == methodName)) return true;
			return false;
		}

		static void RunInvokes()
		{
			int n = s_Invokes.Count;
			for (int i = 0; i < n; i++)
			{
				InvokeEntry e = s_Invokes[i];
				for (int guard = 0; guard < 1000 && !e.cancelled && e.due <= Time.s_Time + 1e-6; guard++)
				{
					if (e.owner.m_Destroyed) { e.cancelled = true; break; }
					if (e.repeat < 0f) e.cancelled = true;
					else e.due += e.repeat;
					Call(e.owner, e.method, null);
				}
			}
			s_Invokes.RemoveAll(x => x.cancelled);
		}
	}
}
