using UnityEngine;

/// <summary>
/// Rewarded video ads. This build is linked with no ad network, so no video is ever prepared:
/// IsVideoAdAvailable stays false and asking for an ad tells the player that none is available.
/// </summary>
public class AdsManager
{
	public enum VideoAdShowResultEnum
	{
		VIDEO_AD_REWARD
	}

	public delegate void VideoAdPreparedHandler();
	public delegate void VideoAdClosedHandler(VideoAdShowResultEnum result);

	/// <summary>
	/// Raised when a video becomes ready to show, and when one closes with its result.
	/// </summary>
	public event VideoAdPreparedHandler onVideoAdPrepared = delegate { };
	public event VideoAdClosedHandler onVideoAdClosed = delegate { };

	public void Initialize()
	{
	}

	public void OnApplicationPause(bool pause)
	{
	}

	public bool IsVideoAdAvailable()
	{
		return false;
	}

	/// <summary>
	/// Returns true only when a video started, the reward coming later through onVideoAdClosed. With
	/// no ad network there is never one to start, and the player is told so.
	/// </summary>
	public bool TryToShowVideoAd()
	{
		Usefull.ShortCalls.ShowSimpleMessageText(Singleton.TextManager.GetText("VIDEOADNOTAVAILABLE"), Color.red);
		return false;
	}
}
