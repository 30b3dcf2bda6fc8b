// Stand-in for the Spine runtime: Spine.Slot. Plain: it holds its colour (R, G, B, A).
namespace Spine
{
	public class Slot
	{
		public float R = 1f;
		public float G = 1f;
		public float B = 1f;
		public float A = 1f;
	}
}
