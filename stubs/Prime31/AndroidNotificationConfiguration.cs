// Stand-in for the Prime31 Etcetera plugin: the settings of one local notification.
// Plain: it holds its delay, title and id.
namespace Prime31
{
	public class AndroidNotificationConfiguration
	{
		public long secondsFromNow;
		public string title;
		// The notification's id; EtceteraAndroid.scheduleNotification sets it when it is 0.
		public int requestCode;

		public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
		{
			this.secondsFromNow = secondsFromNow;
			this.title = title;
		}
	}
}
