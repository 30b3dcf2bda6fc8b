/*
 * Acts as the central data hub: the constructor makes sure the on-disk data folders and the
 * .nomedia marker files exist. Most sub-managers (balance, castle, profile, replay, device config,
 * social messages, temporary data) are built lazily on first property access, while bundles,
 * credentials and the prefab loader are built with the object itself. It also assembles
 * EmailDescription values for support, exception, soft-assert and account-problem mails from
 * profile, credentials, DataViewer and Unity SystemInfo data. Pausing the application flushes
 * temporary data. The nested BalconomyDataManager holds the balance data tree and a viewer that
 * answers projectile queries against it.
 */
using UnityEngine;
using static Usefull;
using static Usefull.Crypto;
using System.Collections.Generic;
using System.IO;
using static Usefull.Network;

public partial class DataManager
{
  /// <summary>
  /// Directory creation happens here, so every folder under PathData exists as soon as a
  /// DataManager is constructed, before any sub-manager touches the disk.
  /// </summary>
  public DataManager()
  {
    CreateDataDirectories();
  }

  /// <summary>
  /// Lazy getter: the first read creates the balance manager, and later reads return that same
  /// instance. Its data stays null until InstallBalconomy is called on it.
  /// </summary>
  public BalconomyDataManager BalconomyManager
  {
    get
    {
      if (_balconomyManager == null)
      {
        _balconomyManager = new BalconomyDataManager();
      }
      return _balconomyManager;
    }
  }

  /// <summary>
  /// Created on first access. Initialize reaches the castle manager through this property, so
  /// calling Initialize also creates it if nothing else has yet.
  /// </summary>
  public CastleDataManager CastleManager
  {
    get
    {
      if (_castleDataManager == null)
      {
        _castleDataManager = new CastleDataManager();
      }
      return _castleDataManager;
    }
  }

  /// <summary>
  /// Unlike the lazy properties, this returns a manager created by a field initializer together
  /// with the DataManager, so it is never null here.
  /// </summary>
  public BundlesDataManager Bundles
  {
    get { return _bundlesManager; }
  }

  public CredentialsManager Credentials
  {
    get { return _credentialsManager; }
  }

  /// <summary>
  /// The body opens with two blank lines. Each field line carries a leading "\n", and WriteLine
  /// also ends the line, so the fields are separated by blank lines. For example, "\nUserId: 42"
  /// writes an empty line followed by "UserId: 42".
  /// </summary>
  public EmailDescription GetEmailDescriptionFromOptions()
  {
    string to = "support@gamestudio.example";

    string subject = "Help!";

    StringWriter emailContent = new StringWriter();
    // Profile data is read through Singleton.DataManager rather than this instance, so it reflects
    // whichever DataManager the singleton holds. Reading ProfileManager there creates the profile
    // manager if needed.
    emailContent.WriteLine("\n\nUsername: " + Singleton.DataManager.ProfileManager.JSONData.username);
    emailContent.WriteLine("\nUserId: " + Singleton.DataManager.ProfileManager.JSONData.userId);
    emailContent.WriteLine("\nDevice: " + SystemInfo.deviceModel);

    return new EmailDescription(to, subject, emailContent.ToString(), false);
  }

  /// <summary>
  /// The subject ends with the LogType name in square brackets, for example "[Exception]". The body
  /// holds the log message, the stack trace and the build description, each followed by an extra
  /// blank line.
  /// </summary>
  public EmailDescription GetEmailDescriptionForFirstException(string logString, string stackTrace, LogType type)
  {
    string to = "programmers@gamestudio.example";
    string subject = "Createrria[" + type + "]";
    StringWriter emailContent = new StringWriter();
    emailContent.WriteLine("Error message:");
    emailContent.WriteLine(logString + "\n");
    emailContent.WriteLine(stackTrace + "\n");
    emailContent.WriteLine(Singleton.DataViewer.SystemData.GetBuildDescription());

    return new EmailDescription(to, subject, emailContent.ToString(), false);
  }

  /// <summary>
  /// Returns only a message body, with empty recipient and subject strings.
  /// </summary>
  public EmailDescription GetEmailDescriptionForSecondException()
  {
    string to = string.Empty;
    string subject = string.Empty;
    string message = "There was bug before, please restart application!";
    return new EmailDescription(to, subject, message, false);
  }

  /// <summary>
  /// Builds the body from the message plus a call-stack listing of up to iCallStackDepth method
  /// names, joined by newlines, followed by the build description.
  /// </summary>
  public EmailDescription GetEmailDescriptionForSoftAssert(object msg = null, int iCallStackDepth = 100)
  {
    string to = "programmers@gamestudio.example";
    string subject = "Createrria[SoftAssert]";
    StringWriter emailContent = new StringWriter();
    emailContent.WriteLine("Soft Assert message:");
    emailContent.WriteLine(msg + "\n");
    string sMethod = string.Empty;
    // Starting at frame 1 skips this method's own frame, so the first name listed is its caller.
    // The loop always runs iCallStackDepth times; frames past the top of the stack have no method
    // and are skipped.
    for (int i = 1;i <= iCallStackDepth;i++)
    {
      System.Diagnostics.StackFrame sf = new System.Diagnostics.StackFrame(i, true);
      if (sf == null)
      {
        continue;
      }
      if (sf.GetMethod() == null)
      {
        continue;
      }
      // The newline goes before every name except the first, so the list has no leading or
      // trailing separator. For example, callers A then B give "A\nB".
      if (string.IsNullOrEmpty(sMethod) == false)
      {
        sMethod += "\n";
      }
      sMethod += sf.GetMethod().Name;
    }
    emailContent.WriteLine(sMethod + "\n");
    emailContent.WriteLine(Singleton.DataViewer.SystemData.GetBuildDescription());
    return new EmailDescription(to, subject, emailContent.ToString(), false);
  }

  /// <summary>
  /// The given code string is placed in parentheses in the first line of the body. Username comes
  /// from Credentials rather than the profile JSON, and the device string comes from
  /// DataViewer.DeviceData.
  /// </summary>
  public EmailDescription GetEmailDescriptionForHackedScene(string obfuscatedHackCode)
  {
    string to = "help@gamesupport.example";

    string subject = "Corrupted Profile";

    StringWriter emailContent = new StringWriter();
    emailContent.WriteLine("\n\nAn error (" + obfuscatedHackCode + ") occurred.");
    emailContent.WriteLine("Username: " + Singleton.DataManager.Credentials.Name);
    // The version line prints a fixed float literal, not a value read from the build.
    emailContent.WriteLine("Createrria version: " + 666f);
    emailContent.WriteLine("Device: " + Singleton.DataViewer.DeviceData.GetDevice());
    emailContent.WriteLine("OperatingSystem: " + SystemInfo.operatingSystem);

    return new EmailDescription(to, subject, emailContent.ToString(), false);
  }

  /// <summary>
  /// Same body layout as the method above, without the error-code line.
  /// </summary>
  public EmailDescription GetEmailDescriptionForBannedAccount()
  {
    string to = "help@gamesupport.example";

    string subject = "Banned Account";

    StringWriter emailContent = new StringWriter();
    emailContent.WriteLine("\n\nUsername: " + Singleton.DataManager.Credentials.Name);
    emailContent.WriteLine("Createrria version: " + 666f);
    emailContent.WriteLine("Device: " + Singleton.DataViewer.DeviceData.GetDevice());
    emailContent.WriteLine("OperatingSystem: " + SystemInfo.operatingSystem);

    return new EmailDescription(to, subject, emailContent.ToString(), false);
  }

  /// <summary>
  /// The prefab data file is deserialized only on the first read, and every later read returns the
  /// same cached list.
  /// </summary>
  public List<UidFileRecord> PrefabList
  {
    get
    {
      if (_prefabData == null)
      {
        LazyLoadPrefabData();
      }
      return _prefabData.PrefabList;
    }
  }

  void LazyLoadPrefabData()
  {
    // Reads the prefab list from the XML text asset at PathData.PrefabDataFile without decryption.
    _prefabData = XMLSerializer.DeserializeFromXMLTextAsset<PrefabData>(PathData.PrefabDataFile, ECryptoKey.NO_ENCRYPTION);
  }

  public PrefabsLoader PrefabLoader
  {
    get { return _prefabLoader; }
  }

  /// <summary>
  /// Created lazily on first access, like the other sub-manager properties.
  /// </summary>
  public SocialMessagesManager SocialMessages
  {
    get
    {
      if (_socialMessages == null)
      {
        _socialMessages = new SocialMessagesManager();
      }
      return _socialMessages;
    }
  }

  /// <summary>
  /// Must be called explicitly after construction, because the constructor only prepares
  /// directories and does not initialize the castle manager.
  /// </summary>
  public void Initialize()
  {
    CastleManager.InitializeCastleDataManager();
  }

  private BalconomyDataManager _balconomyManager;
  private CastleDataManager _castleDataManager;
  private PrefabData _prefabData;
  private SocialMessagesManager _socialMessages;

  /// <summary>
  /// Every folder is checked before being created, so calling this again when the folders already
  /// exist changes nothing. Creation itself goes through Usefull.Directory rather than System.IO.
  /// </summary>
  void CreateDataDirectories()
  {
    if (!System.IO.Directory.Exists(PathData.CreationsPathName))
    {
      Usefull.Directory.CreateDirectory(PathData.CreationsPathName);
    }

    if (!System.IO.Directory.Exists(PathData.UserCreationsPath))
    {
      Usefull.Directory.CreateDirectory(PathData.UserCreationsPath);
    }

    if (!System.IO.Directory.Exists(PathData.CommunityCreationsPath))
    {
      Usefull.Directory.CreateDirectory(PathData.CommunityCreationsPath);
    }

    if (!System.IO.Directory.Exists(PathData.ProfilePath))
    {
      Usefull.Directory.CreateDirectory(PathData.ProfilePath);
    }
    if (!System.IO.Directory.Exists(PathData.ApplicationSettingsPath))
    {
      Usefull.Directory.CreateDirectory(PathData.ApplicationSettingsPath);
    }
    if (!System.IO.Directory.Exists(PathData.CommunityServerCachePath))
    {
      Usefull.Directory.CreateDirectory(PathData.CommunityServerCachePath);
    }

    if (!System.IO.Directory.Exists(PathData.ReplayPath))
    {
      Usefull.Directory.CreateDirectory(PathData.ReplayPath);
    }

    if (!System.IO.Directory.Exists(PathData.NotificationCachePath))
    {
      Usefull.Directory.CreateDirectory(PathData.NotificationCachePath);
    }

    //Create .nomedia to hide images from android gallery
    string path = Application.temporaryCachePath;
    // The marker file is written once in the temporary cache path and once in the persistent data
    // path, and only when it does not already exist.
    string file = System.IO.Path.Combine(path, ".nomedia");
    if (! System.IO.File.Exists(file))
    {
      // File.Create returns an open FileStream. Closing it at once releases the handle and leaves
      // an empty file on disk.
      System.IO.File.Create(file).Close();
    }
    path = Application.persistentDataPath;
    file = System.IO.Path.Combine(path, ".nomedia");
    if (! System.IO.File.Exists(file))
    {
      System.IO.File.Create(file).Close();
    }
  }

  /// <summary>
  /// Only the pause transition saves anything; resuming, with pause false, does nothing.
  /// </summary>
  public void OnApplicationPause(bool pause)
  {
    if (pause)
    {
      SaveData();
    }
  }

  /// <summary>
  /// Reading TemporaryManager creates and loads the temporary manager if no earlier access has done
  /// so, and the data is then saved straight away.
  /// </summary>
  void SaveData()
  {
    TemporaryManager.SaveImmediatelyTemporaryData();
  }

  /// <summary>
  /// Adds every name/value pair from the XML list at objectListPath into the caller's dictionary. A
  /// name repeated in the file, or a name already present in the dictionary, makes Dictionary.Add
  /// throw ArgumentException partway through, so pairs added before that point remain.
  /// </summary>
  public void LoadList(string objectListPath, Dictionary<string, string> dictionary)
  {
    UidFileArray objectList = XMLSerializer.DeserializeFromXMLTextAsset<UidFileArray>(objectListPath, ECryptoKey.NO_ENCRYPTION);
    for (int i = 0;i < objectList.Objects.Count;i++)
    {
      dictionary.Add(objectList.Objects[i].name, objectList.Objects[i].value);
    }
    objectList = null;
  }

  /// <summary>
  /// Bundles, credentials and the prefab loader are created by field initializers together with the
  /// DataManager, unlike the lazily created managers below.
  /// </summary>
  private BundlesDataManager _bundlesManager = new BundlesDataManager();

  private DeviceConfigDataManager _deviceConfigManager;

  private CredentialsManager _credentialsManager = new CredentialsManager();

  private PrefabsLoader _prefabLoader = new PrefabsLoader();

  /// <summary>
  /// The device config manager is created on first access.
  /// </summary>
  public DeviceConfigDataManager DeviceConfigManager
  {
    get
    {
      if (_deviceConfigManager == null)
      {
        _deviceConfigManager = new DeviceConfigDataManager();
      }
      return _deviceConfigManager;
    }
  }

  private ProfileDataManager _profileDataManager;

  /// <summary>
  /// The profile manager is created on first access. The email builders reach it through
  /// Singleton.DataManager.
  /// </summary>
  public ProfileDataManager ProfileManager
  {
    get
    {
      if (_profileDataManager == null)
      {
        _profileDataManager = new ProfileDataManager();
      }
      return _profileDataManager;
    }
  }

  private ReplayDataManager _replayDataManager;

  /// <summary>
  /// The replay manager is created on first access.
  /// </summary>
  public ReplayDataManager ReplayData
  {
    get
    {
      if (_replayDataManager == null)
      {
        _replayDataManager = new ReplayDataManager();
      }
      return _replayDataManager;
    }
  }

  private TemporaryDataManager _temporaryDataManager;

  /// <summary>
  /// The temporary manager is constructed and then loaded in the same first access, so callers
  /// never see it before its data is loaded.
  /// </summary>
  public TemporaryDataManager TemporaryManager
  {
    get
    {
      if (_temporaryDataManager == null)
      {
        _temporaryDataManager = new TemporaryDataManager();
        _temporaryDataManager.LazyLoadTemporaryData();
      }
      return _temporaryDataManager;
    }
  }

  public partial class BalconomyDataManager
  {
    /// <summary>
    /// Starts with an empty delegate, so raising the event never needs a null check even with no
    /// subscribers.
    /// </summary>
    public event OnBalconomyDataChangeHandler OnBalconomyDataChange = delegate (BalconomyData a) { };

    /// <summary>
    /// The order matters: the Data setter first points the viewer at the new data, so a handler
    /// that queries Viewer during OnBalconomyDataChange already sees the new values.
    /// </summary>
    public void InstallBalconomy(BalconomyData data)
    {
      Data = data;
      OnBalconomyDataChange(_balconomyRawData);
    }

    /// <summary>
    /// The same viewer instance is returned for the whole lifetime of the manager. Only the data it
    /// points at changes.
    /// </summary>
    public BalconomyDataViewer Viewer
    {
      get { return _balconomyDataViewer; }
    }
    /// <summary>
    /// Built with null data, so IsInitialized reports false until InstallBalconomy supplies data.
    /// </summary>
    BalconomyDataViewer _balconomyDataViewer = new BalconomyDataViewer(null);
    private BalconomyData _balconomyRawData;

    public BalconomyData Data
    {
      get { return _balconomyRawData; }
      // The setter is private: outside code can replace the data only through InstallBalconomy,
      // which also raises the change event.
      private set
      {
        _balconomyRawData = value;
        _balconomyDataViewer.RefreshReferences(_balconomyRawData);
      }
    }

    /// <summary>
    /// Root of the serializable balance tree. Config holds definitions and categories, Economy
    /// holds pricing curves and rates, and Balance holds per-level numbers.
    /// </summary>
    [System.Serializable]
    public class BalconomyData
    {
      public string name;
      public string version;
      public Config config;
      public Economy economy;
      public Balance balance;
    }

    [System.Serializable]
    public class Config
    {
      public BattleData battleData;
      public List<Category> costCategories;
      public List<Category> roomsCategories;
      public List<Category> projectilesCategories;
      public List<RoomDefinition> roomsDefinitions;
      public List<ProjectileDefinition> projectilesDefinitions;
      public bool showSupportButton;

      /// <summary>
      /// A new Config starts with default placeholder entries: three empty categories in each
      /// category list, four room definitions and three projectile definitions, all with null ids.
      /// </summary>
      public Config()
      {
        costCategories = new List<Category> { new Category(), new Category(), new Category() };
        roomsCategories = new List<Category> { new Category(), new Category(), new Category() };
        projectilesCategories = new List<Category> { new Category(), new Category(), new Category() };
        roomsDefinitions = new List<RoomDefinition> { new RoomDefinition(), new RoomDefinition(), new RoomDefinition(), new RoomDefinition() };
        projectilesDefinitions = new List<ProjectileDefinition> { new ProjectileDefinition(), new ProjectileDefinition(), new ProjectileDefinition() };
      }
    }

    [System.Serializable]
    public class Economy
    {
      public PowerFunctionDescription immediateFinishSettings;
      public PowerFunctionDescription exchangeGemsRateSettings;
      public PowerFunctionDescription cloudPricesCurveDesc;
      public PowerFunctionDescription rankLevelsSettings;
      public InAppCategory gemsInApps;
      public ResourceStealingRates resourceStealingRates;
      public int playerSearchCost;
      public AdsSettings adsSettings;
    }

    [System.Serializable]
    public class Balance
    {
      public List<RoomParam> roomParams;
      public List<ProjectileParam> projectileParams;
      public List<RoomLimit> roomLimits;
      public List<CatapultParam> catapultParams;
      public List<ThroneResource> throneResource;
      public List<RadarRange> radarRanges;
      public List<BossData> bossLocations;
      public LootCartParam lootCart;

      /// <summary>
      /// A new Balance starts with placeholder lists of four, four, four, three, four and one
      /// entries. radarRanges and lootCart are left null.
      /// </summary>
      public Balance()
      {
        roomParams = new List<RoomParam> { new RoomParam(), new RoomParam(), new RoomParam(), new RoomParam() };
        projectileParams = new List<ProjectileParam> { new ProjectileParam(), new ProjectileParam(), new ProjectileParam(), new ProjectileParam() };
        roomLimits = new List<RoomLimit> { new RoomLimit(), new RoomLimit(), new RoomLimit(), new RoomLimit() };
        catapultParams = new List<CatapultParam> { new CatapultParam(), new CatapultParam(), new CatapultParam() };
        throneResource = new List<ThroneResource> { new ThroneResource(), new ThroneResource(), new ThroneResource(), new ThroneResource() };
        bossLocations = new List<BossData> { new BossData() };
      }
    }

    [System.Serializable]
    public class BattleData
    {
      public float TimeBattle;
      public float TimeBeforeBattle;
    }

    [System.Serializable]
    public class Category
    {
      public string id;
      public string name;
    }

    [System.Serializable]
    public class RoomDefinition
    {
      public string id;
      public string roomCategoryId;
      public string name;
      public string buyCostCategoryId;
      public string upgradeCostCategoryId;
      public string descriptionId;
    }

    [System.Serializable]
    public class ProjectileDefinition
    {
      public string id;
      public string projectileCategoryId;
      public string name;
      public string costCategoryId;
      public string descriptionId;
      public int armoryLevelRequirement;
    }

    [System.Serializable]
    public class RoomParam
    {
      public string id;
      public List<RoomLevel> roomLevels;

      /// <summary>
      /// A new RoomParam starts with two default RoomLevel entries.
      /// </summary>
      public RoomParam()
      {
        roomLevels = new List<RoomLevel> { new RoomLevel(), new RoomLevel() };
      }
    }

    [System.Serializable]
    public class RoomLevel
    {
      public int level;
      public int costValue;
      public int constructionTime;
      public int hitpoints;
      public int damageValue;
      public int effectRange;
      public int capacity;
      public float productionRate;
      public int boostCost;

      public RoomLevel() { }

      /// <summary>
      /// Copies all nine fields one by one, so any field added to RoomLevel must also be added here
      /// or copies will leave it at its default.
      /// </summary>
      public RoomLevel(RoomLevel old)
      {
        level = old.level;
        costValue = old.costValue;
        constructionTime = old.constructionTime;
        hitpoints = old.hitpoints;
        damageValue = old.damageValue;
        effectRange = old.effectRange;
        capacity = old.capacity;
        productionRate = old.productionRate;
        boostCost = old.boostCost;
      }
    }

    [System.Serializable]
    public class ProjectileParam
    {
      public string id;
      public string category;
      public List<ProjectileLevel> projectileLevels;

      /// <summary>
      /// A new ProjectileParam starts with three default levels, all at level 0.
      /// </summary>
      public ProjectileParam()
      {
        projectileLevels = new List<ProjectileLevel> { new ProjectileLevel(), new ProjectileLevel(), new ProjectileLevel() };
      }
    }
    [System.Serializable]
    public class ProjectileLevel
    {
      public int level;
      public int costValue;
      public int constructionTime;
      public int researchCost;
      public int researchTime;
      public int laboratoryLevel;
      public int storageSpace;
      public float damageRange;
      public float damageValue;
      public float damageMultiplier;
      public float healthPoints;
      public float cooldownTime;
    }

    [System.Serializable]
    public class RoomLimit
    {
      public string roomTypeId;
      public List<ThroneRoomLevel> throneLevelList;

      /// <summary>
      /// A new RoomLimit starts with four default ThroneRoomLevel entries.
      /// </summary>
      public RoomLimit()
      {
        throneLevelList = new List<ThroneRoomLevel> { new ThroneRoomLevel(), new ThroneRoomLevel(), new ThroneRoomLevel(), new ThroneRoomLevel() };
      }
    }

    [System.Serializable]
    public class ThroneRoomLevel
    {
      public int hearthLevel;
      public int roomLimit;
      public int maxRoomLevel;
    }

    [System.Serializable]
    public class CatapultParam
    {
      public string upgradeType;
      public string costCategory;
      public List<CatapultLevel> CatapultLevels;

      /// <summary>
      /// A new CatapultParam starts with three default CatapultLevel entries.
      /// </summary>
      public CatapultParam()
      {
        CatapultLevels = new List<CatapultLevel> { new CatapultLevel(), new CatapultLevel(), new CatapultLevel() };
      }
    }

    [System.Serializable]
    public class CatapultLevel
    {
      public int level;
      public int costValue;
      public int buildTime;
      public int WorkshopLevelNeeded;
      public int Value;
    }

    [System.Serializable]
    public class ThroneResource
    {
      public int level;
      public int GOLD;
      public int MANA;
      public int DARK_MANA;
    }

    [System.Serializable]
    public class PowerFunctionDescription
    {
      /// <summary>
      /// Parameters A and B default to 1 and C defaults to 0.
      /// </summary>
      public float powerFunctionParamA = 1;
      public float powerFunctionParamB = 1;
      public float powerFunctionParamC;
    }

    [System.Serializable]
    public class InAppCategory
    {
      public string inAppCategoryType;
      public List<PriceBonusDataBase> inApps;

      /// <summary>
      /// A new InAppCategory starts with two default PriceBonusDataBase entries.
      /// </summary>
      public InAppCategory()
      {
        inApps = new List<PriceBonusDataBase> { new PriceBonusDataBase(), new PriceBonusDataBase() };
      }
    }

    [System.Serializable]
    public class ResourceStealingRates
    {
      public float thronesRoomStealingRate;
      public float storageRoomStealingRate;
      public float productionRoomStealingRate;
    }

    [System.Serializable]
    public class AdsSettings
    {
      public int adsCountLimit;
      public float adsReduceProductionTimePercent;
    }

    [System.Serializable]
    public class RadarRange
    {
      public int level;
      public int cloudRange;
      public int slotRange;
      public int refillCap;
    }

    [System.Serializable]
    public class BossData
    {
      public int bossSlotId;
      public int bossLevel;
    }

    [System.Serializable]
    public class LootCartParam
    {
      public float lootCartTimeToFill;
      public float timeToShowLootCart;
      public float tentGoldProductionRate;
      public float tentManaProductionRate;
    }

    public partial class BalconomyDataViewer
    {
      /// <summary>
      /// The viewer keeps a reference to the manager's data object, not a copy, and
      /// RefreshReferences swaps that reference when new data is installed.
      /// </summary>
      BalconomyData _balconomyRawData;

      public BalconomyDataViewer(BalconomyData balconomyRawData)
      {
        RefreshReferences(balconomyRawData);
      }

      public void RefreshReferences(BalconomyData balconomyRawData)
      {
        _balconomyRawData = balconomyRawData;
      }

      /// <summary>
      /// Reports only whether a data object has been attached. It does not check that the config or
      /// balance parts inside it are filled.
      /// </summary>
      public bool IsInitialized()
      {
        if (_balconomyRawData == null)
        {
          return false;
        }

        return true;
      }

      /// <summary>
      /// Each projectile query finds the ProjectileParam whose id matches, then the level whose
      /// level field equals the argument. The level is matched by value, not by list index, so
      /// level 2 is the entry with level == 2 wherever it sits in the list.
      /// </summary>
      public int GetProjectileProductionTime(string projectileId, int level)
      {
        ProjectileParam param = _balconomyRawData.balance.projectileParams.Find(x => x.id == projectileId);
        if (param == null)
        {
          DebugUtils.LogWarning("Projectile param for " + projectileId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
        }
        ProjectileLevel projectileLevel = param.projectileLevels.Find(x => x.level == level);
        if (projectileLevel == null)
        {
          DebugUtils.LogWarning("Projectile level" + level + " for " + projectileId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
        }
        return projectileLevel.constructionTime;
      }

      public int GetProjectileResearchTime(string projectileId, int level)
      {
        ProjectileParam param = _balconomyRawData.balance.projectileParams.Find(x => x.id == projectileId);
        if (param == null)
        {
          DebugUtils.LogWarning("Projectile param for " + projectileId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
        }
        ProjectileLevel projectileLevel = param.projectileLevels.Find(x => x.level == level);
        if (projectileLevel == null)
        {
          DebugUtils.LogWarning("Projectile level" + level + " for " + projectileId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
        }
        return projectileLevel.researchTime;
      }

      /// <summary>
      /// When the projectile id is unknown, this returns a storage space of 1 after logging a
      /// warning.
      /// </summary>
      public int GetProjectileSpaceRequirement(string projectileId, int level)
      {
        ProjectileParam param = _balconomyRawData.balance.projectileParams.Find(x => x.id == projectileId);
        if (param == null)
        {
          DebugUtils.LogWarning("Projectile param for " + projectileId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
          return 1;
        }

        ProjectileLevel projectileLevel = param.projectileLevels.Find(x => x.level == level);
        if (projectileLevel == null)
        {
          DebugUtils.LogWarning("Projectile level" + level + " for " + projectileId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
        }
        return projectileLevel.storageSpace;
      }

      /// <summary>
      /// Returns the definition's name field as stored in the config.
      /// </summary>
      public string GetProjectileName(string projectileId)
      {
        ProjectileDefinition def = _balconomyRawData.config.projectilesDefinitions.Find(x => x.id == projectileId);
        if (def == null)
        {
          DebugUtils.LogWarning("Projectile definition for " + projectileId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
        }
        return def.name;
      }

      /// <summary>
      /// Returns null after a warning when the projectile id is unknown. When the id is found but
      /// the level is not, the warning is logged and the null level is returned.
      /// </summary>
      public ProjectileLevel GetProjectileLevelData(string projectileId, int level)
      {
        ProjectileParam param = _balconomyRawData.balance.projectileParams.Find(x => x.id == projectileId);
        if (param == null)
        {
          DebugUtils.LogWarning("Projectile param for " + projectileId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
          return null;
        }

        ProjectileLevel projectileLevel = param.projectileLevels.Find(x => x.level == level);
        if (projectileLevel == null)
        {
          DebugUtils.LogWarning("Projectile level" + level + " for " + projectileId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
        }
        return projectileLevel;
      }

      /// <summary>
      /// Takes the last entry of the level list, so the result depends on list order rather than on
      /// the highest level value. Levels stored as [1,2,3] give level 3, but [3,1,2] gives level 2.
      /// </summary>
      public ProjectileLevel GetProjectileMaxLevelData(string projectileId)
      {
        ProjectileParam param = _balconomyRawData.balance.projectileParams.Find(x => x.id == projectileId);
        if (param == null)
        {
          DebugUtils.LogWarning("Projectile param for " + projectileId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
        }

        return param.projectileLevels[param.projectileLevels.Count - 1];
      }

      /// <summary>
      /// Returns the definition's descriptionId field rather than a resolved description text.
      /// </summary>
      public string GetProjectileDescriptionText(string projectileId)
      {
        ProjectileDefinition def = _balconomyRawData.config.projectilesDefinitions.Find(x => x.id == projectileId);
        if (def == null)
        {
          DebugUtils.LogWarning("Projectile definition for " + projectileId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
        }
        return def.descriptionId;
      }

      public ProjectileDefinition GetProjectileDefinition(string projectileId)
      {
        ProjectileDefinition def = _balconomyRawData.config.projectilesDefinitions.Find(x => x.id == projectileId);
        if (def == null)
        {
          DebugUtils.LogWarning("Projectile definition for " + projectileId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
        }
        return def;
      }

      /// <summary>
      /// Counts the entries in config.projectilesDefinitions, which includes any default
      /// placeholder entries the list still holds.
      /// </summary>
      public int GetProjectileTypesCount()
      {
        return _balconomyRawData.config.projectilesDefinitions.Count;
      }
    }
  }
}
