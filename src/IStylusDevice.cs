/// <summary>
/// A source of stylus hover events: Update is polled each frame, and GetStylusState hands out the
/// latest state and clears the pending flag.
/// </summary>
public interface IStylusDevice
{
	void Initialize();

	bool HasPendingEvent();

	StylusState GetStylusState();

	void Update();
}
