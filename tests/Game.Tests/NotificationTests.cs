using System.Linq;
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
		Assert.Contains(EtceteraAndroid.StandInScheduledNotifications, n => n.secondsFromNow == 3600 && n.title == Singleton.TextManager.GetText("COME_BACK_TITLE"));
		EngineLoop.Pause(false);
		Assert.Empty(EtceteraAndroid.StandInScheduledNotifications);
	}

	[Fact]
	public void NotificationsLeftScheduledAreCancelledByTheNextRun()
	{
		GameRun.Start();
		EngineLoop.Pause(true);
		Assert.NotEmpty(EtceteraAndroid.StandInScheduledNotifications);
		// A new run's provider reads the ids saved on pause and cancels those notifications.
		new NotificationProviderAndroid().CancelAllLocalNotifications();
		Assert.Empty(EtceteraAndroid.StandInScheduledNotifications);
		EngineLoop.Pause(false);
	}
}
