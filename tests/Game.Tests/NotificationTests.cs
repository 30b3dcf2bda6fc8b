using Prime31;
using UnityEngine;
using Xunit;

public class NotificationTests
{
	[Fact]
	public void PauseSchedulesNotificationsAndResumeCancelsThem()
	{
		GameRun.Start();
		EngineLoop.Pause(true);
		Assert.Contains(EtceteraAndroid.StandInScheduledNotifications, n => n.secondsFromNow == 3600 && n.title == "Your castle misses you");
		EngineLoop.Pause(false);
		Assert.Empty(EtceteraAndroid.StandInScheduledNotifications);

		// Left scheduled, they are cancelled by a new run's provider from the ids saved on pause.
		EngineLoop.Pause(true);
		Assert.NotEmpty(EtceteraAndroid.StandInScheduledNotifications);
		new NotificationProviderAndroid().CancelAllLocalNotifications();
		Assert.Empty(EtceteraAndroid.StandInScheduledNotifications);
		EngineLoop.Pause(false);
	}
}
