/*
 * Keeps a few local flags (inventory mark, last defeated user, defence alert) in an XML file, with
 * a backup copy and a built-in default as fallbacks. LazyLoadTemporaryData tries the main file,
 * then the copy, then the default, stores the result in Data and saves it straight back; every
 * assignment to Data also re-points the shared Viewer and Writer at the new object. Writer changes
 * edit Data in place and reach disk only through a save: SaveTemporaryData waits on a timer and
 * merges repeated requests, while SaveImmediatelyTemporaryData writes at once. Each save first
 * copies the current main file to the backup path and raises OnCollectTemporaryDataToSave, so
 * listeners can put their state into the object before it is serialized.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using ECryptoKey = Usefull.Crypto.ECryptoKey;

public partial class DataManager
{
    public class TemporaryDataManager
    {        
        #region Events
        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event OnTemporaryDataRefreshHandler OnTemporaryDataRefresh = (a) => { return; };
        public event OnTemporaryDataToSaveHandler OnCollectTemporaryDataToSave = (a) => { return; };        
        #endregion

        #region Consts & Static Fields
        /// <summary>
        /// Delay given to Timer.Start, in the timer's own units; requests made while it runs are
        /// merged into the one save at its end.
        /// </summary>
        private const int SAVE_DELAY = 1;
        #region Version
        /// <summary>
        /// Highest data version this code reads: a cached file stamped above it is rejected on
        /// load, and anything at or below it is restamped with this value.
        /// </summary>
        public const float TEMPORARY_DATA_VERSION = 1.0f;
        #endregion

        #endregion

        #region Readonly & Static Fields
        /// <summary>
        /// Set once per instance from GetCryptoKey, which returns DEFAULT_KEY, so the encrypted
        /// file paths are the ones used and CleanupOtherTemporaryFiles returns without deleting
        /// anything.
        /// </summary>
        private readonly ECryptoKey CRYPTO_KEY = GetCryptoKey();
        #endregion

        #region Fields
        private Timer _saveDelayTimer = new Timer();          

        /// <summary>
        /// Both start with no data; the Data setter hands them the loaded object, so their queries
        /// and commands hit a null reference until a load or an install has run.
        /// </summary>
        private TemporaryDataViewer _temporaryDataViewer = new TemporaryDataViewer(null);
        private TemporaryDataWriter _temporaryDataWriter = new TemporaryDataWriter(null);
        #endregion

        #region Constructors
        public TemporaryDataManager()
        {
            _saveDelayTimer.OnTimeElapsed += OnSaveTimeElapsed;    
        }
        #endregion  

        #region Methods
        #region Internal Methods

        /// <summary>
        /// Only when no encryption is used, deletes the encrypted main file, leaving the plain file
        /// just written as the only main file.
        /// </summary>
        private void CleanupOtherTemporaryFiles()
        {
            if (CRYPTO_KEY != ECryptoKey.NO_ENCRYPTION)
                return;

            File.Delete(PathData.TemporaryDataFilePathEcr);
        }

        /// <summary>
        /// The main and copy paths both follow CRYPTO_KEY, so encrypted and plain files never share
        /// a path.
        /// </summary>
        private string GetTemporaryFilePath()
        {
            if (CRYPTO_KEY != ECryptoKey.NO_ENCRYPTION)
                return PathData.TemporaryDataFilePathEcr;

            return PathData.TemporaryDataFilePath;
        }

        private string GetTemporaryFileCopyPath()
        {
            if (CRYPTO_KEY != ECryptoKey.NO_ENCRYPTION)
                return PathData.TemporaryDataCopyFilePathEcr;

            return PathData.TemporaryDataCopyFilePath;
        }
        #endregion              

        /// <summary>
        /// Saves with collectData false, so OnCollectTemporaryDataToSave is not raised and
        /// listeners cannot overwrite the defaults before they are written; OnTemporaryDataRefresh
        /// is not raised here either.
        /// </summary>
        public void InstallDefaultTemporary()
        {
            TemporaryData temporaryDataToInstall = LoadTemporaryDefaultData();

            ReplaceTemporaryData(temporaryDataToInstall);

            SaveTemporaryDataInternal(temporaryDataToInstall, false);
        }

        /// <summary>
        /// Returns early for null or for the object already held, so reinstalling the current
        /// object neither raises OnTemporaryDataRefresh nor rewrites the file.
        /// </summary>
        public void InstallTemporary(TemporaryData temporaryToInstall)
        {
            if (temporaryToInstall == null)
                return;

            if (temporaryToInstall == Data)
                return;

            ReplaceTemporaryData(temporaryToInstall);

            // Raised after Data is set, so listeners reading through Viewer already see the new
            // object.
            OnTemporaryDataRefresh(Data);

            SaveTemporaryDataInternal(temporaryToInstall, true);
        }

        private void ReplaceTemporaryData(TemporaryData newTemporaryData)
        {
            Data = newTemporaryData;
        }

        #region Static Methods
        #region Internal                      
        private string LoadTemporaryCachedDataXMLString(string path, ECryptoKey cryptoKey)
        {
            string temporaryDataXMLString = File.ReadAllText(path);

            // The cryptoKey argument only decides whether to decrypt; the decryption itself uses
            // the CRYPTO_KEY field inside DecryptTemporaryString.
            if (cryptoKey != ECryptoKey.NO_ENCRYPTION)
                temporaryDataXMLString = DecryptTemporaryString(temporaryDataXMLString);

            return temporaryDataXMLString;
        }

        private string DecryptTemporaryString(string temporaryToDecrypt)
        {
            string decryptedTemporaryString = string.Empty;

            // The boolean result is not checked here; the returned string goes straight on to
            // deserialization in ConvertTemporaryToNewestVersion.
            Usefull.Crypto.TryDecryptFromBase64String(temporaryToDecrypt, CRYPTO_KEY, out decryptedTemporaryString);

            return decryptedTemporaryString;
        }

        private static ECryptoKey GetCryptoKey()
        {
            return ECryptoKey.DEFAULT_KEY;
        }
        #endregion

        private T DeserializeFromXMLString<T>(string xmlStringToDeserialize) where T : class
        {
            // Passes NO_ENCRYPTION because the string was already decrypted when it was read from
            // disk.
            return XMLSerializer.DeserializeFromXMLString<T>(xmlStringToDeserialize, ECryptoKey.NO_ENCRYPTION);
        }
        #endregion

        #region Deserialize / Load
      
        #region Deserialize
        /// <summary>
        /// Returns null when the file is missing or its content does not convert; in the second
        /// case the file is deleted, so a later load does not try it again.
        /// </summary>
        private TemporaryData LoadTemporaryCachedData(string path, ECryptoKey cryptoKey)
        {
            string temporaryDataDecryptedXMLString = null;

            TemporaryData temporaryData = null;

            if (File.Exists(path))
            {
                temporaryDataDecryptedXMLString = LoadTemporaryCachedDataXMLString(path, cryptoKey);

                temporaryData = ConvertTemporaryToNewestVersion(temporaryDataDecryptedXMLString);

                //Se fallo usa lo default build-in
                if (temporaryData == null)
                    File.Delete(path);
            }

            return temporaryData;
        }

        /// <summary>
        /// Reads the built-in default from a text asset without encryption; as the last fallback it
        /// is used as loaded, without the version check that cached files go through.
        /// </summary>
        private TemporaryData LoadTemporaryDefaultData()
        {
            string defaultDataPath = PathData.TemporaryDataBuildInFilePath;

            TemporaryData temporaryData = XMLSerializer.DeserializeFromXMLTextAsset<TemporaryData>(defaultDataPath, ECryptoKey.NO_ENCRYPTION);

            float version = float.Parse(temporaryData.version);            

            return temporaryData;
        }

        /// <summary>
        /// Does nothing once Data is set, so only the first call reads from disk; installs replace
        /// Data without going through here.
        /// </summary>
        public void LazyLoadTemporaryData()
        {
            if (Data == null)
            {
                //Lezioni: non salva piu dentro il file binario, ma salva un xml criptato in base64

                //2° implementa un metodo di copia ed in caso di seconda corruzione ricostruisce la temporary dal default

                TemporaryData temporaryData = null;

                temporaryData = LoadTemporaryCachedData(GetTemporaryFilePath(), CRYPTO_KEY);

                // The copy holds the main file as it was before the last save started writing, so
                // it still exists if that write left the main file unreadable.
                if (temporaryData == null)
                    temporaryData = LoadTemporaryCachedData(GetTemporaryFileCopyPath(), CRYPTO_KEY);

                //Se fallito il caricamento delle chiavi di backup allora si prendono le chiavi di default
                if (temporaryData == null)
                    temporaryData = LoadTemporaryDefaultData();

                Data = temporaryData;

                // Saved at once with collectData true, so listeners add their state and data
                // recovered from the copy or the default replaces a broken or missing main file.
                SaveTemporaryDataInternal(Data, true);
            }
        }

        ~TemporaryDataManager()
        {
            _saveDelayTimer.OnTimeElapsed -= OnSaveTimeElapsed;
        }

        #endregion
        #endregion

        #region Serialize / Save

        /// <summary>
        /// Order matters: the existing main file is copied to the backup path before anything
        /// overwrites it, listeners then fill the object, and only then is it serialized over the
        /// main path.
        /// </summary>
        private void SaveTemporaryDataInternal(TemporaryData temporaryDataToSave, bool collectData = true)
        {
            if (!System.IO.Directory.Exists(PathData.TemporaryPath))
                Usefull.Directory.CreateDirectory(PathData.TemporaryPath);

            string saveFilePath = GetTemporaryFilePath();
            string saveFileCopyPath = GetTemporaryFileCopyPath();

            //Copia di backup
            if (File.Exists(saveFilePath))
                File.Copy(saveFilePath, saveFileCopyPath, true);

            if (collectData)
                OnCollectTemporaryDataToSave(temporaryDataToSave);

            XMLSerializer.SerializeToXML(temporaryDataToSave, saveFilePath, CRYPTO_KEY);

            CleanupOtherTemporaryFiles();
        }

        public void SaveImmediatelyTemporaryData()
        {
             SaveTemporaryDataInternal(Data);
        }

        /// <summary>
        /// If the timer is already running the request is dropped, because the pending save writes
        /// whatever Data holds when it fires; for example three Writer changes in quick succession
        /// end in one write.
        /// </summary>
        public void SaveTemporaryData()
        {
            if (!_saveDelayTimer.IsTimerRunning)
                _saveDelayTimer.Start(SAVE_DELAY);
        }

        private void OnSaveTimeElapsed()
        {
            // Saves the Data current when the timer fires, not the object that was current when
            // the save was requested.
            SaveTemporaryDataInternal(Data);
            
        }

        #endregion

        #region Convert / Update
        /// <summary>
        /// Returns null when the XML does not deserialize or its version is above
        /// TEMPORARY_DATA_VERSION; otherwise it restamps the version. Example: "0.0" parses as 0,
        /// passes, and is saved back as "1", the ToString of 1.0f, while "2.0" returns null.
        /// </summary>
        private TemporaryDataManager.TemporaryData ConvertTemporaryToNewestVersion(string temporaryDataDecryptedXMLString)
        {
            TemporaryDataManager.TemporaryData temporaryData = DeserializeFromXMLString<TemporaryDataManager.TemporaryData>(temporaryDataDecryptedXMLString);

            if (temporaryData == null)
                return null;

            float version = float.Parse(temporaryData.version);

            if (version > TEMPORARY_DATA_VERSION)
                return null;

            temporaryData.version = TEMPORARY_DATA_VERSION.ToString();

            return temporaryData;
        }
        #endregion



        #endregion

        #region Data
        //Internal Temporary Data
        private TemporaryData _temporaryData;

        #region Temporary Serializable Data
        [XmlRoot(ElementName = "temporary", Namespace = "")]
        public class TemporaryData
        {
            [XmlElement("shouldInventoryMarkBeDisplayed")]
            public ValueWrap<bool> ShouldInventoryMarkBeDisplayed;

            [XmlElement("lastDefeatedUserId")]
            public ValueWrap<string> LastDefeatedUserId;

            [XmlElement("defenceNotificationAlert")]
            public ValueWrap<bool> DefenceNotificationAlert;

            /// <summary>
            /// A file without a version attribute keeps "0.0", which passes the version check.
            /// </summary>
            [XmlAttribute("version")]
            public string version = "0.0";
        }
        #endregion

        #region Temporary Viewer        
        /// <summary>
        /// Holds a reference to whichever TemporaryData the manager last set, not a copy, so its
        /// answers change as soon as the Writer edits that object.
        /// </summary>
        public class TemporaryDataViewer
        {
            TemporaryData _temporaryRawData;

            public TemporaryDataViewer(TemporaryData temporaryRawData)
            {
                RefreshReferences(temporaryRawData);
            }

            public void RefreshReferences(TemporaryData temporaryRawData)
            {
                _temporaryRawData = temporaryRawData;
            }

            #region Queries
            public bool ShouldShowInventoryNewItemsMark()
            {
                return _temporaryRawData.ShouldInventoryMarkBeDisplayed.Value;
            }

            public string GetLastDefeatedUserId()
            {
                return _temporaryRawData.LastDefeatedUserId.Value;
            }

            public bool IsThereDefenceNotificationToPopup()
            {
                return _temporaryRawData.DefenceNotificationAlert.Value;
            }
            #endregion
        }
        #endregion

        #region Temporary Writer        
        /// <summary>
        /// Writes straight into the shared TemporaryData; nothing reaches disk until
        /// SaveTemporaryData or SaveImmediatelyTemporaryData runs.
        /// </summary>
        public class TemporaryDataWriter
        {
            TemporaryData _temporaryRawData;

            public TemporaryDataWriter(TemporaryData temporaryRawData)
            {
                RefreshReferences(temporaryRawData);
            }

            public void RefreshReferences(TemporaryData temporaryRawData)
            {
                _temporaryRawData = temporaryRawData;
            }

            #region Commands
            public void SetInventoryNewInventoryItemMarkToShow(bool shouldShow)
            {
                _temporaryRawData.ShouldInventoryMarkBeDisplayed.Value = shouldShow;
            }

            public void SetLastDefeatedUserId(string userId)
            {
                _temporaryRawData.LastDefeatedUserId.Value = userId;
            }

            public void SetDefenceNotificationAlert(bool isNotificationAvailable)
            {
                _temporaryRawData.DefenceNotificationAlert.Value = isNotificationAvailable;
            }
            #endregion
        }

        #endregion
        
        #region Delegates
        /// <summary>
        /// Handlers receive the newly installed object.
        /// </summary>
        public delegate void OnTemporaryDataRefreshHandler(TemporaryData temporaryData);

        /// <summary>
        /// Handlers receive the object about to be serialized and may change it before it is
        /// written.
        /// </summary>
        public delegate void OnTemporaryDataToSaveHandler(TemporaryData temporaryData);
        
        #endregion               
        
        #endregion

        #region Properties - Public
        //Viewer
        public TemporaryDataViewer Viewer { get { return _temporaryDataViewer; } }
        //Writer
        public TemporaryDataWriter Writer { get { return _temporaryDataWriter; } }

        //Data
        public TemporaryData Data
        {
            get
            {
                return _temporaryData;
            }
            // Private so that Data changes only through load and install, which keeps Viewer and
            // Writer pointing at the same object as Data.
            private set
            {
                _temporaryData = value;

                Viewer.RefreshReferences(_temporaryData);
                Writer.RefreshReferences(_temporaryData);
            }
        }
        #endregion
    }
}
