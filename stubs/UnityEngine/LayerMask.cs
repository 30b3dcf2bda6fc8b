// Stand-in for the Unity engine: UnityEngine.LayerMask. The layer table is the engine's built-in
// layers and, from 8 up, the project's layers that the code names.
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] Names = new string[32];

		static LayerMask()
		{
			Names[0] = "Default";
			Names[1] = "TransparentFX";
			Names[2] = "Ignore Raycast";
			Names[4] = "Water";
			Names[5] = "UI";
			Names[8] = "GUI_MENU";
			Names[9] = "ROOM_TILE";
			Names[10] = "ROOM_PARTS";
			Names[11] = "ROOM_DECORS";
			Names[12] = "TERRAIN";
			Names[13] = "PROJECTILE";
		}

		// -1 for a name that is not a layer, as in the engine.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			return Array.IndexOf(Names, layerName);
		}

		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < 32 ? (Names[layer] ?? string.Empty) : string.Empty;
		}
	}
}
