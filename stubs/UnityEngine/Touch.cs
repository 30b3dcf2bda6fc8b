// Stand-in for the Unity engine: UnityEngine.Touch, TouchPhase and Gyroscope, as Input reports them.
namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public sealed class Gyroscope
	{
		internal Gyroscope() { }
		public Vector3 rotationRate { get; internal set; }
	}
}
