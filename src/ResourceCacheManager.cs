using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class ResourceCache : MonoBehaviour
{
	public tk2dSpriteCollectionData[] LevelPlayCollections;
	public tk2dSpriteCollectionData[] LevelEditCollections;
	public tk2dSpriteCollectionData[] LevelParalaxCollections;

	public tk2dSpriteCollectionData[] MenuCollections;

	public tk2dSpriteCollectionData[] SharedCollections;
}

public class ResourceCacheManager
{
	private Dictionary<string, Object> persistentResources = new Dictionary<string, Object>();
	private Dictionary<string, Object> volatileResoruces = new Dictionary<string, Object>();

	private bool _sharedAssetsLoaded = false;
	//assets that were loaded from asset bundles and need to be freed when the level is over
	private List<Object> _volatileAssetsLoadedFromAssetBundles = new List<Object>(); 
	//assets that were loaded from asset bundles and will persist as the are shared across levels 
	private List<Object> _persistentAssetsLoadedFromAssetBundles = new List<Object>(); 
		
	public ResourceCacheManager()
	{
		IsLoadingCompleted = true;
		IsLoadingInProgress = false;
		tk2dSystem.SetExternalResourceCallback(GetTk2DResourceFromBundleCallback);
	}
	
	public IEnumerator LoadSharedAssetBundles()
	{
		//load shared bundles if they haven't been loaded yet
		if (!_sharedAssetsLoaded)
		{		
			string sharedBundlePath = Singleton.DataViewer.PrefabData.GetHDBundleNameForSharedAssets();
			
			System.Action<bool, Object[]> onLoadCompleted = (success, objects) => 
			{
				if (success)
				{
					_sharedAssetsLoaded = true;
					_persistentAssetsLoadedFromAssetBundles.AddRange(objects);
				}
			};
			yield return Singleton.Instance.StartCoroutine(LoadBundle(sharedBundlePath,BundlesDownloader.BUNDLE_VERSION, onLoadCompleted));
		}
	}
	
	public IEnumerator LoadLevelHDAssetBundles()
	{
		//load shared bundles
		yield return Singleton.Instance.StartCoroutine(LoadSharedAssetBundles());

		//load theme bundles
		string themeAssetBundle = Singleton.DataViewer.PrefabData.GetHDBundleNameForCurrrentTheme();
		string levelAssetBundle = Singleton.DataViewer.PrefabData.GetHDBundleNameForLevelAssets();
		
		System.Action<bool, Object[]> onThemeLoadCompleted = (success, objects) => 
		{
			if (success)
			{
				_volatileAssetsLoadedFromAssetBundles.AddRange(objects);
			}
		};
		yield return Singleton.Instance.StartCoroutine(LoadBundle(themeAssetBundle,BundlesDownloader.BUNDLE_VERSION, onThemeLoadCompleted));
	
	
		System.Action<bool, Object[]> onLevelLoadCompleted = (success, objects) => 
		{
			if (success)
			{
				_volatileAssetsLoadedFromAssetBundles.AddRange(objects);
			}
		};
		yield return Singleton.Instance.StartCoroutine(LoadBundle(levelAssetBundle,BundlesDownloader.BUNDLE_VERSION, onLevelLoadCompleted));
	}
	
	public IEnumerator LoadMenuHDAssetBundles()
	{
		//load shared bundles
		yield return Singleton.Instance.StartCoroutine(LoadSharedAssetBundles());

		string menuAssetBundle = Singleton.DataViewer.PrefabData.GetHDBundleNameForMenu();
		
		System.Action<bool, Object[]> onMenuLoadCompleted = (success, objects) => 
		{
			if (success)
			{
				_volatileAssetsLoadedFromAssetBundles.AddRange(objects);
			}
		};
		yield return Singleton.Instance.StartCoroutine(LoadBundle(menuAssetBundle,BundlesDownloader.BUNDLE_VERSION, onMenuLoadCompleted));
	}


	public IEnumerator LoadBundle(string bundlePath, int version, System.Action<bool, Object[]> onCompleted, string specificObject = "")
	{
		while (!Caching.ready) 
		{
			yield return new WaitForEndOfFrame();
		}
		
		bool success = false;
		Object[] loadedObjects = new Object[0];
		if (Singleton.DataViewer.Bundles.IsBundleEmbedded(bundlePath))
		{
			//Load the bundle from the stremaing assets
			string path = System.IO.Path.Combine("file://"+ Application.streamingAssetsPath, "Bundles/" + Path.GetFileName(bundlePath));
			path = System.IO.Path.Combine(Application.streamingAssetsPath, "Bundles/" + Path.GetFileName(bundlePath));
			
			#if UNITY_IPHONE
			path = "file://" + path;
			#endif
	         
			using (WWW www = new WWW(path))
			{
				yield return www;
				success = ProcessWWWResponse(www);
				if (success)
				{
					loadedObjects = GetObjectsFromWWW(www, specificObject);
				}
			}
		}
		else if (Singleton.DataViewer.Bundles.IsBundleDownloadable(bundlePath))
		{
			//Load the bundle from the caches folder 
			//caches folder are erased everytime we download a new version of the bundles
			if (Caching.IsVersionCached(bundlePath, version))
			{
				using (WWW www = WWW.LoadFromCacheOrDownload (bundlePath, version))
				{
					yield return www;
					success = ProcessWWWResponse(www);
					if (success)
					{
						loadedObjects = GetObjectsFromWWW(www, specificObject);
					}
				}
			}
		}
		
		if (onCompleted != null)
		{
			onCompleted(success, loadedObjects);
		}
	}
	
	private bool ProcessWWWResponse(WWW www)
	{
		if (www.error != null)
		{
			DebugUtils.LogWarning("Error downloading asset bundle: " + www.url + " " + www.error);
			return false;
		}
		return true;
	}
	
	private Object[] GetObjectsFromWWW(WWW www, string specificObject)
	{
		Object[] objects 	= null;
		AssetBundle bundle 	= www.assetBundle;
		if (string.IsNullOrEmpty(specificObject))
        {
        	objects 		= bundle.LoadAllAssets();
		}
		else
		{
			objects 		= new Object[]{bundle.LoadAsset(specificObject)};
		}
        bundle.Unload(false);
        return objects;
	}

	public tk2dSpriteCollectionData GetLoadedParalaxAtlasSpriteCollectionData()
	{
		foreach (var entry in volatileResoruces)
		{
			tk2dSpriteCollectionData sprite = entry.Value as tk2dSpriteCollectionData;
			if (sprite == null)
			{
				continue;
			}
			if (sprite.name.Contains("parallax"))
			{
				return sprite;
			}
		}
		
		return null;
	}
	
	public tk2dSpriteCollectionData GetLoadedGridAtlasSpriteCollectionData()
	{
		foreach (var entry in volatileResoruces)
		{
			tk2dSpriteCollectionData sprite = entry.Value as tk2dSpriteCollectionData;
			if (sprite == null)
			{
				continue;
			}
			if (sprite.name.Contains("grid"))
			{
				return sprite;
			}
		}
		
		return null;
	}
	
	public tk2dSpriteCollectionData GetLoadedObjectsAtlasSpriteCollectionData()
	{
		foreach (var entry in volatileResoruces)
		{
			tk2dSpriteCollectionData sprite = entry.Value as tk2dSpriteCollectionData;
			if (sprite == null)
			{
				continue;
			}
			if (sprite.name.Contains("objects"))
			{
				return sprite;
			}
		}
		
		return null;
	}

	public bool IsLoadingInProgress 
	{ 
		get; private set; 
	}
	public bool IsLoadingCompleted 
	{ 
		get; private set; 
	}
		
	
	private tk2dResource GetTk2DResourceFromBundleCallback(string name)
	{
		if (Application.isPlaying && Singleton.DataViewer.DeviceData.IsThisDeviceWithHDAssetsEnabled())
		{
			Object bundleElement = GetAssetFromAssetBundleByName(name);
			return bundleElement as tk2dResource; 
		}
		return null;
	}	
	
	
	public void LoadAssetsForTargetScene(ScenesManager.ESceneType sceneType)
	{
		IsLoadingInProgress = true;
		IsLoadingCompleted = false;
		
		if(sceneType == ScenesManager.ESceneType.SCENE_BATTLE)
		{
			Singleton.Instance.StartCoroutine(LoadLevelAssetsCoroutine());
		}
		else if (sceneType == ScenesManager.ESceneType.SCENE_MAIN)
		{
			Singleton.Instance.StartCoroutine(LoadMenuAssetsCoroutine());
		}
		else//SCENE_EDITOR
		{
			IsLoadingInProgress = false;
			IsLoadingCompleted = true;
		}
	}
	
	public void Initialize()
    {
    }
	
	public void OnApplicationPause(bool pause)
    {
    }
	
	public void Update()
    {
    }

	public tk2dSpriteCollectionData GetSharedCollectionData()
	{
		foreach (var entry in persistentResources)
		{
			tk2dSpriteCollectionData sprite = entry.Value as tk2dSpriteCollectionData;
			if (sprite == null)
			{
				continue;
			}
			if (sprite.name.Contains("sharedUncompressed32Bit"))
			{
				return sprite;
			}
		}
		
		return null;
	}
	
	public void FreeLoadedResources()
	{
		volatileResoruces.Clear();
		_volatileAssetsLoadedFromAssetBundles.Clear();
	}
	
	private IEnumerator LoadLevelAssetsCoroutine()
	{	
		IsLoadingInProgress = true;
		IsLoadingCompleted = false;
		
		//while bundles are still loading wait a bit before we start doing anything
		if (!Caching.ready) 
		{
			yield return new WaitForEndOfFrame();
		}
		
		//load 2048 bundles
		if (Singleton.DataViewer.DeviceData.IsThisDeviceWithHDAssetsEnabled())
		{
			yield return Singleton.Instance.StartCoroutine(LoadLevelHDAssetBundles());
		}
		
		//load 1024 atlases from resources folders
		yield return Singleton.Instance.StartCoroutine(LoadSharedAssetsCoroutine());
		ResourceCache cacheFile = Resources.Load(Singleton.DataViewer.PrefabData.GetAtlasesCacheFileForCurrentTheme(), typeof(ResourceCache)) as ResourceCache;
		yield return new WaitForEndOfFrame();
		
		for (int i = 0; i < cacheFile.LevelPlayCollections.Length; i++)
		{
			cacheFile.LevelPlayCollections[i].GetSpriteIdByName(string.Empty);
			volatileResoruces.Add(cacheFile.LevelPlayCollections[i].name, cacheFile.LevelPlayCollections[i]);
		}

		IsLoadingCompleted = true;
		IsLoadingInProgress = false;
	}
	
	private IEnumerator LoadSharedAssetsCoroutine()
	{
		if (persistentResources.Count == 0)
		{
			ResourceCache cacheFile = Resources.Load(Singleton.DataViewer.PrefabData.GetSharedAtlasesCache(), typeof(ResourceCache)) as ResourceCache;
			for (int i = 0; i < cacheFile.SharedCollections.Length; i++)
			{
			    cacheFile.SharedCollections[i].GetSpriteIdByName(string.Empty);
				persistentResources.Add(cacheFile.SharedCollections[i].name, cacheFile.SharedCollections[i]);
			}
		}
		yield return new WaitForEndOfFrame();
	}
	
	private IEnumerator LoadMenuAssetsCoroutine()
	{
		if (!Caching.ready) 
		{
			yield return new WaitForEndOfFrame();
		}
		
		if (Singleton.DataViewer.DeviceData.IsThisDeviceWithHDAssetsEnabled() && Singleton.DataViewer.Bundles.UsesAssetBundles())
		{
			yield return Singleton.Instance.StartCoroutine(LoadMenuHDAssetBundles());
		}
		
		yield return Singleton.Instance.StartCoroutine(LoadSharedAssetsCoroutine());
		ResourceCache cacheFile = Resources.Load(Singleton.DataViewer.PrefabData.GetMenuAtlasesCache(), typeof(ResourceCache)) as ResourceCache;
		
		for (int i = 0; i < cacheFile.MenuCollections.Length; i++)
		{
			cacheFile.MenuCollections[i].GetSpriteIdByName(string.Empty);
			volatileResoruces.Add(cacheFile.MenuCollections[i].name, cacheFile.MenuCollections[i]);
		}

		IsLoadingCompleted = true;
		IsLoadingInProgress = false;
	}
	
	public Object GetAssetFromAssetBundleByName(string assetName)
	{
		//try to find the resource in the sprite cache with the name being used in the resource asset path
		//there should only be 2-4 assets in here
		for (int i = 0; i < _volatileAssetsLoadedFromAssetBundles.Count; i++)
		{
			if (_volatileAssetsLoadedFromAssetBundles[i].name == Path.GetFileName(assetName))
			{
				return _volatileAssetsLoadedFromAssetBundles[i];	
			}
		}
		//try to find the resource in the sprite cache with the name being used in the resource asset path
		//there should only be 2-4 assets in here
		for (int i = 0; i < _persistentAssetsLoadedFromAssetBundles.Count; i++)
		{
			if (_persistentAssetsLoadedFromAssetBundles[i].name == Path.GetFileName(assetName))
			{
				return _persistentAssetsLoadedFromAssetBundles[i];	
			}
		}
		return null;
		
	}
	
	private string GetParalaxSpriteCollection(string parallaxName)
	{
		switch (parallaxName)
		{
		case "paxCandy01":
		case "paxCandy01Sky":
			return "theme_candy_parallax01";
			
		case "paxCandy02":
		case "paxCandy02Sky":
			return "theme_candy_parallax02";

		case "paxNightfall01":
		case "paxNightfall01Sky":
			return "theme_nightfall_parallax";
			
		case "paxNightfall02":
		case "paxNightfall02Sky":
			return "theme_nightfall_parallax02";
			
		case "paxPixel01":
		case "paxPixel01Sky":
			return "theme_pixel_parallax";
			
		case "paxPixel02":
		case "paxPixel02Sky":
			return "theme_pixel_parallax02";
			
		case "paxSmooth01":
		case "paxSmooth01Sky":
			return "theme_smooth_parallax";
			
		case "paxSmooth02":
		case "paxSmooth02Sky":
			return "theme_smooth_parallax02";
		
		case "paxShadow01":
		case "paxShadow01Sky":
			return "theme_shadow_parallax";
			
		case "paxShadow02":
		case "paxShadow02Sky":
			return "theme_shadow_parallax02";
			
		case "paxPolygon01":
		case "paxPolygon01Sky":
			return "theme_polygon_parallax01";
		}
		
		return string.Empty;
	}
}
