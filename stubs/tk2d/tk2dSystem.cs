// Stand-in for the 2D Toolkit (tk2d) library: tk2dSystem, the global settings. Plain: it keeps the
// current platform (atlas resolution, e.g. "2x") and the callback that finds resources outside
// Resources; neither is used to load anything.
using System;

public static class tk2dSystem
{
	public static string CurrentPlatform { get; set; }

	public static Func<string, tk2dResource> ExternalResourceCallback { get; private set; }

	public static void SetExternalResourceCallback(Func<string, tk2dResource> callback)
	{
		ExternalResourceCallback = callback;
	}
}
