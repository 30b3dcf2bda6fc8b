// Stand-in for the 2D Toolkit (tk2d) library: tk2dSystem, the global settings. Plain: it keeps the
// current platform (atlas resolution, e.g. "2x"); nothing is loaded outside Resources, so the
// external resource callback is not kept.
using System;

public static class tk2dSystem
{
	public static string CurrentPlatform { get; set; }

	public static void SetExternalResourceCallback(Func<string, tk2dResource> callback)
	{
	}
}
