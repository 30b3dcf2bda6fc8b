/// <summary>
/// Forwards every IStylusDevice call to a StylusAndroidHover created in the constructor.
/// </summary>
public class StylusAdapter : IStylusDevice
{
	private IStylusDevice device;

	public StylusAdapter()
	{
		device = new StylusAndroidHover();
	}

	public void Initialize()
	{
		device.Initialize();
	}

	public bool HasPendingEvent()
	{
		return device.HasPendingEvent();
	}

	public StylusState GetStylusState()
	{
		return device.GetStylusState();
	}

	public void Update()
	{
		device.Update();
	}
}
