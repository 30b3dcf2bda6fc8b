/*
 * Shows a low-connection notice when the server manager reports one and hides it after five
 * seconds without another report. Each time the notice appears from hidden, it logs the device's
 * reachability type.
 */
using UnityEngine;

public class LowConnectionControl : BaseControlContainer
{
	public GameObject LowConnectionSprite;

	private float showTimeLeft;

	protected override void Start()
	{
		base.Start();
		Singleton.ServerManager.OnLowConnectionChange += this.OnLowConnectionActive;
		// Starts inactive until the first report.
		this.Activate(false);
	}

	protected override void Update()
	{
		base.Update();
		if (this.IsShow())
		{
			// Each new report resets the countdown to 5, so repeated reports keep the notice up;
			// once the countdown passes zero, Hide fades it out over one second.
			this.showTimeLeft -= Time.deltaTime;
			if (this.showTimeLeft < 0f)
			{
				this.Hide(1f);
			}
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Singleton.ServerManager.OnLowConnectionChange -= this.OnLowConnectionActive;
	}

	private void OnLowConnectionActive()
	{
		this.showTimeLeft = 5f;
		if (this.IsHided())
		{
			this.Show(1f);

			switch (Application.internetReachability)
			{
				case NetworkReachability.NotReachable:
					Singleton.BIManager.LogEvent(BIManager.BAD_CONNECTION_BAEVENT.BAD_CONNECTION_OCCURED, "CONNECTION_TYPE", "NO_CONNECTION");
					break;
				case NetworkReachability.ReachableViaCarrierDataNetwork:
					Singleton.BIManager.LogEvent(BIManager.BAD_CONNECTION_BAEVENT.BAD_CONNECTION_OCCURED, "CONNECTION_TYPE", "MOBILE_NET");
					break;
				case NetworkReachability.ReachableViaLocalAreaNetwork:
					Singleton.BIManager.LogEvent(BIManager.BAD_CONNECTION_BAEVENT.BAD_CONNECTION_OCCURED, "CONNECTION_TYPE", "LOCAL_NET");
					break;
			}
		}
	}
}
