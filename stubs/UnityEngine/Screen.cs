// Stand-in for the Unity engine: UnityEngine.Screen. Its size is set by the host or the tests.
namespace UnityEngine
{
	public sealed class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 96f;
		public static int sleepTimeout { get; set; } = -2;
	}
}
