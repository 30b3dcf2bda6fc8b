// Stand-in for the Unity engine: UnityEngine.SystemInfo. Values describe the machine running the
// program and can be set by the host or the tests.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public sealed class SystemInfo
	{
		public static string deviceModel { get; set; } = "PC";
		public static string deviceName { get; set; } = Environment.MachineName;
		public static string deviceUniqueIdentifier { get; set; } = MachineId();
		public static string operatingSystem { get; set; } = RuntimeInformation.OSDescription;
		public static int processorCount { get; set; } = Environment.ProcessorCount;
		public static int systemMemorySize { get; set; } = (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
		public static int graphicsMemorySize { get; set; } = 1024;
		public static bool supportsImageEffects { get; set; } = true;

		// Stable for a machine and user, as the engine's identifier is for a device.
		static string MachineId()
		{
			byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
			return Convert.ToHexString(hash).ToLowerInvariant();
		}
	}
}
