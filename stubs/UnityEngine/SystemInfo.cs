// Stand-in for the Unity engine: UnityEngine.SystemInfo. Values describe the machine running the
// program and can be set by the host or the tests.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public sealed class SystemInfo
	{
		public static string deviceModel { get; set; } = "PC";
		public static string operatingSystem { get; set; } = RuntimeInformation.OSDescription;
		public static int systemMemorySize { get; set; } = (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
		public static bool supportsImageEffects { get; set; } = true;
	}
}
