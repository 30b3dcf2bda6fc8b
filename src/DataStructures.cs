/*
 * Declares the types that XmlSerializer reads and writes for application settings, credentials,
 * bundle checksums, level caches, overlays, prefab lists and message templates. Attributes on each
 * member fix its XML element and attribute names. Credentials come in two shapes: a versioned
 * layout under credentialsRoot and an older flat layout under profile, so either file shape can be
 * loaded. PriceBonusData is the main type with behaviour: each constructor fills the shared price
 * fields for one kind of purchase, several by querying the balconomy viewer through
 * Singleton.DataManager, and maps currency id strings to ResourceType. Small helpers (SafeEnum,
 * ValueWrap, the color, rect and vector structs) convert between XML attributes and enum or Unity
 * values.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;


///<summary>Namespace of all serializeable data structures</summary>
public class DataStructures
{
    #region ApplicationSettingsData

    ///<summary>Root for deserializing app settings for ios or android</summary>
    [XmlRoot(Namespace = "", ElementName = "applicationSettings")]
    public class ApplicationSettingsData
    {
        /// <summary>
        /// Written as a listString wrapper whose string children carry key and value attributes.
        /// The field has no initializer, so an instance built in code holds null here until
        /// assigned.
        /// </summary>
        [XmlArray("listString")]
        [XmlArrayItem(Type = typeof (ApplicationSettingsDataTypeString), ElementName = "string")]
        public List<ApplicationSettingsDataTypeString> Strings;


        /// <summary>
        /// Same key/value layout as Strings, but the value attribute is parsed as an int, so a
        /// non-numeric value makes deserialization throw instead of skipping the entry.
        /// </summary>
        [XmlArray("listInt")]
        [XmlArrayItem(Type = typeof (ApplicationSettingsDataTypeInt), ElementName = "int")]
        public List<ApplicationSettingsDataTypeInt> Ints;


        /// <summary>
        /// XmlSerializer reads float attributes in XML number format, so a value like "1.5" parses
        /// the same whatever the device culture.
        /// </summary>
        [XmlArray("listFloat")]
        [XmlArrayItem(Type = typeof (ApplicationSettingsDataTypeFloat), ElementName = "float")]
        public List<ApplicationSettingsDataTypeFloat> Floats;
    }


    ///<summary>types for ApplicationSettingsData deserializing</summary>
    public class ApplicationSettingsDataTypeString
    {
        [XmlAttribute("key")] public string key;


        [XmlAttribute("value")] public string value;


        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create entries while reading; key
        /// and value stay null until set.
        /// </summary>
        public ApplicationSettingsDataTypeString()
        {
        }


        /// <summary>
        /// Builds an entry in code, e.g. ("lang", "en") is written as &lt;string key="lang"
        /// value="en"/&gt;.
        /// </summary>
        public ApplicationSettingsDataTypeString(string key, string value)
        {
            this.key = key;
            this.value = value;
        }
    }


    public class ApplicationSettingsDataTypeFloat
    {
        [XmlAttribute("key")] public string key;


        [XmlAttribute("value")] public float value;


        public ApplicationSettingsDataTypeFloat()
        {
        }


        public ApplicationSettingsDataTypeFloat(string key, float value)
        {
            this.key = key;
            this.value = value;
        }
    }


    public class ApplicationSettingsDataTypeInt
    {
        [XmlAttribute("key")] public string key;


        [XmlAttribute("value")] public int value;


        public ApplicationSettingsDataTypeInt()
        {
        }


        public ApplicationSettingsDataTypeInt(string key, int value)
        {
            this.key = key;
            this.value = value;
        }
    }

    #endregion

    #region CredentialsData


    ///<summary>Data holder structure for credentials</summary>
    [XmlRoot(Namespace = "", ElementName = "credentialsRoot")]
    public class CredentialsRootData
    {
        //lastest version of the data expected, for proper migration
        [XmlAttribute("version")] public float Version = 1.0f;


        /// <summary>
        /// Initialized inline, so a new root, or one read from XML without this element, still has
        /// a non-null object whose string attributes are String.Empty.
        /// </summary>
        [XmlElement("CloudCredentials")]
        public CloudCredentialsData CloudCredentials = new CloudCredentialsData();


        [XmlElement("FacebookCredentials")]
        public FacebookCredentialsData FacebookCredentials = new FacebookCredentialsData();
    }


    /// <summary>
    /// Holds the id, name and promoCode attributes; both credential kinds inherit them, so each
    /// credential element carries these three alongside its own attributes.
    /// </summary>
    public class BaseCredentialsData
    {
        /// <summary>
        /// An absent attribute leaves String.Empty here, not null.
        /// </summary>
        [XmlAttribute("id")] public String id = String.Empty;


        [XmlAttribute("name")] public String name = String.Empty;


        [XmlAttribute("promoCode")] public String promoCode = String.Empty;
    }


    public class FacebookCredentialsData : BaseCredentialsData
    {
        [XmlAttribute("useFb")] public bool useFacebook = false;


        /// <summary>
        /// Stored under the attribute name firstTimeLoginUsingFbAttempt, which differs from the
        /// field name.
        /// </summary>
        [XmlAttribute("firstTimeLoginUsingFbAttempt")]
        public bool firstTimeLogAsFacebookUser = false;
    }


    public class CloudCredentialsData : BaseCredentialsData
    {
        [XmlAttribute("isSecured")] public bool isSecured = false;


        [XmlAttribute("email")] public String email = String.Empty;


        /// <summary>
        /// The field pass is written as the attribute password.
        /// </summary>
        [XmlAttribute("password")] public String pass = String.Empty;
    }
    #endregion

    #region CredentialsData_Unversioned

    ///<summary>Root for deserialization of credentials before versioning</summary>
    [XmlRoot(Namespace = "", ElementName = "profile")]
    public class CredentialsDataRoot_Unversioned
    {
        /// <summary>
        /// Old layout: the root element profile has one cloud child, which carries every credential
        /// attribute, Facebook and cloud alike, on a single element.
        /// </summary>
        [XmlElement("cloud")]
        public CredentialsData_Unversioned Credentials = new CredentialsData_Unversioned();
    }


    ///<summary>Data holder structure for credentials</summary>
    public class CredentialsData_Unversioned
    {
        /// <summary>
        /// Attribute names match those in FacebookCredentialsData and CloudCredentialsData, so each
        /// value here maps by name onto the versioned types; promoCode and isSecured have no
        /// counterpart in this layout.
        /// </summary>
        [XmlAttribute("useFb")] public bool useFacebook = false;


        [XmlAttribute("firstTimeLoginUsingFbAttempt")]
        public bool firstTimeLogAsFacebookUser = false;


        [XmlAttribute("email")] public String email = String.Empty;


        [XmlAttribute("name")] public String name = String.Empty;


        [XmlAttribute("id")] public String id = String.Empty;


        [XmlAttribute("password")] public String pass = String.Empty;
    }

    #endregion
}


///<summary>Data holder class for bundles checksum saving up-to-date state</summary>
[XmlRoot(Namespace = "", ElementName = "bundleChecksums")]
public class BundlesChecksumData
{
    /// <summary>
    /// A bundles wrapper with one bundle element per entry, each holding file, embedded and
    /// bundleType attributes.
    /// </summary>
    [XmlArray("bundles")]
    [XmlArrayItem(Type = typeof (BundleCRCData), ElementName = "bundle")]
    public List<BundleCRCData> BundlesList;
}


public class BundleCRCData
{
    /// <summary>
    /// Public get and set auto-properties, which XmlSerializer needs to write and read them as
    /// attributes.
    /// </summary>
    [XmlAttribute("file")] public String File { get; set; }
    [XmlAttribute("embedded")] public bool IsEmbedded { get; set; }
    [XmlAttribute("bundleType")] public String BundleType { get; set; }
}


[Serializable]
public class PriceBonusDataBase
{
    #region members

    /// <summary>
    /// Identifies the priced item; the PriceBonusData constructors set it to a projectile ID, a
    /// room type name, a slot-based string or a value passed in by the caller.
    /// </summary>
    public string UID;
    public string InAppID; //id for innapbilling reference, if in app is bonus.

    public string Desc;
    public string Icon;
    public string Name;

    public int Value = 0; //gained quantity of the item, inappbilling meaningless, use it for later projectile shot etc. etc.

    #endregion
}


///<summary>Data structure holding stats about item value, rarity and prices</summary>
public class PriceBonusData : PriceBonusDataBase
{
    #region enums

    public enum PBDType
    {
        PBD_PROJECTILE, //prices in equipment store
        PBD_RESEARCH,
        PBD_EXCHANGE_GEMS_TO_GOLD, //exchanging gems for resources
        PBD_EXCHANGE_GEMS_TO_MANA,
        PBD_GEMS, //gems price in inappstore
        PBD_ROOM,
        PBD_ROOM_UPGRADE,
        PBD_BOOST,
        PBD_CATAPULT_RESEARCH,
        PBD_IMMEDIATE_FINISH_UPGRADE,
        PBD_IMMEDIATE_FINISH_PRODUCTION,
        PBD_IMMEDIATE_FINISH_RESEARCH,
        PBD_CLOUD,
        PBD_SEARCH_PLAYER
    }


    /// <summary>
    /// Explicit values 0 to 3 keep each member's number fixed if the enum is ever stored as an int.
    /// </summary>
    public enum ResourceType
    {
        GOLD = 0,
        MANA = 1, //<* type of the mana used for playing on server
        RUBY = 2, //<* type of the gems/subscription group credits
        OTHER = 3 //<* rarely used for balconomy -> exception !!!
    }

    #endregion


    #region members

    /// <summary>
    /// The amount charged, counted in ResourceTypeOfPrice units; it stays 0 when a constructor's
    /// switch falls to its default case.
    /// </summary>
    public int Price = 0;


    public ResourceType ResourceTypeOfPrice = ResourceType.GOLD;


    public ResourceType ResourceTypeOfValue = ResourceType.GOLD;


    public PBDType PriceBonusDataType = PBDType.PBD_PROJECTILE;

    #endregion


    #region c'tors

    //empty CT for serialisation
    public PriceBonusData()
    {
    }


    /// <summary>
    /// Looks up level data for ProjectileData.Level and the definition by raw projectile id.
    /// PBD_RESEARCH charges that level's researchCost; PBD_PROJECTILE multiplies the per-unit
    /// costValue by Amount, e.g. costValue 40 and Amount 3 give Price 120. Any other type logs a
    /// warning and leaves Price 0.
    /// </summary>
    public PriceBonusData(ProjectileManager.BaseProjectileData ProjectileData, PBDType priceType)
    {
        var projectileLevel =
            Singleton.DataManager.BalconomyManager.Viewer.GetProjectileLevelData(
                Singleton.ProjectileManager.GetRawProjectileID(ProjectileData.ID), ProjectileData.Level);

        var projectileDefinition =
            Singleton.DataManager.BalconomyManager.Viewer.GetProjectileDefinition(
                Singleton.ProjectileManager.GetRawProjectileID(ProjectileData.ID));

        Icon = ProjectileData.SpriteId;
        Name = ProjectileData.GetProjectileName();
        Desc = String.Empty;
        UID = ProjectileData.ID;
        InAppID = String.Empty;
        PriceBonusDataType = priceType;
        ResourceTypeOfValue = ResourceType.OTHER;
        Value = 0;

        switch (priceType)
        {
            case PBDType.PBD_RESEARCH:
                Price = projectileLevel.researchCost;
                break;
            case PBDType.PBD_PROJECTILE:
                Price = projectileLevel.costValue * ProjectileData.Amount;
                break;
            default:
                DebugUtils.LogWarning("This PriceBonusData is corrupted!");
                break;
        }

        // This runs after the switch for every priceType, including the warned default, so the
        // currency always comes from the definition's costCategoryId.
        ResourceTypeOfPrice = GetResourceTypeById(projectileDefinition.costCategoryId);
    }


    /// <summary>
    /// Resolves the room id from the type, then reads level data for roomLevel, which defaults to
    /// 1. Buying and upgrading both charge that level's costValue but read the currency from
    /// different definition fields; boosting charges boostCost, always in RUBY.
    /// </summary>
    public PriceBonusData(DataManager.CastleDataManager.CastleData.RoomType roomType, PBDType priceType, int roomLevel = 1)
    {
        var roomId = DataManager.CastleDataManager.GetRoomId(roomType);

        var roomLevelData = Singleton.DataManager.BalconomyManager.Viewer.GetRoomLevelData(roomId, roomLevel);

        Icon = String.Empty;
        Name = roomId;
        Desc = Singleton.DataManager.BalconomyManager.Viewer.GetRoomDescription(roomId);
        UID = roomType.ToString();
        InAppID = String.Empty;
        PriceBonusDataType = priceType;
        ResourceTypeOfValue = ResourceType.OTHER;
        Value = 0;

        var roomDefinition = Singleton.DataManager.BalconomyManager.Viewer.GetRoomDefinition(roomId);

        switch (priceType)
        {
            case PBDType.PBD_ROOM:
                Price = roomLevelData.costValue;
                ResourceTypeOfPrice = GetResourceTypeById(roomDefinition.buyCostCategoryId);
                break;
            case PBDType.PBD_ROOM_UPGRADE:
                // Replaces the description fetched above with a level label that has no space, so
                // roomLevel 3 gives "Level3".
                Desc = "Level" + roomLevel;
                Price = roomLevelData.costValue;
                ResourceTypeOfPrice = GetResourceTypeById(roomDefinition.upgradeCostCategoryId);
                break;
            case PBDType.PBD_BOOST:
                Price = roomLevelData.boostCost;
                ResourceTypeOfPrice = ResourceType.RUBY;
                break;
            // Price stays 0 and ResourceTypeOfPrice keeps its initializer, GOLD.
            default:
                DebugUtils.LogWarning("This PriceBonusData is corrupted!");
                break;
        }
    }


    /// <summary>
    /// The caller supplies the gem cost, which is always charged in RUBY; priceType is stored as
    /// given, without checking it.
    /// </summary>
    public PriceBonusData(int immediateFinishGemsCost, string uid, PBDType priceType)
    {
        Icon = String.Empty;
        Desc = String.Empty;
        UID = uid;
        InAppID = String.Empty;
        PriceBonusDataType = priceType;
        Name = "Immediate finish";
        ResourceTypeOfPrice = ResourceType.RUBY;
        ResourceTypeOfValue = ResourceType.OTHER;
        Price = immediateFinishGemsCost;
        Value = 0;
    }


    /// <summary>
    /// Models a gems exchange: Price is the gems spent, Value the resources gained, and
    /// ResourceTypeOfValue the resource gained.
    /// </summary>
    public PriceBonusData(int exchangedGems, string uid, int gainedResourcesAmount, ResourceType resourceGained)
    {
        Icon = String.Empty;
        Desc = String.Empty;
        UID = uid;
        InAppID = String.Empty;

        switch (resourceGained)
        {
            case ResourceType.GOLD:
                PriceBonusDataType = PBDType.PBD_EXCHANGE_GEMS_TO_GOLD;
                break;
            case ResourceType.MANA:
                PriceBonusDataType = PBDType.PBD_EXCHANGE_GEMS_TO_MANA;
                break;
            // RUBY or OTHER leaves PriceBonusDataType at its initializer, PBD_PROJECTILE, while
            // the other fields are still set below.
            default:
                break;
        }

        Name = "Exchange rubys for resource";
        ResourceTypeOfPrice = ResourceType.RUBY;
        ResourceTypeOfValue = resourceGained;
        Price = exchangedGems;
        Value = gainedResourcesAmount;
    }


    /// <summary>
    /// Copies the descriptive fields and Value from a base record and attaches no price: the
    /// currency is OTHER and Price is 0.
    /// </summary>
    public PriceBonusData(PriceBonusDataBase pdbBase, PBDType priceType, ResourceType resourceType)
    {
        Icon = pdbBase.Icon;
        Desc = pdbBase.Desc;
        UID = pdbBase.UID;
        InAppID = pdbBase.InAppID;
        Name = pdbBase.Name;
        Value = pdbBase.Value;

        PriceBonusDataType = priceType;
        ResourceTypeOfValue = resourceType;

        ResourceTypeOfPrice = ResourceType.OTHER;
        Price = 0;
    }


    /// <summary>
    /// Takes the price and currency id from the viewer for the stat type and level. UID is the
    /// fixed "catapultResearch", so every catapult upgrade shares one UID whatever the stat.
    /// </summary>
    public PriceBonusData(String catapultUpgradeStatType, int upgradeLevel)
    {
        var price = Singleton.DataManager.BalconomyManager.Viewer.GetCostOfThisUpgrade(upgradeLevel, catapultUpgradeStatType);
        var resourceId = Singleton.DataManager.BalconomyManager.Viewer.GetCostCurrencyStringOfThisUpgrade(catapultUpgradeStatType);

        Icon = String.Empty;
        Desc = String.Empty;

        UID = "catapultResearch";
        InAppID = String.Empty;
        PriceBonusDataType = PBDType.PBD_CATAPULT_RESEARCH;
        Name = "Catapult research";
        ResourceTypeOfPrice = GetResourceTypeById(resourceId);
        ResourceTypeOfValue = ResourceType.OTHER;

        Price = price;
        Value = 0;
    }


    /// <summary>
    /// PBD_CLOUD prices a cloud uncover in GOLD with UID "cloud"+slot; PBD_SEARCH_PLAYER prices a
    /// player search in RUBY with UID "slot"+slot, so slot 4 gives "cloud4" or "slot4". Any other
    /// pbdType leaves every field at its initializer: strings null, Price 0, GOLD and
    /// PBD_PROJECTILE.
    /// </summary>
    public PriceBonusData(int iSlotID, int iPrice, PBDType pbdType)
    {
        switch (pbdType)
        {
            case PBDType.PBD_CLOUD:
                Icon = String.Empty;
                Desc = String.Empty;
                UID = "cloud" + iSlotID;
                InAppID = String.Empty;
                PriceBonusDataType = pbdType;
                Name = "Cloud Uncover";
                ResourceTypeOfPrice = ResourceType.GOLD;
                ResourceTypeOfValue = ResourceType.OTHER;
                Price = iPrice;
                Value = 0;
                break;
            case PBDType.PBD_SEARCH_PLAYER:
                Icon = String.Empty;
                Desc = String.Empty;
                UID = "slot" + iSlotID;
                InAppID = String.Empty;
                PriceBonusDataType = pbdType;
                Name = "Search Player";
                ResourceTypeOfPrice = ResourceType.RUBY;
                ResourceTypeOfValue = ResourceType.OTHER;
                Price = iPrice;
                Value = 0;
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// Exact, case-sensitive match on the balconomy currency ids; any other string, including null
    /// or empty, maps to OTHER.
    /// </summary>
    private ResourceType GetResourceTypeById(string resourceId)
    {
        const string ID_RESOURCE_RUBY = "resourceRuby";
        const string ID_RESOURCE_GOLD = "resourceGold";
        const string ID_RESOURCE_MANA = "resourceMana";

        switch (resourceId)
        {
            case ID_RESOURCE_RUBY:
                return ResourceType.RUBY;
            case ID_RESOURCE_GOLD:
                return ResourceType.GOLD;
            case ID_RESOURCE_MANA:
                return ResourceType.MANA;
            default:
                return ResourceType.OTHER;
        }
    }

    #endregion
}


/// <summary>
/// Holds per-level cache entries plus three lists of cached server pages. The constructor creates
/// all four lists, so none is null on a new instance.
/// </summary>
public class CloudLevelCacheData
{
    public CloudLevelCacheData()
    {
        CacheEntries = new List<LocalLevelCacheDataEntry>();
        LikedPages = new CachedPagesList();
        PlayedPages = new CachedPagesList();
        BestOfPages = new CachedPagesList();
    }


    /// <summary>
    /// XmlElement on a list writes each item as a direct entry child, with no wrapper element.
    /// </summary>
    [XmlElement("entry")] public List<LocalLevelCacheDataEntry> CacheEntries;


    [XmlElement("liked")] public CachedPagesList LikedPages;


    [XmlElement("played")] public CachedPagesList PlayedPages;


    [XmlElement("bestof")] public CachedPagesList BestOfPages;

    /// <summary>
    /// Stays -1 when the version attribute is missing from the file.
    /// </summary>
    [XmlAttribute("version")] public float AppVersion = -1;
}


public class CachedPagesList
{
    public CachedPagesList()
    {
        Pages = new List<CachedServerPage>();
    }


    [XmlElement("entry")] public List<CachedServerPage> Pages;
}


/// <summary>
/// Pairs a server page number with the local file that holds its cached content.
/// </summary>
public class CachedServerPage
{
    public CachedServerPage(int page_number, string filename)
    {
        Filename = filename;
        Page = page_number;
    }


    public CachedServerPage()
    {
    }


    [XmlAttribute("pagefile")] public string Filename;
    [XmlAttribute("page_num")] public int Page;
}


public class LocalLevelCacheDataEntry
{
    [XmlAttribute("localId")] public string LocalId;
    /// <summary>
    /// XmlSerializer writes this DateTime attribute in xs:dateTime form.
    /// </summary>
    [XmlAttribute("stamp")] public DateTime MetaTimestamp;
    /// <summary>
    /// A new entry starts with both flags false, for level data and for the thumbnail.
    /// </summary>
    [XmlAttribute("data")] public bool IsLevelDataUpToDate = false;
    [XmlAttribute("thumb")] public bool IsThumbnailUpToDate = false;
}


/// <summary>
/// Each corner material name is wrapped in ValueWrap, so it appears as its own element with a value
/// attribute, e.g. &lt;materialTL value="name"/&gt;.
/// </summary>
public class OverlayData
{
    [XmlAttribute("enabled")] public bool Enabled;
    [XmlAttribute("editFade")] public float editModeFadeValue;
    [XmlElement("materialTL")] public ValueWrap<string> materialTLname;
    [XmlElement("materialTR")] public ValueWrap<string> materialTRname;
    [XmlElement("materialBL")] public ValueWrap<string> materialBLname;
    [XmlElement("materialBR")] public ValueWrap<string> materialBRname;
}


/// <summary>
/// A theme file lists name/value pairs as object elements inside an objects wrapper.
/// </summary>
[XmlRoot(Namespace = "", ElementName = "theme")]
public class PrefabData
{
    [XmlArray("objects")]
    [XmlArrayItem(Type = typeof (UidFileRecord), ElementName = "object")]
    public List<UidFileRecord> PrefabList;
}


/// <summary>
/// The message body is the element's text and IsHtml is an attribute. The parameterless
/// constructor, which XmlSerializer needs, defaults to an empty non-HTML message.
/// </summary>
public class MessageTemplateDesc
{
    public MessageTemplateDesc()
    {
        IsHtml = false;
        Message = String.Empty;
    }


    public MessageTemplateDesc(bool isHTML, String message)
    {
        IsHtml = isHTML;
        Message = message;
    }


    [XmlText]
    public String Message { get; set; }


    [XmlAttribute("isHtml")]
    public bool IsHtml { get; set; }
}


/// <summary>
/// The setters are private and there is no parameterless constructor, so every value is fixed at
/// construction and XmlSerializer cannot create this type.
/// </summary>
public class InviteMessageSet
{
    public InviteMessageSet(InviteMessageContentSetEnum id,
        String title,
        String bluetext,
        String blacktext,
        String preappstore,
        String underappstore,
        String prepromocodetext,
        String postpromocodetext)
    {
        Id = id;

        Title = title;
        BlueText = bluetext;
        BlackText = blacktext;
        PreAppStore = preappstore;
        UnderAppStore = underappstore;

        PrePromoCodeText = prepromocodetext;
        PostPromoCodeText = postpromocodetext;
    }


    public InviteMessageContentSetEnum Id { get; private set; }
    public String Title { get; private set; }
    public String BlueText { get; private set; }
    public String BlackText { get; private set; }
    public String PreAppStore { get; private set; }
    public String UnderAppStore { get; private set; }

    public String PrePromoCodeText { get; private set; }
    public String PostPromoCodeText { get; private set; }
}


/// <summary>
/// The three templates have no initializers, so any template element absent from the file stays
/// null.
/// </summary>
[XmlRoot(Namespace = "", ElementName = "inviteMessageTemplates")]
public class InviteMessageTemplatesData
{
    [XmlElement("PoorMailHtmlTemplate")]
    public MessageTemplateDesc PoorHtmlMailTemplate;
    [XmlElement("MailHtmlTemplate")]
    public MessageTemplateDesc HtmlMailTemplate;
    [XmlElement("SMSTemplate")]
    public MessageTemplateDesc SMSTemplate;
}


[Serializable]
public struct Vector2Data
{
    public Vector2Data(float _x, float _y)
    {
        x = _x;
        y = _y;
    }


    [XmlAttribute("x")] public float x;
    [XmlAttribute("y")] public float y;


    /// <summary>
    /// Concatenates the floats with the current culture's formatting; under a culture that uses
    /// '.', (1.5, 2) gives "[1.5,2]".
    /// </summary>
    public override string ToString()
    {
        return "[" + x + "," + y + "]";
    }
}


/// <summary>
/// Keeps an enum and its string form in step; only the string is written, as a value attribute, and
/// a string that fails to parse never throws.
/// </summary>
public class SafeEnum<T>
{
    //constructor
    public SafeEnum()
    {
        strval = String.Empty;
        _enumValue = default(T);
    }


    [XmlAttribute("value")]
    public String StringValue
    {
        get { return strval; }
        set
        {
            strval = value;

            // Resets to default(T) before parsing, so a failed parse never keeps the previous
            // value. The raw string is still stored, so StringValue can hold text such as
            // "Unknown" while Value is default(T).
            _enumValue = default(T);
            T tempEnum = default(T);
            // Enum.Parse is case-sensitive, also accepts numeric strings, and throws on empty or
            // unknown names or when T is not an enum; the exception is swallowed.
            try
            {
                tempEnum = (T) Enum.Parse(typeof (T), strval);
            }
            catch (Exception)
            {
            }

            if (tempEnum != null)
            {
                _enumValue = tempEnum;
            }
        }
    }


    /// <summary>
    /// XmlIgnore leaves only the string form in the XML; setting Value rewrites that string through
    /// Convert.ToString, which gives the enum member's name.
    /// </summary>
    [XmlIgnore]
    public T Value
    {
        get { return _enumValue; }
        set
        {
            _enumValue = value;
            strval = Convert.ToString(value);
        }
    }


    private T _enumValue;

    private String strval;
}


public class UidFileRecord
{
    [XmlAttribute("name")] public string name;
    [XmlAttribute("value")] public string value;
}


/// <summary>
/// A generic name/value list whose root element is literally named XmlRoot, with entry items inside
/// a list wrapper.
/// </summary>
[XmlRoot(Namespace = "", ElementName = "XmlRoot")]
public class UidFileArray
{
    [XmlArray("list")]
    [XmlArrayItem(Type = typeof (UidFileRecord), ElementName = "entry")]
    public List<UidFileRecord> Objects;
}


public class PropertyEntry
{
    [XmlAttribute("name")] public string propertyName;
    [XmlAttribute("value")] public string propertyValue;
}


/// <summary>
/// Channels use Unity's 0 to 1 float range, and UnityColor builds a new Color on each read.
/// </summary>
public struct ColorDataRGBA
{
    [XmlAttribute("r")] public float Red;
    [XmlAttribute("g")] public float Green;
    [XmlAttribute("b")] public float Blue;
    [XmlAttribute("a")] public float Alpha;

    [XmlIgnore]
    public Color UnityColor
    {
        get { return new Color(Red, Green, Blue, Alpha); }
    }
}


public struct ColorDataRGB
{
    [XmlAttribute("r")] public float Red;
    [XmlAttribute("g")] public float Green;
    [XmlAttribute("b")] public float Blue;

    [XmlIgnore]
    public Color UnityColor
    {
        // The three-argument Color constructor sets alpha to 1.
        get { return new Color(Red, Green, Blue); }
    }
}


public class WorldRect
{
    [XmlAttribute("left")] public float Left;
    [XmlAttribute("right")] public float Right;
    [XmlAttribute("top")] public float Top;
    [XmlAttribute("bottom")] public float Bottom;

    /// <summary>
    /// Builds a Unity Rect from the bottom-left corner: Left 1, Right 4, Top 5 and Bottom 2 give x
    /// 1, y 2, width 3 and height 3. A Top below Bottom gives a negative height.
    /// </summary>
    [XmlIgnore]
    public Rect Rect
    {
        get { return new Rect(Left, Bottom, Right - Left, Top - Bottom); }
    }
}


/// <summary>
/// Wraps a single value so that it serializes as the value attribute of its own element.
/// </summary>
public struct ValueWrap<T>
{
    [XmlAttribute("value")] public T Value;


    public ValueWrap(T init)
    {
        Value = init;
    }
}
