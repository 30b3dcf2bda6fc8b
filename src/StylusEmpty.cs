/// <summary>
/// Stylus device that never has events and always reports the default state, hover exit at the
/// origin.
/// </summary>
public class StylusEmpty : IStylusDevice
{
	private StylusState empty = new StylusState();

	public void Initialize()
	{
	}

	public bool HasPendingEvent()
	{
		return false;
	}

	public StylusState GetStylusState()
	{
		return empty;
	}

	public void Update()
	{
	}
}
