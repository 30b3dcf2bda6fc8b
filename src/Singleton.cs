/*
 * Unity component that builds the game's managers, exposes each through a static property, and
 * drives their lifecycle from Unity callbacks. Awake records the instance and constructs the
 * managers in a fixed order. The first Update calls the managers' Initialize methods, marks the
 * object to survive scene loads and returns; later Updates tick a subset of managers each frame.
 * FixedUpdate, LateUpdate, pause and quit are forwarded to particular managers, the last three
 * only while IsValid holds. OnDisable flags quitting and clears most references.
 */
using UnityEngine;

public class Singleton : MonoBehaviour
{
    // Fields
    private ApplicationSettingsManager _applicationSettings;
    /// <summary>
    /// Each manager has an instance field and a static mirror that the public properties read, and
    /// Create assigns both fields of every pair.
    /// </summary>
    private static ApplicationSettingsManager _applicationSettingsS = null;
    private DataManager _dataManager;
    private static DataManager _dataManagerS;
    private DataViewer _dataViewer;
    private static DataViewer _dataViewerS;
    private SiEventManager _siEventManager;
    private static SiEventManager _siEventManagerS;
    private InputHandler _inputHandler;
    private static InputHandler _inputHandlerS;
    private ErrorHandler _errorHandler;
    private static ErrorHandler _errorHandlerS;
    private TimeMachine _timeMachine;
    private static TimeMachine _timeMachineS;
    private ScenesManager _scenesManager;
    private static ScenesManager _scenesManagerS;
    private GravityManager _gravityManager;
    private static GravityManager _gravityManagerS;
    private RenderPriorityManager _renderPriorityManager;
    private static RenderPriorityManager _renderPriorityManagerS;
    private GuiManager _guiManager;
    private static GuiManager _guiManagerS;
    private ParticleManager _particleManager;
    private static ParticleManager _particleManagerS;
    private TextManager _textManager;
    private static TextManager _textManagerS;
    private BIManager _BIManager;
    private static BIManager _BIManagerS;
    private AppParameterManager _AppParameterManager;
    private static AppParameterManager _AppParameterManagerS;
    private ShoppingMall _ShoppingMall;
    private static ShoppingMall _ShoppingMallS;
    private InAppManager _InAppManager;
    private static InAppManager _InAppManagerS;
    private BonusManager _BonusManager;
    private static BonusManager _BonusManagerS;
    private ExternalUtillsManager _externalUtillsManager;
    private static ExternalUtillsManager _externalUtillsManagerS;
    private NotificationManager _notificationManager;
    private static NotificationManager _notificationManagerS;
    private AdsManager _adsManager;
    private static AdsManager _adsManagerS;
    private RateThisAppManager _rateThisAppManager;
    private static RateThisAppManager _rateThisAppManagerS;
    private AchievementManager _achievementManager;
    private static AchievementManager _achievementManagerS;
    private QualityManager _qualityManager;
	private static QualityManager _qualityManagerS;
    private ConsumableManager _consumableManager;
    private static ConsumableManager _consumableManagerS;
    private ResourceCacheManager _resourceCacheManager;
    private static ResourceCacheManager _resourceCacheManagerS;
    private RequiredDownloadsManager _requirementsDownloadManager;
    private static RequiredDownloadsManager _requirementsDownloadManagerS;
    private GameManager _gameManager;
    private static GameManager _gameManagerS;
    private BattleManager _battleManager;
    private static BattleManager _battleManagerS;
    private CameraManager _cameraManager;
    private static CameraManager _cameraManagerS;
    private CastleManager _castleManager;
    private static CastleManager _castleManagerS;
    private CatapultManager _catapultManager;
    private static CatapultManager _catapultManagerS;
    private ProjectileManager _projectileManager;
    private static ProjectileManager _projectileManagerS;
	private ResourceManager _resourceManager;
	private static ResourceManager _resourceManagerS;
	private ReplayManager _replayManager;
	private static ReplayManager _replayManagerS;
	private StoryManager _storyManager;
    private static StoryManager _storyManagerS;
    private ServerManager _serverManager;
    private static ServerManager _serverManagerS;
    private ActivityManager _activityManager;
    private static ActivityManager _activityManagerS;
    private SharedSceneManager _sharedSceneManager;
    private static SharedSceneManager _sharedSceneManagerS;
    private SocialManager _socialManager;
    private static SocialManager _socialManagerS;
	
	/// <summary>
	/// Set in Awake before any manager is built, and cleared in OnDisable.
	/// </summary>
	private static Singleton _instance;
    /// <summary>
    /// Set only in OnDisable. Nothing in this class resets it, so IsValid stays false afterwards.
    /// </summary>
    private static bool _isQuitting;
    /// <summary>
    /// This flag is static, so once the first Update has run Initialize, no later Singleton
    /// instance runs Initialize again.
    /// </summary>
    private static bool _isInitialized;

    // Properties
    #region properties

    public static ApplicationSettingsManager ApplicationSettings
    {
        // Like the other properties, this returns the static mirror. It is null before Awake runs
        // Create and null again after OnDisable clears it.
        get { return _applicationSettingsS; }
    }

    public static DataManager DataManager
    {
        get { return _dataManagerS; }
    }

    public static DataViewer DataViewer
    {
        get { return _dataViewerS; }
    }

    public static SiEventManager SiEventManager
    {
        get { return _siEventManagerS; }
    }

    public static InputHandler InputHandler
    {
        get { return _inputHandlerS; }
    }

    public static ErrorHandler ErrorHandler
    {
        get { return _errorHandlerS; }
    }

    public static TimeMachine TimeMachine
    {
        get { return _timeMachineS; }
    }

    public static ScenesManager ScenesManager
    {
        get { return _scenesManagerS; }
    }

    public static GravityManager GravityManger
    {
        get { return _gravityManagerS; }
    }

    public static RenderPriorityManager RenderPriorityManager
    {
        get { return _renderPriorityManagerS; }
    }

    public static GuiManager GuiManager
    {
        get { return _guiManagerS; }
    }

    public static ParticleManager ParticleManager
    {
        get { return _particleManagerS; }
    }

    public static TextManager TextManager
    {
        get { return _textManagerS; }
    }

    public static BIManager BIManager
    {
        get { return _BIManagerS; }
    }

    public static AppParameterManager AppParameterManager
    {
        get { return _AppParameterManagerS; }
    }

    public static ShoppingMall ShoppingMall
    {
        get { return _ShoppingMallS; }
    }

    public static InAppManager InAppManager
    {
        get { return _InAppManagerS; }
    }

    public static BonusManager BonusManager
    {
        get { return _BonusManagerS; }
    }

    public static ExternalUtillsManager ExternalUtillsManager
    {
        get { return _externalUtillsManagerS; }
    }

    public static NotificationManager NotificationManager
    {
        get { return _notificationManagerS; }
    }

    public static AdsManager AdsManager
    {
        get { return _adsManagerS; }
    }

    public static RateThisAppManager RateThisAppManager
    {
        get { return _rateThisAppManagerS; }
    }

    public static AchievementManager AchievementManager
    {
        get { return _achievementManagerS; }
    }

    public static QualityManager QualityManager
    {
        get { return _qualityManagerS; }
    }

    public static ConsumableManager ConsumableManager
    {
        get { return _consumableManagerS; }
    }
	
	public static ResourceCacheManager ResourceCacheManager
	{
		get { return _resourceCacheManagerS; }
	}
	
	public static RequiredDownloadsManager RequiredDownloadsManager
	{
		get { return _requirementsDownloadManagerS; }
	}
	
	public static GameManager GameManager
	{
		get { return _gameManagerS; }
	}
    
    public static BattleManager BattleManager
    {
        get { return _battleManagerS; }
    }

	public static CameraManager CameraManager
	{
		get { return _cameraManagerS; }
	}
	
	public static CastleManager CastleManager
	{
		get { return _castleManagerS; }
	}
    
    public static CatapultManager CatapultManager
    {
        get { return _catapultManagerS; }
    }

    public static ProjectileManager ProjectileManager
    {
        get { return _projectileManagerS; }
    }

	public static ResourceManager ResourceManager
	{
		get { return _resourceManagerS; }
	}
	
	public static ReplayManager ReplayManager
	{
		get { return _replayManagerS; }
	}

	public static StoryManager StoryManager
	{
		get { return _storyManagerS; }
	}

	public static ServerManager ServerManager
	{
		get { return _serverManagerS; }
	}
    
    public static ActivityManager ActivityManager
    {
        get { return _activityManagerS; }
    }
	
    public static SharedSceneManager SharedSceneManager
    {
        get { return _sharedSceneManagerS; }
    }

    public static SocialManager SocialManager
    {
        get { return _socialManagerS; }
    }

    public static bool IsValid
    {
        // Example: until the first Update finishes, _isInitialized is false, so this is false.
        // After OnDisable, _isQuitting is true, so it stays false.
        get { return false == _isQuitting && null != _instance && _isInitialized; }
    }

    /// <summary>
    /// Null before Awake runs and after OnDisable.
    /// </summary>
    public static Singleton Instance
    {
        get
        {
            return _instance;
        }
    }

    #endregion

    // Internal members
    #region Internal members

    void Awake()
    {
        // Set before Create, so Instance already returns this component while the managers are
        // being constructed.
        _instance = this;

        // Awake only constructs. Initialize waits for the first Update, so every manager exists
        // before any Initialize runs.
        Create();
    }
		
	void Create()
	{
		// Construction order matters wherever a constructor reads another manager through a static
		// property, because only the assignments made earlier are visible to it.
		_applicationSettings = new ApplicationSettingsManager();
		_applicationSettingsS = _applicationSettings;
		
		_qualityManager = new QualityManager();
		_qualityManagerS = _qualityManager;
		_renderPriorityManager = new RenderPriorityManager();
		_renderPriorityManagerS = _renderPriorityManager;

		// Built and published before SiEventManager, whose constructor subscribes through
		// Singleton.ScenesManager.
		_scenesManager = new ScenesManager();
		_scenesManagerS = _scenesManager;
		
		_timeMachine = new TimeMachine();
		_timeMachineS = _timeMachine;
		
		_siEventManager = new SiEventManager();
		_siEventManagerS = _siEventManager;
		
		_dataManager = new DataManager();
		_dataManagerS = _dataManager;

		_dataViewer = new DataViewer();
		_dataViewerS = _dataViewer;
		
		_inputHandler = new InputHandler();
		_inputHandlerS = _inputHandler;

		_errorHandler = new ErrorHandler();
		_errorHandlerS = _errorHandler;
		
		_gravityManager = new GravityManager();
		_gravityManagerS = _gravityManager;
		
		_guiManager = new GuiManager();
		_guiManagerS = _guiManager;

		_particleManager = new ParticleManager();
		_particleManagerS = _particleManager;
		
		_textManager = new TextManager();
		_textManagerS = _textManager;
		
		_BIManager = new BIManager();
		_BIManagerS = _BIManager;

		_AppParameterManager = new AppParameterManager();
		_AppParameterManagerS = _AppParameterManager;

		_ShoppingMall = new ShoppingMall();
		_ShoppingMallS = _ShoppingMall;

		_InAppManager = new InAppManager();
		_InAppManagerS = _InAppManager;

		_BonusManager = new BonusManager();
		_BonusManagerS = _BonusManager;

		_externalUtillsManager = new ExternalUtillsManager();
		_externalUtillsManagerS = _externalUtillsManager;
		
		_notificationManager = new NotificationManager();
		_notificationManagerS = _notificationManager;
		
		_adsManager = new AdsManager();
		_adsManagerS = _adsManager;
		
		_rateThisAppManager = new RateThisAppManager();
		_rateThisAppManagerS = _rateThisAppManager;

		_achievementManager = new AchievementManager();
		_achievementManagerS = _achievementManager;
	
		_consumableManager = new ConsumableManager();
		_consumableManagerS = _consumableManager;

		_resourceCacheManager = new ResourceCacheManager();
		_resourceCacheManagerS = _resourceCacheManager;
	
		_requirementsDownloadManager = new RequiredDownloadsManager();
		_requirementsDownloadManagerS = _requirementsDownloadManager;
		
		_gameManager = new GameManager();
		_gameManagerS = _gameManager;
		
		_battleManager = new BattleManager();
		_battleManagerS = _battleManager;

		_cameraManager = new CameraManager();
		_cameraManagerS = _cameraManager;
		
		_castleManager = new CastleManager();
		_castleManagerS = _castleManager;

		_catapultManager = new CatapultManager();
		_catapultManagerS = _catapultManager;

        _projectileManager = new ProjectileManager();
        _projectileManagerS = _projectileManager;

		_resourceManager = new ResourceManager();
		_resourceManagerS = _resourceManager;

        _storyManager = new StoryManager();
        _storyManagerS = _storyManager;

		_serverManager = new ServerManager();
		_serverManagerS = _serverManager;
		
		_replayManager = new ReplayManager();
		_replayManagerS = _replayManager;
        
        _activityManager = new ActivityManager();
        _activityManagerS = _activityManager;
        
        _sharedSceneManager = new SharedSceneManager();
        _sharedSceneManagerS = _sharedSceneManager;

        _socialManager = new SocialManager();
        _socialManagerS = _socialManager;
    }

    void Initialize()
    {
		// Not every manager built in Create is initialized here: DataViewer, SiEventManager,
		// InputHandler, GravityManager, GuiManager and AchievementManager get no call.
		_timeMachine.Initialize();
        _applicationSettings.Initialize();
        _textManager.Initialize();
        _qualityManager.Initalize();
        _resourceCacheManager.Initialize();
        _requirementsDownloadManager.Initialize();
        _renderPriorityManager.Initialize();
        _scenesManager.Initialize();
        _particleManager.Initialize();
        _AppParameterManager.Initialize();
        _BonusManager.Initialize();
        _rateThisAppManager.Initialize();
        _dataManager.Initialize();
        // ProfileManager is reached through DataManager, so it is initialized right after
        // DataManager's own Initialize.
        _dataManager.ProfileManager.Initialize();
        _ShoppingMall.Initialize();
        _InAppManager.Initialize();
        _errorHandler.Initialize();
        _adsManager.Initialize();
        _consumableManager.Initialize();

        _BIManager.Initialize();

        _externalUtillsManager.Initialize();

        //Singleton gameobject
        _gameManager.Initialize();
		_battleManager.Initialize();
		_cameraManager.Initialize();
		_castleManager.Initialize();
		_catapultManager.Initialize();
		_serverManager.Initialize();
		_projectileManager.Initialize();
		_resourceManager.Initialize();

		// story
        _storyManager.Initialize();

		// replay
		_replayManager.Initialize();
		_notificationManager.Initialize();
        _activityManager.Initialize();
        _sharedSceneManager.Initialize();
        _socialManager.Initialize();
    }

	static void HandleNotification( string message, System.Collections.Generic.Dictionary<string, object> additionalData, bool isActive )
	{   
		// Only logs a message; the three arguments are ignored.
		Debug.Log("Notification OPENED !!!");
	} 



    // Update is called once per frame
    void Update()
    {
		// On the first frame this initializes instead of updating, and the return means no manager
		// ticks until the next frame.
		if (_isInitialized == false)
		{
			Initialize();
			_isInitialized = true;
			Debug.Log("Singleton initialized");
            // Keeps this GameObject alive across scene loads; it is applied only once
            // initialization has completed.
            DontDestroyOnLoad(gameObject);
            return;
		}
        
        // TimeMachine ticks first, then SiEventManager, which removes handlers unregistered since
        // its previous call. An unregistration made later in frame N is removed at this point in
        // frame N+1 and stays inactive in between.
        _timeMachine.Update();
        _siEventManager.Update();
        _requirementsDownloadManager.Update();
        _resourceCacheManager.Update();

        // InputHandler updates before ScenesManager and the gameplay managers, and again in
        // LateUpdate, which Unity calls after every Update.
        _inputHandler.Update();

        _scenesManager.Update();
        
        _particleManager.Update();

        // The gameplay managers tick in this order. CameraManager, ResourceManager, StoryManager,
        // ReplayManager and SocialManager are not ticked here.
        _gameManager.Update();
        _battleManager.Update();
        _castleManager.Update();
        _catapultManager.Update();
        _serverManager.Update();
        _projectileManager.Update();
        _activityManager.Update();
        _sharedSceneManager.Update();
    }
    
	void FixedUpdate () 
	{
		// Unlike LateUpdate, no IsValid check guards this call. Unity may call FixedUpdate several
		// times in one frame or not at all.
		_replayManager.FixedUpdate();
	}

    void LateUpdate()
    {
		// Nothing runs until the first Update has initialized, and nothing runs after OnDisable.
		if (false == IsValid)
		{
			return;
		}

		_inputHandler.LateUpdate();
    }

    void OnApplicationPause(bool pause)
    {
        // Pause changes are not forwarded before initialization or after OnDisable.
        if (false == IsValid)
        {
            return;
        }

        // ScenesManager here is the static property, while ScenesManager.ESceneType names the
        // nested enum of the type, and C# resolves the shared name by context. Pause changes are
        // ignored while the start or restart scene is active.
        if(ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_APPLICATION_START ||
           ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_RESTART)
        {
            return;
        }

        // Forwarded in this fixed order; only these eight managers hear about pause and resume.
        _AppParameterManager.OnApplicationPause(pause);
        _scenesManager.OnApplicationPause(pause);
        _dataManager.OnApplicationPause(pause);
		_timeMachine.OnApplicationPause(pause);
		_rateThisAppManager.OnApplicationPause(pause);
		_adsManager.OnApplicationPause(pause);
		_resourceCacheManager.OnApplicationPause(pause);
		_notificationManager.OnApplicationPause(pause);
    }

    void OnApplicationQuit()
    {
        if (false == IsValid)
        {
            return;
        }

		// NotificationManager is the only manager told about quitting.
		_notificationManager.OnApplicationQuit();
    }

    void OnGUI()
    {
    }

    void OnDestroy()
    {
        // Stops the coroutines started on this MonoBehaviour.
        StopAllCoroutines();
    }

    void OnDisable()
    {
        // Set first so IsValid turns false before any reference is cleared. Unity calls OnDisable
        // both on disable and before destruction, so this also runs when the object is destroyed.
        _isQuitting = true;

        _renderPriorityManagerS = null;
        _renderPriorityManager = null;

        _applicationSettingsS = null;
        _applicationSettings = null;

        _siEventManagerS = null;
        _siEventManager = null;

        _inputHandlerS = null;
        _inputHandler = null;

        _dataManagerS = null;
        _dataManager = null;

        _dataViewerS = null;
        _dataViewer = null;

        _timeMachineS = null;
        _timeMachine = null;

        _errorHandlerS = null;
        _errorHandler = null;

        _gravityManagerS = null;
        _gravityManager = null;
    
        _guiManagerS = null;
        _guiManager = null;
        
        _particleManagerS = null;
        _particleManager = null;
        
        _textManagerS = null;
        _textManager = null;
        
        _BIManagerS = null;
        _BIManager = null;
        
        _ShoppingMallS = null;
        _ShoppingMall = null;
        
        _AppParameterManagerS = null;
        _AppParameterManager = null;
        
        _BonusManagerS = null;
        _BonusManager = null;
        
        _InAppManagerS = null;
        _InAppManager = null;
        
        _externalUtillsManagerS = null;
        _externalUtillsManager = null;
        
        _notificationManagerS = null;
        _notificationManager = null;
        
        _adsManagerS = null;
        _adsManager = null;
        
        _rateThisAppManagerS = null;
        _rateThisAppManager = null;
        
        _achievementManagerS = null;
        _achievementManager = null;
        
        _qualityManagerS = null;
        _qualityManager = null;
        
        _consumableManagerS = null;
        _consumableManager = null;

        _resourceCacheManagerS = null;
        _resourceCacheManager = null;
        
        _requirementsDownloadManagerS = null;
        _requirementsDownloadManager = null;
        
        _gameManagerS = null;
        _gameManager = null;
        
        _battleManagerS = null;
        _battleManager = null;
        
        _cameraManagerS = null;
        _cameraManager = null;
        
        _castleManagerS = null;
        _castleManager = null;
        
        _catapultManagerS = null;
        _catapultManager = null;
        
        _projectileManagerS = null;
        _projectileManager = null;
        
        _resourceManagerS = null;
        _resourceManager = null;
        
        _storyManagerS = null;
        _storyManager = null;

		_activityManagerS = null;
		_activityManager = null;

        _sharedSceneManagerS = null;
        _sharedSceneManager = null;

        // Instance becomes null last. Because _isQuitting is already true, IsValid reads false
        // throughout the clearing.
        _instance = null;
	}
	#endregion
}
