// Stand-in for the Spine runtime: Spine.Skeleton. Plain: it holds its slots and draws nothing.
using System.Collections.Generic;

namespace Spine
{
	public class Skeleton
	{
		public List<Slot> slots = new List<Slot>();
	}
}
