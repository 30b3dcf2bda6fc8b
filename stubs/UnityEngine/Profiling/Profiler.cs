// Stand-in for the Unity engine: UnityEngine.Profiling.Profiler, the memory figures the code reads.
// The heap size is the managed heap's; an object's size is a texture's pixel memory, else 0.
using System;

namespace UnityEngine.Profiling
{
	public static class Profiler
	{
		public static uint usedHeapSize { get { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); } }

		public static int GetRuntimeMemorySize(Object o)
		{
			Texture t = o as Texture;
			return t != null ? (int)Math.Min((long)t.width * t.height * 4, int.MaxValue) : 0;
		}
	}
}
