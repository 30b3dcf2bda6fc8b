// Stand-in for the Prime31 Play Game Services plugin: where the sign-in/achievement toasts show.
namespace Prime31
{
	public enum GPGToastPlacement
	{
		BOTTOM_CENTER = 2
	}
}
