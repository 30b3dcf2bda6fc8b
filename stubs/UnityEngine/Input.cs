// Stand-in for the Unity engine: UnityEngine.Input. The host and the tests feed it through the Set…
// methods at the bottom; as in the engine, a key's or button's Down and Up states and inputString hold
// for one frame: what was fed between frames shows in the next frame (Time.frameCount), then clears.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly object Gate = new object();
		static Touch[] _touches = new Touch[0];
		static Vector3 _mousePosition;
		static Vector3 _acceleration;
		static readonly Gyroscope _gyro = new Gyroscope();
		static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

		// Fed changes, applied at the first look of the next frame.
		static readonly List<KeyValuePair<KeyCode, bool>> _pendingKeys = new List<KeyValuePair<KeyCode, bool>>();
		static string _pendingString = string.Empty;
		static readonly Dictionary<string, float> _pendingDeltas = new Dictionary<string, float>();

		static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> _deltas = new Dictionary<string, float>();
		static string _inputString = string.Empty;
		static int _frame = int.MinValue;

		static void Sync()
		{
			int frame = Time.frameCount;
			if (frame == _frame) return;
			_frame = frame;
			_down.Clear();
			_up.Clear();
			_deltas.Clear();
			foreach (KeyValuePair<KeyCode, bool> change in _pendingKeys)
			{
				if (change.Value && _held.Add(change.Key)) _down.Add(change.Key);
				if (!change.Value && _held.Remove(change.Key)) _up.Add(change.Key);
			}
			_pendingKeys.Clear();
			foreach (KeyValuePair<string, float> d in _pendingDeltas) _deltas[d.Key] = d.Value;
			_pendingDeltas.Clear();
			_inputString = _pendingString;
			_pendingString = string.Empty;
		}

		public static bool GetKey(KeyCode key) { lock (Gate) { Sync(); return _held.Contains(key); } }
		public static bool GetKeyDown(KeyCode key) { lock (Gate) { Sync(); return _down.Contains(key); } }
		public static bool GetKeyUp(KeyCode key) { lock (Gate) { Sync(); return _up.Contains(key); } }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		public static bool anyKey { get { lock (Gate) { Sync(); return _held.Count > 0; } } }
		public static bool anyKeyDown { get { lock (Gate) { Sync(); return _down.Count > 0; } } }
		public static string inputString { get { lock (Gate) { Sync(); return _inputString; } } }

		// Axes named "Mouse …" (such as "Mouse ScrollWheel") are per-frame movements; others hold
		// their value until fed again. An axis never fed reads 0.
		public static float GetAxis(string axisName)
		{
			lock (Gate)
			{
				Sync();
				float v;
				if (IsDeltaAxis(axisName)) return _deltas.TryGetValue(axisName, out v) ? v : 0f;
				return _axes.TryGetValue(axisName, out v) ? v : 0f;
			}
		}

		public static Vector3 mousePosition { get { lock (Gate) return _mousePosition; } }
		public static Touch[] touches { get { lock (Gate) return (Touch[])_touches.Clone(); } }
		public static int touchCount { get { lock (Gate) return _touches.Length; } }
		public static Vector3 acceleration { get { lock (Gate) return _acceleration; } }
		public static Gyroscope gyro { get { return _gyro; } }

		public static Touch GetTouch(int index)
		{
			lock (Gate)
			{
				if (index < 0 || index >= _touches.Length) throw new ArgumentException("Index out of bounds.");
				return _touches[index];
			}
		}

		static bool IsDeltaAxis(string axisName) { return axisName != null && axisName.StartsWith("Mouse ", StringComparison.Ordinal); }

		// ---- Feed (host and tests) ----

		// The touches now on the screen, with the phases the caller gives them; they stay until fed again.
		public static void SetTouches(params Touch[] touches)
		{
			lock (Gate) _touches = touches != null ? (Touch[])touches.Clone() : new Touch[0];
		}

		public static void SetMousePosition(Vector3 position) { lock (Gate) _mousePosition = position; }

		// Presses (true) or releases (false) a mouse button; seen from the next frame.
		public static void SetMouseButton(int button, bool pressed) { SetKey(KeyCode.Mouse0 + button, pressed); }

		// Presses (true) or releases (false) a key; seen from the next frame.
		public static void SetKey(KeyCode key, bool pressed)
		{
			lock (Gate) _pendingKeys.Add(new KeyValuePair<KeyCode, bool>(key, pressed));
		}

		// Characters typed, read as inputString in the next frame ("\b" for backspace, "\n" for return).
		public static void TypeString(string text) { lock (Gate) _pendingString += text ?? string.Empty; }

		// An axis value: a "Mouse …" axis for the next frame only, any other until fed again.
		public static void SetAxis(string axisName, float value)
		{
			lock (Gate)
			{
				if (IsDeltaAxis(axisName)) _pendingDeltas[axisName] = value;
				else _axes[axisName] = value;
			}
		}

		public static void SetAcceleration(Vector3 acceleration) { lock (Gate) _acceleration = acceleration; }
		public static void SetGyroRotationRate(Vector3 rotationRate) { _gyro.rotationRate = rotationRate; }
	}
}
