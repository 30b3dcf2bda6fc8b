/*
 * Runs the startup flow of the first scene. On the first valid frame it shows a loading layout
 * driven by a three-second fake progress timer, then waits for caching and iCloud sync, loads
 * ShareScene additively and places a hidden curtain in it. After that it runs one-time app setup
 * and posts a login init request. The next scene loads only once both the timer has elapsed and
 * the init response has been installed; whichever finishes second calls ChangeToNextScene. Init
 * errors either retry the login, show a popup that reloads this start scene, or log the user out.
 */
using UnityEngine;
using static DataManager;
using static Usefull;
using UnityEngine.SceneManagement;
using static DataManager.BalconomyDataManager;
using System.IO;
using File = System.IO.File;

public class ApplicationStart : MonoBehaviour
{

	public LoadingSceneLayout loadingLayoutRef = null;
	public GameObject SingletonGORef = null;
	public GameObject CallStateBridgeGORef = null;

	/// <summary>
	/// Stays true when Start finds a valid Singleton already; only Start clears it, and only a
	/// cleared flag lets Update call StartApplication.
	/// </summary>
	bool _isApplicationRestarted = true;
	/// <summary>
	/// True from issuing the ShareScene async load until Update sees it done, so the load is issued
	/// once.
	/// </summary>
	bool _bSharedSceneIsLoading = false;
	/// <summary>
	/// Once set by StartApplication for an unsupported device, Update returns at its top, so no
	/// loading, scene load or login happens.
	/// </summary>
	bool _launchNotSupportedScene = false;
	/// <summary>
	/// Set when the init request is posted; guards both StartApplication and the request so each
	/// runs at most once per instance.
	/// </summary>
	bool _loginInProgress = false;
	AsyncOperation _shareSceneLoadOperation = null;

	bool _loadingStarted = false;

	/// <summary>
	/// This flag and the next one join the timer and the init response: if the response is first
	/// this one is set, if the timer is first the next one is set, and the later event changes
	/// scene.
	/// </summary>
	private bool _profileAndBalconomyInitDone = false;
	private bool _overrideSceneChange = false;

	/// <summary>
	/// Feeds the loading bar as TimeFromStart / TimeToCount, e.g. 1.5 s of 3.0 s fills it to 0.5.
	/// </summary>
	Timer fakeProgress = new Timer();

	void Start()
	{

		// Only the first launch creates the singleton and call-state objects; a reload finds them
		// still valid.
		if(!Singleton.IsValid)
		{
			GameObject.Instantiate(SingletonGORef);
			GameObject.Instantiate(CallStateBridgeGORef);
			_isApplicationRestarted = false;
		}
	}

	public void StartApplication()
	{
		Application.targetFrameRate  = 60;
		Screen.sleepTimeout			 = 120; // 120 for user to see rejoining text when connection fails (normally iOS kills session)
		// Drops any stored URL parameters on every launch.
		PlayerPrefs.DeleteKey("urlparameters");
		

		// APPSFLYER (Install Complete) //
		AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY"); //dev appsflyer key
		AppsFlyer.setAppID("YOUR_APPSFLYER_APP_ID"); //same key for both Android and iOS
		AppsFlyer.setIsDebug(true);
		AppsFlyer.createValidateInAppListener("AppsFlyerTrackerCallbacks", "onInAppBillingSuccess", "onInAppBillingFailure");
		AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks", "didReceiveConversionData", "didReceiveConversionDataWithError");
		AppsFlyer.trackAppLaunch();
		

		// An unsupported device goes to the restart scene and never gets the debug setup.
		if(Singleton.DataViewer.DeviceData.IsThisDeviceSupported() == false)		
		{
			_launchNotSupportedScene = true;
			Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_RESTART);

		}
		else
		{
			SetupDebug();
		}



	}

	private void SetupDebug()
	{
		// The memory info overlay appears only when the setting is on; a missing setting counts as
		// off.
		if(Singleton.ApplicationSettings.GetBool(ApplicationSettingsManager.Settings.b_showMemInfo, false))
		{
			GameObject.Instantiate(Resources.Load("Prefabs/Common/debugMemInfo"));
		}
	}

	// Update is called once per frame
	void Update()
	{

		// Prevent execution after Singleton reset on LoginScene
		if (Singleton.IsValid == false)
		{
			return;
		}

		if (_launchNotSupportedScene)
		{
			return;
		}

		// Runs on the first valid frame only: shows the layout, starts the timer and blocks input
		// until login begins.
		if(_loadingStarted == false)
		{
			_loadingStarted = true;

			loadingLayoutRef.Activate(true);

			fakeProgress.Start(3.0f);
			fakeProgress.OnTimeElapsed += OnFakeProgressTimerFinish;

			Singleton.InputHandler.DisableInput();

		}

		// The timer already runs during these waits, but the bar is not redrawn until caching is
		// ready and sync is over.
		if(Caching.ready == false)		
		{
			return;
		}

		if (iCloudHelper.DuringSync)
		{
			return;
		}

		loadingLayoutRef.UpdateLoadingProgressBar(fakeProgress.TimeFromStart / fakeProgress.TimeToCount);

		// Each stage below returns after acting, so starting the load, finishing it and logging in
		// happen on separate frames.
		if(Singleton.ScenesManager.IsSharedSceneLoaded == false && _bSharedSceneIsLoading == false)
		{
			Singleton.BIManager.LogEvent(BIManager.GAME_LAUNCH_FLOW_BAEVENT.GAME_START);

			_shareSceneLoadOperation = SceneManager.LoadSceneAsync("ShareScene", LoadSceneMode.Additive);
			_bSharedSceneIsLoading = true;
			return;
		}

		// shared scene load complete
		if(Singleton.ScenesManager.IsSharedSceneLoaded == false  && _shareSceneLoadOperation.isDone)
		{
			// Runs once the async operation is done; setting IsSharedSceneLoaded keeps this block
			// from running again.
			_bSharedSceneIsLoading = false;
			Singleton.ScenesManager.IsSharedSceneLoaded = true;

			GameObject fade = Instantiate(Resources.Load("Prefabs/Curtains/Curtain")) as GameObject;
			fade.name = "Curtain";
			// The curtain is moved into ShareScene so it belongs to the shared scene instead of
			// the active one; it is stretched to fullscreen with a 1.01 factor and hidden at once
			// with zero duration.
			SceneManager.MoveGameObjectToScene(fade, SceneManager.GetSceneByName("ShareScene"));

			Usefull.Sprite.SetSpriteToFullscreen(fade.GetComponent<BaseControlContainer>().GetChildByName("loadingSprite").GetComponent<tk2dSprite>(), 1.01f, false);

			fade.GetComponent<BaseControl>().Hide(0.0f);
			return;
		}

		if(Singleton.ScenesManager.IsSharedSceneLoaded)
		{

			if(_loginInProgress == false && _isApplicationRestarted == false)
			{
				StartApplication();

				// StartApplication may have switched to the restart scene; login is then skipped.
				if (_launchNotSupportedScene)
				{
					return;
				}
			}

			if(_loginInProgress == false)
			{
				// UTC time is synced and input re-enabled before the init request, which sends the
				// stored name and password with an empty email.
				Singleton.TimeMachine.SynchronizeUtcTime();
				
				Singleton.InputHandler.EnableInput();
				_loginInProgress = true;

				CredentialsManager manager = Singleton.DataManager.Credentials;

				string dataJSON = LoginPasswordData.GetLoginPasswordDataJSON(manager.Name, string.Empty, manager.Password);

				Request.PostInit(dataJSON, OnInitComplete, OnInitError);
			}
		}
	}

	void ChangeToNextScene()
	{
		// ### BALETRIA ANALYTICS (Start + Game Launch) ###
		Singleton.BIManager.LogEvent(BIManager.GAME_LAUNCH_FLOW_BAEVENT.LOADING_FINISHED);

		// Switch to next scene after login from one of cases: /- internet- offline login- etc.
		Singleton.ScenesManager.ChangeToNextSceneAfterApplicationStart();
	}

	public void OnInitComplete(ServerRequest request){
		InitData initData = request.GetData<InitData>();

		// Get Saved profile data if offline mode is enabled
		if(ServerManager.workOffline_Profile){
			// With offline profile on, a non-empty saved file replaces the server user; if the
			// file is missing, the server user is written so later launches read it back. An empty
			// file leaves the server data in place.
			if(File.Exists(Application.persistentDataPath + "/offlineProfile.json")){
				string fileContents = File.ReadAllText (Application.persistentDataPath + "/offlineProfile.json");
				if(!string.IsNullOrEmpty(fileContents))
					initData.user = JsonUtility.FromJson<PlayerJSONProfile>(fileContents);
			}else{
				File.WriteAllText(Application.persistentDataPath + "/offlineProfile.json",JsonUtility.ToJson(initData.user,true));
			}
		}

		// Get Saved balconomy data if offline mode is enabled
		if(ServerManager.workOffline_Balconomy){
			if(File.Exists(Application.persistentDataPath + "/offlineBalconomy.json")){
				string fileContents = File.ReadAllText (Application.persistentDataPath + "/offlineBalconomy.json");
				if(!string.IsNullOrEmpty(fileContents))
					initData.balconomy = JsonUtility.FromJson<BalconomyDataManager.BalconomyData>(fileContents);
			}else{
				File.WriteAllText(Application.persistentDataPath + "/offlineBalconomy.json",JsonUtility.ToJson(initData.balconomy,true));
			}
		}

		// Balconomy is installed first, then the access token goes to both ServerManager and
		// ServerSetup.
		Singleton.DataManager.BalconomyManager.InstallBalconomy(initData.balconomy);
		
		Singleton.ServerManager.UserAccessToken = initData.access_token;
		ServerSetup.UserToken = initData.access_token;
		
		
		// On some cases password for current user is restored from Server
		// if there's no data from Server - use existing password for saving new credential data
		string password = Singleton.DataManager.Credentials.Password;
		// The server password is used only when it is non-empty; otherwise the stored one is saved
		// again.
		if(string.IsNullOrEmpty(initData.password) == false)
		{
			password = initData.password;
		}

		OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID", "YOUR_GOOGLE_PROJECT_NUMBER")
		.EndInit();

		// Send client id to one signal tag
		OneSignal.SendTag("UserObjectId", initData.user._id);

		// Credentials are saved before the profile is installed and the user change event is
		// raised.
		Singleton.DataManager.Credentials.SaveCloudCredentials(initData.user._id, initData.user.userId, initData.user.email, password, Singleton.DataManager.Credentials.IsSecured, string.Empty);
		Singleton.DataManager.ProfileManager.InstallProfile(initData.user, false);
		
		Singleton.ServerManager.RaiseUserChangeEvent();
		
		Singleton.DataManager.ProfileManager.JSONData.IsLogIn = true;
		
		// Load Attack History from Server
		Request.GetFightHistory(FightNotificationLogic.OnGetFightHistoryComplete);

		// If the fake timer has already finished, the scene changes here; otherwise
		// OnFakeProgressTimerFinish does it.
		_profileAndBalconomyInitDone = true;

		if(_overrideSceneChange)
		{
			ChangeToNextScene();
		}
	}

	public void OnInitError(ErrorDataJSON error)
	{
		switch(error.GetGeneralType())
		{
		case ErrorDataJSON.ErrorType.AUTH_FAILED:
			// Credentials are cleared and saved, then the retry goes through the AfterError
			// handlers, so a second AUTH_FAILED does not come back here.
			Singleton.DataManager.Credentials.ClearCredentials();
			Singleton.DataManager.Credentials.Save();
			TryLoginAgain();
			break;

		case ErrorDataJSON.ErrorType.BATTLE_ONLINE:
			// Whatever button is chosen, ResetApplication reloads the start scene.
			Singleton.GuiManager.Popups.MessagePopup.OnYesNoChoosen += ResetApplication;

			ShortCalls.ShowCustomMessage(
				Singleton.TextManager.GetText("MESSAGEPOPUPTITLE_24"),
				Singleton.TextManager.GetText("MESSAGEPOPUPMASSAGE_14"));
			break;

		case ErrorDataJSON.ErrorType.FORBIDDEN:
			// Each FORBIDDEN response schedules another attempt after one second, so retries
			// continue while the server keeps answering FORBIDDEN.
			Timer retryTimer = new Timer();
			retryTimer.OnTimeElapsed += TryLoginAgain;
			retryTimer.Start(1.0f);

			
			break;


		case ErrorDataJSON.ErrorType.VALIDATION_ERROR:			
			Debug.LogError("Wrong Application Version");
			Singleton.GuiManager.Popups.MessagePopup.OnYesNoChoosen += ResetApplication;
			ShortCalls.ShowCustomMessage(Singleton.TextManager.GetText("MESSAGEPOPUPTITLE_23"), Singleton.TextManager.GetText("MESSAGEPOPUPMASSAGE_13"));
			
			break;

		default:
			// Any other error type logs the user out.
			Singleton.ServerManager.LogoutUser(null);
			break;
		}
	}

	public void ResetApplication(bool buttonState)
	{
		// Unsubscribing first means one popup answer causes one reset.
		Singleton.GuiManager.Popups.MessagePopup.OnYesNoChoosen -= ResetApplication;

		Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_APPLICATION_START);
	}

	private void TryLoginAgain()
	{
		CredentialsManager credManager = Singleton.DataManager.Credentials;
		
		// Unlike the first request, the retry also sends the stored email.
		string dataJSON = LoginPasswordData.GetLoginPasswordDataJSON(credManager.Name, credManager.Email, credManager.Password);
				
		Request.PostInit(dataJSON, OnInitCompleteAfterError, OnInitErrorAfterError);
	}
	
	public void OnInitCompleteAfterError(ServerRequest request)
	{
		// Installs the response with the same steps and flag handling as OnInitComplete.
		InitData initData = request.GetData<InitData>();

		// Get Saved profile data if offline mode is enabled
		if(ServerManager.workOffline_Profile){
			if(File.Exists(Application.persistentDataPath + "/offlineProfile.json")){
				string fileContents = File.ReadAllText (Application.persistentDataPath + "/offlineProfile.json");
				if(!string.IsNullOrEmpty(fileContents))
					initData.user = JsonUtility.FromJson<PlayerJSONProfile>(fileContents);
			}else{
				File.WriteAllText(Application.persistentDataPath + "/offlineProfile.json",JsonUtility.ToJson(initData.user,true));
			}
		}

		// Get Saved balconomy data if offline mode is enabled
		if(ServerManager.workOffline_Balconomy){
			if(File.Exists(Application.persistentDataPath + "/offlineBalconomy.json")){
				string fileContents = File.ReadAllText (Application.persistentDataPath + "/offlineBalconomy.json");
				if(!string.IsNullOrEmpty(fileContents))
					initData.balconomy = JsonUtility.FromJson<BalconomyDataManager.BalconomyData>(fileContents);
			}else{
				File.WriteAllText(Application.persistentDataPath + "/offlineBalconomy.json",JsonUtility.ToJson(initData.balconomy,true));
			}
		}

		Singleton.DataManager.BalconomyManager.InstallBalconomy(initData.balconomy);		
		
		Singleton.ServerManager.UserAccessToken = initData.access_token;
		ServerSetup.UserToken = initData.access_token;
		
		
		// On some cases password for current user is restored from Server
		// if there's no data from Server - use existing password for saving new credential data
		string password = Singleton.DataManager.Credentials.Password;
		if(string.IsNullOrEmpty(initData.password) == false)
		{
			password = initData.password;
		}

		OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID", "YOUR_GOOGLE_PROJECT_NUMBER")
		.EndInit();
		
		// Send client id to one signal tag
		OneSignal.SendTag("UserObjectId", initData.user._id);

		Singleton.DataManager.Credentials.SaveCloudCredentials(initData.user._id, initData.user.userId, initData.user.email, password, Singleton.DataManager.Credentials.IsSecured, string.Empty);
		Singleton.DataManager.ProfileManager.InstallProfile(initData.user, false);
		
		Singleton.ServerManager.RaiseUserChangeEvent();
		
		Singleton.DataManager.ProfileManager.JSONData.IsLogIn = true;
		
		// Load Attack History from Server
		Request.GetFightHistory(FightNotificationLogic.OnGetFightHistoryComplete);

		_profileAndBalconomyInitDone = true;

		if(_overrideSceneChange)
		{
			ChangeToNextScene();
		}
	}
	
	public void OnInitErrorAfterError(ErrorDataJSON error)
	{
		switch(error.GetGeneralType())
		{
		case ErrorDataJSON.ErrorType.AUTH_FAILED:
			
			// A second AUTH_FAILED only logs, with no retry, popup or scene change.
			DebugUtils.LogError("Shouldn't get here!");			
			
			break;

		case ErrorDataJSON.ErrorType.FORBIDDEN:
			Timer retryTimer = new Timer();
			retryTimer.OnTimeElapsed += TryLoginAgain;
			retryTimer.Start(1.0f);

			break;
			
		case ErrorDataJSON.ErrorType.VALIDATION_ERROR:			
			Debug.LogError("Wrong Application Version");
			Singleton.GuiManager.Popups.MessagePopup.OnYesNoChoosen += ResetApplication;
			ShortCalls.ShowCustomMessage(Singleton.TextManager.GetText("MESSAGEPOPUPTITLE_23"), Singleton.TextManager.GetText("MESSAGEPOPUPMASSAGE_13"));
			
			break;
			
		default:
			Singleton.ServerManager.LogoutUser(null);
			break;
		}
	}


	/// <summary>
	/// Called when the three-second timer elapses.
	/// </summary>
	public void OnFakeProgressTimerFinish()
	{

		if(_profileAndBalconomyInitDone)
		{
			ChangeToNextScene();
		}
		else
		{
			_overrideSceneChange = true;
		}

		// Unsubscribes so a later elapsed event cannot start a second scene change.
		fakeProgress.OnTimeElapsed -= OnFakeProgressTimerFinish;

	}

}
