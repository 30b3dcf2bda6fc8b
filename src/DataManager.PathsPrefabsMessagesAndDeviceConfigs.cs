/*
 * Collects several helpers nested in DataManager: a static table of resource and file paths, a
 * loader that instantiates item and room prefabs with fallbacks, the social and invite message
 * texts, and the per-device layout configuration. PathData fills every path once in its static
 * constructor. PrefabsLoader asks Singleton.DataViewer.PrefabData for paths and loads them through
 * Resources. SocialMessagesManager reads its texts from Singleton.TextManager when constructed and
 * loads invite templates only when first asked. DeviceConfigDataManager picks one configuration
 * class by device size on first use and hands it to its viewer, which holds no data until then.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public partial class DataManager
{
    /// <summary>
    /// Plain holder for one outgoing email. isHTML defaults to plain text.
    /// </summary>
    public class EmailDescription
    {
        /// <summary>
        /// The fields stay public and writable, so a description can be changed after construction;
        /// the constructor sets all four.
        /// </summary>
        public string recipient = null;
        public string subject = null;
        public string body = null;
        public bool isHTML;

        public EmailDescription(string recipient, string subject, string body, bool isHTML = false)
        {
            this.recipient = recipient;
            this.subject = subject;
            this.body = body;
            this.isHTML = isHTML;
        }
    }

    /// <summary>
    /// Paths without a leading platform folder are relative to Resources and have no extension,
    /// because Resources.Load expects that form. Paths built from persistentDataPath or
    /// temporaryCachePath are absolute file locations.
    /// </summary>
    public class PathData
    {
        /// <summary>
        /// Every property below is assigned only in the static constructor, and the private setters
        /// keep the values fixed after that.
        /// </summary>
        public static string LevelPrefabPathName { get; private set; }
        public static string LevelPrefabListFilename { get; private set; }
        public static string ParallaxPathName { get; private set; }
        public static string ThemeListFilename { get; private set; }
        public static string EmptyLevelFullPath { get; private set; }
        public static string MercurialDataFullPath { get; private set; }
        public static string MercurialDataPath { get; private set; }
        public static string ObjectPathName { get; private set; }
        public static string ObjectListFilename { get; private set; }
        public static string SoundPathName { get; private set; }
        public static string InventoryLayoutPathName { get; private set; }
        public static string BrushPathName { get; private set; }
        public static string BrushListFilename { get; private set; }
        public static string ItemParticleColorsPathName { get; private set; }
        public static string SpriteCollectionDataPathName { get; private set; }
        public static string CreationsPathName { get; private set; }
        public static string UserCreationsPath { get; private set; }
        public static string CommunityCreationsPath { get; private set; }
        public static string StoryCreationsPath { get; private set; }
        /// <summary>
        /// Each Ecr property repeats its neighbour's folder and file name, with the .ecr extension
        /// in place of .xml.
        /// </summary>
        public static string CommunityCacheDataFile { get; private set; }
        public static string CommunityCacheDataFileEcr { get; private set; }
        public static string WhatsNewMetaPath { get; private set; }
        public static string WhatsNewMetaFileName { get; private set; }
        public static string WhatsNewFileServerPath { get; private set; }
        public static string StreamingCreationsPath { get; private set; }
        public static string BlobContainerName { get; private set; }
        public static string LogsPathName { get; private set; }
        public static string MissingThumbnailPathName { get; private set; }
        public static string MissingObjectPathName { get; private set; }
        public static string CrossObjectPathName { get; private set; }
        public static string ProfilePath { get; private set; }
        public static string ReplayPath { get; private set; }
        public static string ReplayDataFilePath { get; private set; }
        public static string TemporaryPath { get; private set; }
        public static string TemporaryDataFilePath { get; private set; }
        public static string TemporaryDataFilePathEcr { get; private set; }
        public static string TemporaryDataCopyFilePath { get; private set; }
        public static string TemporaryDataCopyFilePathEcr { get; private set; }
        public static string TemporaryDataBuildInFilePath { get; private set; }
        public static string ApplicationSettingsPath { get; private set; }
        public static string ApplicationSettingsFilePath { get; private set; }
        public static string ApplicationSettingsDefaultFilePath { get; private set; }
        public static string InviteMessageTemplatesBuiltinResource { get; private set; }
        public static string CredentialsDataFile { get; private set; }
        public static string CredentialsDataFileEcr { get; private set; }
        public static string CredentialsDataFileCopy { get; private set; }
        public static string CredentialsDataFileCopyEcr { get; private set; }

        public static string InviteAppleAppstoreCreateriaLinkSMS { get; private set; }
        public static string InviteAppleAppstoreCreateriaLinkMail { get; private set; }
        public static string ShareAppLink { get; private set; }
        public static string ShareAppHashTag { get; private set; }

        public static string CommonPlayPath { get; private set; }
        public static string CommonEditPath { get; private set; }
        public static string GUIParticlePath { get; private set; }
        public static string PopupsPath { get; private set; }
        public static string PagesPath { get; private set; }
        public static string PrefabDataFile { get; private set; }
        public static string CommunityServerCachePath { get; private set; }
        public static string CampaignsCreationsPath { get; private set; }
        public static string SharedTextureCachePath { get; private set; }
        public static string BundleConfigXMLPath { get; private set; }
        public static string NotificationCachePath { get; private set; }

        /// <summary>
        /// Runs once, on the first access to any member. The Application path properties must be
        /// readable at that moment.
        /// </summary>
        static PathData()
        {
            LevelPrefabPathName = "XML/LevelPrefabs/";
            LevelPrefabListFilename = "levelPrefabs";
            ParallaxPathName = "XML/Parallaxes/";
            ThemeListFilename = "themes";
            EmptyLevelFullPath = "XML/LevelPrefabs/empty";
            // Holds the same Mercurial file in two forms: an absolute path under
            // Application.dataPath that includes the Resources folder and the .txt extension, and
            // the Resources.Load form on the next line without either.
            MercurialDataFullPath = Application.dataPath + "/Resources/XML/Mercurial/Mercurial.txt";
            MercurialDataPath = "XML/Mercurial/Mercurial";

            ObjectPathName = "XML/Objects/";
            ObjectListFilename = "objects";
            SoundPathName = "XML/Sounds/sounds";
            InventoryLayoutPathName = "XML/GUI/inventoryLayout";

            BrushPathName = "XML/GridTerrain/";
            BrushListFilename = "gridTerrainBrushes";

            ItemParticleColorsPathName = "XML/ItemParticles/";
            SpriteCollectionDataPathName = "SpriteCollectionData/";

            // User and story creations are subfolders of this folder under persistentDataPath.
            CreationsPathName = Application.persistentDataPath + "/Creations";
            UserCreationsPath = CreationsPathName + "/User";
            // Community data sits in the cache folder, so the OS may delete it. User and story
            // creations sit in persistent storage.
            CommunityCreationsPath = Application.temporaryCachePath + "/Community";
            StoryCreationsPath = CreationsPathName + "/Story";
            // Both cache files live in the Community folder under temporaryCachePath, so they go
            // wherever that folder goes.
            CommunityCacheDataFile = CommunityCreationsPath + "/cacheFile.xml";
            CommunityCacheDataFileEcr = CommunityCreationsPath + "/cacheFile.ecr";
            WhatsNewMetaPath = Application.temporaryCachePath + "/WhatsNew";
            WhatsNewMetaFileName = WhatsNewMetaPath + "/whatsNewMeta.txt";
            // A remote address, unlike the local paths around it.
            WhatsNewFileServerPath = "http://cdn.game.example/economy/whatsNew.jpg";

            CampaignsCreationsPath = "BuiltInCreations";

            MissingThumbnailPathName = "Textures/Common/missingThumbnail";

            LogsPathName = Application.persistentDataPath + "/Logs";

            MissingObjectPathName = "Prefabs/Common/Objects/Edit/Advanced/missingObject";
            CrossObjectPathName = "Prefabs/Common/Objects/Edit/Advanced/cross";
            ProfilePath = Application.persistentDataPath + "/Profile";
            // Replays go under temporaryCachePath rather than persistent storage, so
            // ReplayDataFilePath is not guaranteed to survive between sessions.
            ReplayPath = Application.temporaryCachePath + "/Replays";
            ReplayDataFilePath = ReplayPath + "/replayData";
            // Shares its folder with ProfilePath, so temporary data and credentials are stored
            // side by side.
            TemporaryPath = Application.persistentDataPath + "/Profile";
            TemporaryDataFilePath = TemporaryPath + "/temporaryData.xml";
            TemporaryDataFilePathEcr = TemporaryPath + "/temporaryData.ecr";
            TemporaryDataCopyFilePath = TemporaryPath + "/temporaryDataCopy.xml";
            TemporaryDataCopyFilePathEcr = TemporaryPath + "/temporaryDataCopy.ecr";
            // Resources-relative path of the built-in copy; the paths above it are absolute files
            // in the profile folder.
            TemporaryDataBuildInFilePath = "XML/Profile/temporaryData";

            ApplicationSettingsPath = Application.persistentDataPath + "/Settings";
            ApplicationSettingsFilePath = ApplicationSettingsPath + "/applicationSettings.xml";
            // Resources-relative default used alongside the absolute settings file above.
            ApplicationSettingsDefaultFilePath = "XML/ApplicationSettings/applicationSettings";

            InviteMessageTemplatesBuiltinResource = "XML/Invites/inviteTemplates";

            // Credentials follow the same four-file pattern as the temporary data: a main file and
            // a copy, each as .xml and .ecr.
            CredentialsDataFile = ProfilePath + "/credentials.xml";
            CredentialsDataFileEcr = ProfilePath + "/credentials.ecr";
            CredentialsDataFileCopy = ProfilePath + "/credentialsCopy.xml";
            CredentialsDataFileCopyEcr = ProfilePath + "/credentialsCopy.ecr";

            CommonPlayPath = "Prefabs/Common/Objects/Play";
            CommonEditPath = "Prefabs/Common/Objects/Edit";
            PrefabDataFile = "XML/Prefabs/prefabData";
            GUIParticlePath = "Prefabs/Common/Particles";
            // PopupsPath and PagesPath end with a slash, so callers append a bare prefab name;
            // CommonPlayPath and CommonEditPath do not end with one.
            PopupsPath = "Prefabs/GUI/Popups/";
            PagesPath = "Prefabs/GUI/Pages/";

            InviteAppleAppstoreCreateriaLinkMail = "http://tinyurl.com/qbs33lg";
            InviteAppleAppstoreCreateriaLinkSMS = "http://tinyurl.com/nhd4cgn";
            ShareAppLink ="http://get.game.example";
            ShareAppHashTag = "#createrria";

            // Nested inside CommunityCreationsPath, so it also sits under temporaryCachePath.
            CommunityServerCachePath = CommunityCreationsPath + "/Cache"; 

            SharedTextureCachePath = "Prefabs/Common/Shared";
            BundleConfigXMLPath = "XML/Bundles/checksum";

            NotificationCachePath = Application.persistentDataPath + "/Notification";
        }

        /// <summary>
        /// themeName is ignored here. The result is ParallaxPathName joined with parallaxName.
        /// </summary>
        public static string GetParallaxPath(string themeName, string parallaxName)
        {
            // Example: parallaxName forest gives XML/Parallaxes/forest. Path.Combine adds no
            // separator because ParallaxPathName already ends with one.
            return Path.Combine(ParallaxPathName, parallaxName);
        }

        /// <summary>
        /// themeName is not used, and every call returns the same fixed text rather than a path
        /// under ParallaxPathName.
        /// </summary>
        public static string GetDefaultParallaxPath(string themeName)
        {
            return "null parallax - ask jsmith";
        }
    }


    /// <summary>
    /// Holds no state. Every load reads the current theme and mode from
    /// Singleton.DataViewer.PrefabData at call time, so results follow theme changes.
    /// </summary>
    public class PrefabsLoader
    {
        public PrefabsLoader()
        {
        }

        /// <summary>
        /// Lookup order: the theme folder with the relative path, then the common folder for the
        /// current mode with the relative path, then the common folder with the raw uid, and last
        /// the missing-object placeholder. The result is non-null as long as the placeholder
        /// exists.
        /// </summary>
        private UnityEngine.Object LoadItemResourceInCurrentTheme(string itemUID)
        {
            UnityEngine.Object itemResource = null;
            var relativePath = Singleton.DataViewer.PrefabData.GetRelativePrefabPath(itemUID);

            // Example: theme path T and relative path R are tried first as T/R. If that fails, C/R
            // is tried with the mode's common path C, then C/itemUID.
            var path = Singleton.DataViewer.PrefabData.GetPathForCurrentTheme() + "/" + relativePath;
            itemResource = Resources.Load(path);
            if (itemResource == null)
            {
                var commonPath = Singleton.DataViewer.PrefabData.GetCommonPathForCurrentMode() + "/" + relativePath;
                itemResource = Resources.Load(commonPath);
            }
            if (itemResource == null)
            {
                var commonPath = Singleton.DataViewer.PrefabData.GetCommonPathForCurrentMode() + "/" + itemUID;
                itemResource = Resources.Load(commonPath);
            }

            if (itemResource == null)
            {
                itemResource = Resources.Load(PathData.MissingObjectPathName);
            }

            return itemResource;
        }

        /// <summary>
        /// Falls back to the missing-object placeholder when the mode path does not load.
        /// </summary>
        private UnityEngine.Object LoadRoomResourceInCurrentThemeForMode(string roomUID, bool guiMode)
        {
            UnityEngine.Object itemResource = null;
            // guiMode is passed straight to UidToPrefabPathForCurrentMode, which decides the path.
            // Unlike item loading, no theme-folder or raw-uid fallback is tried here.
            var path = Singleton.DataViewer.PrefabData.UidToPrefabPathForCurrentMode(roomUID, guiMode);

            itemResource = Resources.Load(path);
            if (itemResource == null)
            {
                itemResource = Resources.Load(PathData.MissingObjectPathName);
            }

            return itemResource;
        }

        public GameObject InstantiateItemPrefabInCurrentTheme(string itemUID)
        {
            UnityEngine.Object itemResource = LoadItemResourceInCurrentTheme(itemUID);
            // The cast assumes the loaded asset is a GameObject, which holds for the placeholder
            // prefab path.
            return (GameObject)GameObject.Instantiate(itemResource);
        }

        public GameObject InstiantiateRoomPrefabInCurrentThemeForMode(string roomUID, bool guiMode = false)
        {
            UnityEngine.Object roomResource = LoadRoomResourceInCurrentThemeForMode(roomUID, guiMode);
            // Each call creates a new instance; this class keeps no reference to the loaded
            // resource.
            return (GameObject)GameObject.Instantiate(roomResource);
        }

        public UIThemeSpecificAssets LoadUIAssetsPrefabInCurrentTheme()
        {
            // Always returns null, so callers receive no theme assets from this method.
            return null;
        }
    }

    public partial class SocialMessagesManager
    {
        /// <summary>
        /// Null until LoadTemplates deserializes the built-in resource; the loaded data is then
        /// kept for all template getters.
        /// </summary>
        private InviteMessageTemplatesData _templateData;

        private List<string> _facebookShareSomeonesLevelMessages = new List<string>();
        private List<string> _facebookOwnerShareLevelMessages = new List<string>();
        private List<string> _facebookShareGameMessages = new List<string>();
        /// <summary>
        /// Keyed by set id. Populate adds only MSG01, so GetInviteMessageSet returns null for any
        /// other id.
        /// </summary>
        private Dictionary<InviteMessageContentSetEnum, InviteMessageSet> _inviteMessageSets = new Dictionary<InviteMessageContentSetEnum, InviteMessageSet>();
        /// <summary>
        /// The outer key is the invite type and the inner key is the message set; the value is the
        /// link GetInviteLink returns.
        /// </summary>
        private Dictionary<InviteTypeEnum, Dictionary<InviteMessageContentSetEnum, string>> _inviteMessageLinks = new Dictionary<InviteTypeEnum, Dictionary<InviteMessageContentSetEnum, string>>();

        /// <summary>
        /// Populate runs here, so Singleton.TextManager must be ready when the manager is
        /// constructed.
        /// </summary>
        public SocialMessagesManager()
        {
            Populate();
        }

        public string GetRandomShareOwnLevelMessage()
        {
            return GetRandomMessageFromList(_facebookOwnerShareLevelMessages);
        }

        public string GetRandomShareOtherLevelMessage()
        {
            return GetRandomMessageFromList(_facebookShareSomeonesLevelMessages);
        }

        public string GetRandomShareAppMessage()
        {
            return GetRandomMessageFromList(_facebookShareGameMessages);
        }

        /// <summary>
        /// Range is called with Count - 1 as the upper bound, and an empty list would make the
        /// index invalid. Populate fills all three lists before any getter can run.
        /// </summary>
        private string GetRandomMessageFromList(List<string> list)
        {
            return list[MathUtils.Random.Range(0, list.Count - 1)];
        }

        /// <summary>
        /// Texts are read once at construction, so a language change after that is not picked up by
        /// these lists.
        /// </summary>
        private void Populate()
        {
            // The three lists hold 4, 6 and 8 texts; adding a key here widens the random choice
            // without any other change.
            _facebookShareSomeonesLevelMessages.Add(Singleton.TextManager.GetText("SHARELEVEL1"));
            _facebookShareSomeonesLevelMessages.Add(Singleton.TextManager.GetText("SHARELEVEL2"));
            _facebookShareSomeonesLevelMessages.Add(Singleton.TextManager.GetText("SHARELEVEL3"));
            _facebookShareSomeonesLevelMessages.Add(Singleton.TextManager.GetText("SHARELEVEL4"));

            _facebookOwnerShareLevelMessages.Add(Singleton.TextManager.GetText("SHAREMYLEVEL1"));
            _facebookOwnerShareLevelMessages.Add(Singleton.TextManager.GetText("SHAREMYLEVEL2"));
            _facebookOwnerShareLevelMessages.Add(Singleton.TextManager.GetText("SHAREMYLEVEL3"));
            _facebookOwnerShareLevelMessages.Add(Singleton.TextManager.GetText("SHAREMYLEVEL4"));
            _facebookOwnerShareLevelMessages.Add(Singleton.TextManager.GetText("SHAREMYLEVEL5"));
            _facebookOwnerShareLevelMessages.Add(Singleton.TextManager.GetText("SHAREMYLEVEL6"));

            _facebookShareGameMessages.Add(Singleton.TextManager.GetText("SHAREAPP1"));
            _facebookShareGameMessages.Add(Singleton.TextManager.GetText("SHAREAPP2"));
            _facebookShareGameMessages.Add(Singleton.TextManager.GetText("SHAREAPP3"));
            _facebookShareGameMessages.Add(Singleton.TextManager.GetText("SHAREAPP4"));
            _facebookShareGameMessages.Add(Singleton.TextManager.GetText("SHAREAPP5"));
            _facebookShareGameMessages.Add(Singleton.TextManager.GetText("SHAREAPP6"));
            _facebookShareGameMessages.Add(Singleton.TextManager.GetText("SHAREAPP7"));
            _facebookShareGameMessages.Add(Singleton.TextManager.GetText("SHAREAPP8"));

            // Replaces the dictionary built at field initialization. Each invite type gets its own
            // inner table, keyed by message set.
            _inviteMessageLinks = new Dictionary<InviteTypeEnum, Dictionary<InviteMessageContentSetEnum, string>>();
            _inviteMessageLinks = new Dictionary<InviteTypeEnum, Dictionary<InviteMessageContentSetEnum, string>>();
            // Both invite types get an inner table before links are added, because the indexer on
            // the next lines throws KeyNotFoundException for a missing type.
            _inviteMessageLinks.Add(InviteTypeEnum.MAIL_INVITE, new Dictionary<InviteMessageContentSetEnum, string>());
            _inviteMessageLinks.Add(InviteTypeEnum.SMS_INVITE, new Dictionary<InviteMessageContentSetEnum, string>());

            // Only MSG01 has links, one per invite type; any other set makes GetInviteLink return
            // an empty string.
            _inviteMessageLinks[InviteTypeEnum.MAIL_INVITE].Add(InviteMessageContentSetEnum.MSG01, "http://invite.game.example/mail1");
            _inviteMessageLinks[InviteTypeEnum.SMS_INVITE].Add(InviteMessageContentSetEnum.MSG01, "http://invite.game.example/sms1");

            InviteMessageSet messageSet = null;
            // The eighth text is looked up with an empty key.
            messageSet = new InviteMessageSet(
                InviteMessageContentSetEnum.MSG01,
                Singleton.TextManager.GetText("INVTTITLE1"),
                Singleton.TextManager.GetText("INVTBOLDTEXT1"),
                Singleton.TextManager.GetText("INVTNORMALTEXT1"),
                Singleton.TextManager.GetText("INVTPREAPPSTORETEXT1"),
                Singleton.TextManager.GetText("INVTPOSTAPPSTORETEXT1"),
                Singleton.TextManager.GetText("INVTPREPROMOCODE1"),
                Singleton.TextManager.GetText(string.Empty));

            // Dictionary.Add throws on a duplicate id. Populate runs once per instance, from the
            // constructor, so MSG01 is added only once.
            _inviteMessageSets.Add(messageSet.Id, messageSet);
        }

        /// <summary>
        /// Returns an empty string, not null, when either the type or the set is unknown.
        /// </summary>
        public string GetInviteLink(InviteMessageContentSetEnum setId, InviteTypeEnum type)
        {
            // Both keys are checked before indexing, so missing entries never throw. Example:
            // MSG01 with SMS_INVITE returns the SMS link.
            if (_inviteMessageLinks.ContainsKey(type) && _inviteMessageLinks[type].ContainsKey(setId))
            {
                return _inviteMessageLinks[type][setId];
            }

            return string.Empty;
        }

        /// <summary>
        /// Loads the built-in templates once. Every template getter calls this first.
        /// </summary>
        public void LoadTemplates()
        {
            if (_templateData == null)
            {
                // Reads the built-in resource with NO_ENCRYPTION. If the result is null,
                // _templateData stays null and the next call tries again.
                _templateData = XMLSerializer.DeserializeFromXMLTextAsset<InviteMessageTemplatesData>(DataManager.PathData.InviteMessageTemplatesBuiltinResource, Usefull.Crypto.ECryptoKey.NO_ENCRYPTION);
            }
        }


        /// <summary>
        /// Returns null for an unknown set id.
        /// </summary>
        public InviteMessageSet GetInviteMessageSet(InviteMessageContentSetEnum setId)
        {
            InviteMessageSet messageSet = null;
            // TryGetValue leaves messageSet null when the id is missing.
            _inviteMessageSets.TryGetValue(setId, out messageSet);
            return messageSet;
        }

        public MessageTemplateDesc GetPoorMailTemplate()
        {
            LoadTemplates();

            // Returns a field of the cached data; the SMS and HTML getters below follow the same
            // pattern.
            return _templateData.PoorHtmlMailTemplate;
        }

        public MessageTemplateDesc GetSMSTemplate()
        {
            LoadTemplates();

            return _templateData.SMSTemplate;
        }

        public MessageTemplateDesc GetHtmlMailTempalte()
        {
            LoadTemplates();

            return _templateData.HtmlMailTemplate;
        }
    }

    public partial class DeviceConfigDataManager
    {
        /// <summary>
        /// Inherits the tablet defaults and overrides only the loading-curtain and button settings.
        /// </summary>
        public class ConfigPhoneBig : ConfigTablet
        {
            /// <summary>
            /// The ConfigTablet constructor runs first, so every value not set here keeps its
            /// tablet setting.
            /// </summary>
            public ConfigPhoneBig()
            {
                LoadingCurtainLogoSizeMultiplier = new Vector2(1.0f, 1.0f);
                LoadingCurtainTipSizeMultiplier = new Vector2(1.6f, 1.6f);
                LoadingCurtainTipPosition = new Vector2(0.15f, 0.28f);
                bCloseWindowButtonEnable = true;
                ProjectileButtonsContainerScale = 1.15f;
            }
        }

        /// <summary>
        /// Adds nothing to the small phone settings, so medium and small phones behave the same.
        /// </summary>
        public class ConfigPhoneMedium : ConfigPhoneSmall
        {
            public ConfigPhoneMedium()
            {
            }
        }

        public class ConfigPhoneSmall : DeviceConfigData
        {
            /// <summary>
            /// Compared with ConfigPhoneBig, the logo and tip multipliers are larger (1.5 and 1.8
            /// against 1.0 and 1.6) and the tip y is 0.33 instead of 0.28. The button scale and
            /// close button match.
            /// </summary>
            public ConfigPhoneSmall()
            {
                LoadingCurtainLogoSizeMultiplier = new Vector2(1.5f, 1.5f);
                LoadingCurtainTipSizeMultiplier = new Vector2(1.8f, 1.8f);
                LoadingCurtainTipPosition = new Vector2(0.15f, 0.33f);
                bCloseWindowButtonEnable = true;
                ProjectileButtonsContainerScale = 1.15f;
            }
        }


        /// <summary>
        /// Null until the first Data read or InitializeDeviceConfigDataManager call. Being non-null
        /// afterwards is the flag LazyLoadDeviceConfigData checks.
        /// </summary>
        private DeviceConfigData _deviceConfigRawData = null;
        /// <summary>
        /// Created with no data. LazyLoadDeviceConfigData gives it the data later, so reading
        /// Viewer before Data or InitializeDeviceConfigDataManager can show empty references.
        /// </summary>
        private DeviceConfigDataViewer _deviceConfigDataViewer = new DeviceConfigDataViewer(null);

        public DeviceConfigDataViewer Viewer
        {
            get
            {
                return _deviceConfigDataViewer;
            }
        }

        /// <summary>
        /// Every read goes through LazyLoadDeviceConfigData, so the first read picks the config and
        /// later reads return the same instance.
        /// </summary>
        public DeviceConfigData Data
        {
            get
            {
                LazyLoadDeviceConfigData();

                return _deviceConfigRawData;
            }
        }

        public DeviceConfigDataManager()
        {
        }

        /// <summary>
        /// Call this early so Viewer holds references before any code reads it.
        /// </summary>
        public void InitializeDeviceConfigDataManager()
        {
            LazyLoadDeviceConfigData();
        }

        /// <summary>
        /// The config is picked once. A later change of device size has no effect because the
        /// cached instance is kept.
        /// </summary>
        private void LazyLoadDeviceConfigData()
        {
            if (_deviceConfigRawData != null)
            {
                return;
            }

            // The raw data is stored before the viewer is refreshed, so the viewer and Data share
            // one instance.
            _deviceConfigRawData = GetDeviceConfigData();
            _deviceConfigDataViewer.RefreshReferences(_deviceConfigRawData);
        }

        private DeviceConfigData GetDeviceConfigData()
        {
            // Example: PHONE_BIG yields ConfigPhoneBig, whose constructor starts from the tablet
            // values before applying its own.
            switch (Singleton.DataViewer.DeviceData.GetDeviceSize())
            {
                case (DataViewer.DeviceDataViewer.DeviceSize.TABLET):
                    return new ConfigTablet();
                case (DataViewer.DeviceDataViewer.DeviceSize.PHONE_SMALL):
                    return new ConfigPhoneSmall();
                case (DataViewer.DeviceDataViewer.DeviceSize.PHONE_MEDIUM):
                    return new ConfigPhoneMedium();
                case (DataViewer.DeviceDataViewer.DeviceSize.PHONE_BIG):
                    return new ConfigPhoneBig();
                // Any size not listed falls back to the tablet layout.
                default:
                    return new ConfigTablet();
            }
        }
    }
}
