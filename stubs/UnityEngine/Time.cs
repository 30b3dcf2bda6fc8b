// Stand-in for the Unity engine: UnityEngine.Time. EngineLoop.Frame advances it by the host's delta
// (scaled by timeScale); realtimeSinceStartup is the real wall clock.
using System.Diagnostics;

namespace UnityEngine
{
	public class Time
	{
		internal static double s_Time, s_UnscaledTime, s_FixedTime;
		internal static float s_DeltaTime, s_UnscaledDeltaTime;
		internal static int s_FrameCount;
		internal static bool s_InFixedStep;
		static float s_TimeScale = 1f, s_FixedDeltaTime = 0.02f;
		static Stopwatch s_Clock = Stopwatch.StartNew();

		public static float time { get { return (float)(s_InFixedStep ? s_FixedTime : s_Time); } }
		public static float deltaTime { get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; } }
		public static float unscaledTime { get { return (float)s_UnscaledTime; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
		public static float fixedDeltaTime { get { return s_FixedDeltaTime; } set { s_FixedDeltaTime = value > 0.0001f ? value : 0.0001f; } }
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value < 0f ? 0f : value; } }
		public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }
		public static int frameCount { get { return s_FrameCount; } }

		internal static void BeginFrame(float delta)
		{
			s_FrameCount++;
			s_UnscaledDeltaTime = delta;
			s_UnscaledTime += delta;
			// The scaled delta is not capped, where Unity limits deltaTime to
			// Time.maximumDeltaTime.
			s_DeltaTime = delta * s_TimeScale;
			s_Time += s_DeltaTime;
		}
	}
}
