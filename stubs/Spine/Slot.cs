// Stand-in for the Spine runtime: Spine.Slot. Plain: it holds its colour's alpha (A).
namespace Spine
{
	public class Slot
	{
		public float A = 1f;
	}
}
