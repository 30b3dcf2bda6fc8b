/*
 * Drives the download of asset bundles at start-up and reports progress and completion.
 * RequiredDownloadsManager owns a list of IBaseDownloader instances, here a single
 * BundlesDownloader. Its Initialize sets each downloader's starting Status, and its polled Update
 * calls each downloader's Update, which starts the work once. The manager fires
 * OnAllDownloadsCompleted when no downloader is pending any more. BundlesDownloader runs its work
 * as coroutines on Singleton.Instance, reads the bundle list from Singleton.DataManager.Bundles
 * and uses Unity's Caching to skip bundles already stored at BUNDLE_VERSION.
 */
using UnityEngine;
using System.Collections;
using ICSharpCode.SharpZipLib.Zip;
using System.Net.Sockets;

using System;
using System.Collections.Generic;



public abstract class IBaseDownloader
{
	/// <summary>
	/// BEFORE_START and DOWNLOAD_IN_PROGRESS count as pending in
	/// RequiredDownloadsManager.IsDownloading. Both other values count as finished, so an error
	/// also ends the wait.
	/// </summary>
	public enum EStatus
    {
        BEFORE_START, DOWNLOAD_IN_PROGRESS, DOWNLOAD_SUCCESS, DOWNLOAD_ERROR,
    }
	
    public EStatus Status { get; protected set; }
	
	public abstract void Initialize();
	public abstract bool HasSomethingToDownload { get; }
    public abstract float GetProgress();
    protected abstract void StartDownload();

	/// <summary>
	/// Status is switched to DOWNLOAD_IN_PROGRESS before StartDownload is called, so repeated
	/// per-frame calls start the download only once; after that this method does nothing.
	/// </summary>
	public void Update()
    {
        if (Status == EStatus.BEFORE_START)
        {
            Status = EStatus.DOWNLOAD_IN_PROGRESS;
            StartDownload();
        }
    }
}

public class BundlesDownloader : IBaseDownloader
{
	/// <summary>
	/// Serves as the cache version passed to Caching and as the last URL segment. Raising it
	/// changes the download location and makes bundles cached under the previous number count as
	/// missing.
	/// </summary>
	public const int BUNDLE_VERSION = 9;
	private float _downloadProgress = 0;
	
	public override bool HasSomethingToDownload
	{
		get
		{
			// Returns true when any required bundle is missing, and also while Unity caching is
			// not ready, because AreBundlesInCache then answers false.
			bool isDownloadNeeded = !AreBundlesInCache();	
			return isDownloadNeeded;	
		}
	}
	
	/// <summary>
	/// Must run before the manager's first Update. With no downloadable bundles listed, Status
	/// stays at DOWNLOAD_SUCCESS with progress 1; otherwise it is set to BEFORE_START with progress
	/// 0, so Update starts the coroutine.
	/// </summary>
	public override void Initialize()
	{
		// inits bundle downloader and determines if there is something to more download or not based on bundle xml file
		Status = EStatus.DOWNLOAD_SUCCESS;
		_downloadProgress = 1.0f;
		if (Singleton.DataViewer.Bundles.UsesDownloadableBundles())
		{
			Status 				= EStatus.BEFORE_START;
			_downloadProgress 	= 0.0f;
		}
	}
	
	public override float GetProgress ()
	{
		return _downloadProgress;
	}

	protected override void StartDownload()
	{
		Singleton.Instance.StartCoroutine(BundleDownloadCoroutine());
	}
	
	private IEnumerator BundleDownloadCoroutine()
	{
		while (!Caching.ready) yield return new WaitForEndOfFrame();
		if (Singleton.DataViewer.Bundles.UsesDownloadableBundles())
		{
			Singleton.Instance.StartCoroutine(DownloadBundles());
		}
		else
		{
			DebugUtils.Log("No bundles to download present in bundlesXML file");
			Status 				= EStatus.DOWNLOAD_SUCCESS;
			_downloadProgress 	= 1.0f;
		}
	}
	
	private string GetDownloadURL()
	{
		string url;
		// A bundles host named in the application settings stands before the game's own hosts.
		string settingsHost = Singleton.ApplicationSettings.GetString(ApplicationSettingsManager.Settings.m_bundlesHost, null);
		if (!string.IsNullOrEmpty(settingsHost))
		{
			// Every URL has the form host/666/target/BUNDLE_VERSION; a settings host h on Windows
			// gives h/666/StandaloneWindows/9. AreBundlesInCache and DownloadBundles append file
			// names to this same base, so cache lookups only match if both build it identically.
			url = settingsHost + "/" + 666f + "/" + GetBuildTargetInRuntime() + "/" + BUNDLE_VERSION;
		}
		else if (ServerManager.IsThisAProductionServer())
		{
			url = "http://bundles.example/" + 666f + "/" + GetBuildTargetInRuntime() + "/" + BUNDLE_VERSION;
		}
		else
		{
			url = "http://bundles-staging.example/" + 666f + "/" + GetBuildTargetInRuntime() + "/" + BUNDLE_VERSION;
		}
		return url;
	}
	
	private bool AreBundlesInCache()
	{
		BundlesChecksumData bundlesChecksum 	= Singleton.DataManager.Bundles.Data;
		string initialPath 						= GetDownloadURL();
		
		if (!Caching.ready)
		{
			DebugUtils.LogWarning("Unity caching not ready yet");
			return false;
		}
		
		// Skips embedded bundles and, on devices without HD assets, bundles of type hd, the same
		// filters DownloadBundles applies. The first remaining bundle not cached at BUNDLE_VERSION
		// ends the scan with false.
		for (int i = 0; i < bundlesChecksum.BundlesList.Count; i++)
		{
			if (bundlesChecksum.BundlesList[i].IsEmbedded)
			{
				continue;
			}

			string bundlePath = initialPath + "/" + bundlesChecksum.BundlesList[i].File;
			
			if (!Singleton.DataViewer.DeviceData.IsThisDeviceWithHDAssetsEnabled() && bundlesChecksum.BundlesList[i].BundleType == "hd")
			{
				continue;
			}
			if (Caching.IsVersionCached(bundlePath, BUNDLE_VERSION))
			{
				continue;
			}
			else
			{
				return false;
			}
		}
		
		//if we got to the end, all bundles were present
		return true;
	}
	
	private IEnumerator DownloadBundles()
	{
		BundlesChecksumData bundlesChecksum 	= Singleton.DataManager.Bundles.Data;
		string initialPath 						= GetDownloadURL();
		float totalProgressFull 				= 0.0f;
		bool downloadFailed 					= false;
		int count = Singleton.DataViewer.Bundles.GetBundlesOfDownloadableBundles().Count;
		for (int i = 0; i < bundlesChecksum.BundlesList.Count; i++)
	    {
			string bundlePath = initialPath + "/" + bundlesChecksum.BundlesList[i].File;
			if (bundlesChecksum.BundlesList[i].IsEmbedded)
			{
				continue;
			}
			if (!Singleton.DataViewer.DeviceData.IsThisDeviceWithHDAssetsEnabled() && bundlesChecksum.BundlesList[i].BundleType == "hd")
			{
				continue;
			}
			// totalProgressFull is zero only until the first non-skipped bundle has been handled,
			// so this old-version check runs for that bundle alone. When it finds version
			// BUNDLE_VERSION - 1 cached, it clears the whole cache, not just that bundle.
			if (totalProgressFull == 0 && Caching.IsVersionCached(bundlePath, BUNDLE_VERSION - 1))
			{
				DebugUtils.Log(bundlePath + " version " + (BUNDLE_VERSION - 1) + " is cached but version " + BUNDLE_VERSION + " is required" + "\n clearing cache");
				Caching.CleanCache();
			}
			if (Caching.IsVersionCached(bundlePath, BUNDLE_VERSION))
			{
				// A bundle that is already cached is marked as used and counts as one full step of
				// progress at once.
				Caching.MarkAsUsed(bundlePath, BUNDLE_VERSION);	
				DebugUtils.Log("Bundle present: " + bundlePath + " " + BUNDLE_VERSION);
				totalProgressFull++;
				_downloadProgress = totalProgressFull/count;
			}
			else
			{	
	        	// LoadFromCacheOrDownload stores the bundle in Unity's cache under BUNDLE_VERSION;
	        	// the using block disposes the request once this bundle is handled.
	        	using (WWW www = WWW.LoadFromCacheOrDownload (bundlePath, BUNDLE_VERSION))
				{
					DebugUtils.Log("Downloading: " + bundlePath + " " + BUNDLE_VERSION);
					while(!www.isDone)
					{
						float tempProgress = totalProgressFull + www.progress;
						_downloadProgress = Mathf.Clamp01(tempProgress/count);
						yield return new WaitForEndOfFrame();
					}
					// The bundle counts as finished whether or not it failed, so progress still
					// reaches the end after errors.
					totalProgressFull++;
					_downloadProgress = Mathf.Clamp01(totalProgressFull/count);
					if (string.IsNullOrEmpty(www.error))
					{
						// Unloads the loaded bundle and its assets, so only the cached copy
						// remains for later loads.
						www.assetBundle.Unload(true);
					}
					else
					{
						// A failure only sets downloadFailed. The loop goes on with the remaining
						// bundles, and the final Status reports the error once all have been
						// tried.
						DebugUtils.Log("Bundle download error: " + bundlePath + " Error:" + www.error);
						downloadFailed = true;
					}
				}
			}
	    }
		Status 				= downloadFailed ? EStatus.DOWNLOAD_ERROR : EStatus.DOWNLOAD_SUCCESS;
		_downloadProgress 	= 1.0f;
	}
	
	public string GetBuildTargetInRuntime()
	{
		string buildTarget = string.Empty;
		// The OSX player and editor also map to the iOS target name. Any platform not listed gives
		// an empty string, which leaves an empty segment in the download URL.
		switch(Application.platform)
		{
		case RuntimePlatform.IPhonePlayer: buildTarget = "iOS"; break;
		case RuntimePlatform.WindowsPlayer: buildTarget = "StandaloneWindows"; break;
		case RuntimePlatform.OSXPlayer: buildTarget = "iOS"; break;
		case RuntimePlatform.OSXEditor: buildTarget = "iOS"; break;
		case RuntimePlatform.WindowsEditor: buildTarget = "StandaloneWindows"; break;
		default: buildTarget = string.Empty; break;
		}
		return buildTarget;
	}
}

public class RequiredDownloadsManager
{
	/// <summary>
	/// Holds the last IsDownloading value seen; Update compares against it to detect the moment
	/// downloading stops.
	/// </summary>
	private bool prevIsDownloading = false;
	
	private List<IBaseDownloader> _downloaders = new List<IBaseDownloader>() { new BundlesDownloader() };
	/// <summary>
	/// Starts as an empty delegate, so it can be invoked without a null check.
	/// </summary>
	public System.Action OnAllDownloadsCompleted = () =>
			    {
			    };
			    
	/// <summary>
	/// True while at least one downloader is in BEFORE_START or DOWNLOAD_IN_PROGRESS; an empty list
	/// counts as not downloading.
	/// </summary>
	public bool IsDownloading
	{
		get
		{
			if (_downloaders.Count == 0)
			{
				return false;
			}
			int activeDownloaders = 0;
			for (int i = 0; i < _downloaders.Count; i++)
			{
				if (_downloaders[i].Status == IBaseDownloader.EStatus.BEFORE_START || _downloaders[i].Status == IBaseDownloader.EStatus.DOWNLOAD_IN_PROGRESS)
				{
					activeDownloaders++;
				}	
			}
			
			if (activeDownloaders == 0)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
	}
	
	public void Initialize()
    {
		for (int i = 0; i < _downloaders.Count; i++)
		{
			_downloaders[i].Initialize();
		}
		
		//first download progress status
		prevIsDownloading = IsDownloading;
    }
	
	/// <summary>
	/// Averages the clamped progress of all downloaders: two at 0.5 and 1.0 give 0.75. An empty
	/// list reports 1, meaning complete.
	/// </summary>
	public float GetProgress()
	{
		if (_downloaders.Count == 0)
		{
			return 1.0f;
		}
		float downloadProgress = 0.0f;
		for (int i = 0; i < _downloaders.Count; i++)
		{
			downloadProgress += Mathf.Clamp01(_downloaders[i].GetProgress());
		}
		downloadProgress /= _downloaders.Count;
		return Mathf.Clamp01(downloadProgress);
	}
	public void Update()
    {
		if (_downloaders.Count == 0)
		{
			return;	
		}
		
		// Once prevIsDownloading is false, Update returns at once. So if Initialize found nothing
		// pending, the downloaders are never updated and OnAllDownloadsCompleted is not invoked.
		if (!prevIsDownloading)
		{
			return;
		}
		
		for (int i = 0; i < _downloaders.Count; i++)
		{
			_downloaders[i].Update();
		}
			
		//Detect that downloading has finished		
		bool currIsDownloading = IsDownloading;
		// Only a change from downloading to not downloading reaches this point, since the method
		// has already returned when prevIsDownloading was false; the callback therefore fires
		// once.
		if ( prevIsDownloading != currIsDownloading)
		{
			OnAllDownloadsCompleted();
		}
		prevIsDownloading = currIsDownloading;
    }
}
