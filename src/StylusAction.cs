/// <summary>
/// Hover phases of a stylus above the screen, as the Android hover events report them.
/// </summary>
public enum StylusAction
{
	HOVER_ENTER,
	HOVER_MOVE,
	HOVER_EXIT
}
