// Stand-in for the deltaDNA SDK: the SDK settings that callers read and set. Plain.
namespace DeltaDNA
{
	public class Settings
	{
		public bool BackgroundEventUpload = true;
		public int BackgroundEventUploadStartDelaySeconds = 0;
		public int BackgroundEventUploadRepeatRateSeconds = 60;
	}
}
