/*
 * Keeps the user's cloud-account and Facebook login data in memory and on disk as XML, with a
 * second copy of the file kept as a backup. Loading happens on first access through
 * CredentialsDataRoot: the main file is tried first, then the copy, and older layouts are
 * converted to the current one. Once loaded, the main file is re-saved or restored from the copy
 * as needed, and the files of the other encryption mode are deleted. The public Save methods
 * replace or patch the in-memory root, pass the values to iCloudHelper, then call Save, which
 * backs up the main file before overwriting it.
 */
using System;
using System.IO;
using UnityEngine;

public partial class DataManager
{
    public partial class CredentialsManager
    {
        #region private class
        private class DeserialziedCredentialsInfo
        {
            /// <summary>
            /// Null means nothing usable was read; HasValidData reports exactly this.
            /// </summary>
            public DataStructures.CredentialsRootData Credentials = null;
            /// <summary>
            /// Set when the data came from the unversioned layout or carries a Version below
            /// CREDENTIALS_FILE_VERSION, so LazyInit writes it back in the current layout.
            /// </summary>
            public bool RequiresReSave = false;
            /// <summary>
            /// True only when the main file failed and the copy succeeded; LazyInit then copies the
            /// copy back over the main file.
            /// </summary>
            public bool LoadedFromCopy = false;

            public bool HasValidData
            {
                get
                {
                    return Credentials != null;
                }
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// Example: main file missing and copy valid gives true with LoadedFromCopy set; if both
        /// fail, outInfo is left null by the second attempt and false is returned.
        /// </summary>
        private bool TryLoadCredentialsFromFileOrBackup(string file, string fileCopy, bool encryption, out DeserialziedCredentialsInfo outInfo)
        {
            outInfo = null;

            bool success = TryLoadCredentialsFromFile(file, encryption, out outInfo);

            if (!success)
            {
                success = TryLoadCredentialsFromFile(fileCopy, encryption, out outInfo);

                if (success)
                {
                    outInfo.LoadedFromCopy = true;
                }
            }

            return success;
        }

        /// <summary>
        /// Returns false for a missing file, empty text, or text that matches neither the current
        /// nor the unversioned layout.
        /// </summary>
        private bool TryLoadCredentialsFromFile(string fileName, bool encryption, out DeserialziedCredentialsInfo outData)
        {
            outData = null;

            if (!File.Exists(fileName))
            {
                return false;
            }

            string decyptedString = Usefull.File.ReadStringFromFile(fileName, encryption);

            if (string.IsNullOrEmpty(decyptedString))
            {
                return false;
            }

            if (TryDeserializeToNewestVersion(decyptedString, out outData))
            {
                return true;
            }

            return false;
        }

        private bool TryDeserializeToNewestVersion(string xmlString, out DeserialziedCredentialsInfo outData)
        {
            outData = null;
            bool conversionNeeded = false;

            // The string is already read, so it is parsed without a key; a null result sends it to
            // the legacy converter.
            DataStructures.CredentialsRootData deserialziedData = XMLSerializer.DeserializeFromXMLString<DataStructures.CredentialsRootData>(xmlString, Usefull.Crypto.ECryptoKey.NO_ENCRYPTION);

            if (deserialziedData == null)// first release version of credentisalsDataTempContainer was not versioned
            {
                deserialziedData = CoversionFromUnversionedToVersioned1_00(xmlString);

                if (deserialziedData != null)
                {
                    conversionNeeded = true;
                }
            }

            if (deserialziedData == null)
            {
                return false;
            }

            // Data that parsed but is older than the current version is kept as is and only
            // flagged for re-saving.
            if (deserialziedData.Version < CREDENTIALS_FILE_VERSION)
            {
                conversionNeeded = true;
            }

            outData = new DeserialziedCredentialsInfo();
            outData.RequiresReSave = conversionNeeded;
            outData.Credentials = deserialziedData;

            return true;
        }


        /// <summary>
        /// Only non-empty email and password replace stored values, while isSecured is always
        /// overwritten. The field is used directly, so the root must already be non-null. When
        /// secured, iCloudHelper gets the stored name and id with the given password.
        /// </summary>
        public void SaveSecuredCredentials(string email, string password, bool secured)
        {
            if (!string.IsNullOrEmpty(email))
            {
                _credentialsDataRoot.CloudCredentials.email = email;
            }

            if (!string.IsNullOrEmpty(password))
            {
                _credentialsDataRoot.CloudCredentials.pass = password;
            }

            _credentialsDataRoot.CloudCredentials.isSecured = secured;

            if (secured == true)
            {
                iCloudHelper.SaveCredentials(_credentialsDataRoot.CloudCredentials.name, password, _credentialsDataRoot.CloudCredentials.id, false, secured);
            }

            Save();
        }

        /// <summary>
        /// Clearing first drops any Facebook data, so the new root holds only these cloud values
        /// before it is written.
        /// </summary>
        public void SaveCloudCredentials(string userId, string username, string email, string password, bool secure, string refCode)
        {
            ClearCredentials();
            ModifyCloudCredentials(userId, username, email, password, secure, refCode);

            iCloudHelper.SaveCredentials(username, password, userId, false, secure);

            Save();
        }

        /// <summary>
        /// The access token is not stored in the root; it only sets useFacebook, and it goes to
        /// iCloudHelper in the password position with both flags true.
        /// </summary>
        public void SaveFacebookCredentials(string userId, string userName, string facebookAccessToken, bool firstTime, string refCode)
        {
            ClearCredentials();
            ModifyFacebookCloudCredentials(userId, userName, facebookAccessToken, firstTime, refCode);

            iCloudHelper.SaveCredentials(userName, facebookAccessToken, userId, true, true);

            Save();
        }

        /// <summary>
        /// The main file is copied to the backup before it is overwritten, so the copy holds the
        /// previous on-disk state. On a first save no main file exists, the first backup returns
        /// false, and a second backup after a successful write makes sure both files exist. If the
        /// write fails, no second copy is made.
        /// </summary>
        public void Save()
        {
            bool backupCredentialsExist = BackupCredentials();
            bool saveCredentialsSuccesfull = SaveInternal(_credentialsDataRoot, ENCRYPTION);

            if (saveCredentialsSuccesfull)
            {
                if (!backupCredentialsExist)
                {
                    BackupCredentials();
                }
            }
        }

        /// <summary>
        /// Failures are only logged, so loading continues with the in-memory data either way.
        /// </summary>
        private void RestoreCredentialsFromCopy()
        {
            try
            {
                File.Copy(GetCredentialsCopyFileName(), GetCredentialsFileName(), true);
            }
            catch (System.Exception ex)
            {
                DebugUtils.Log("Unable to restore ceredentials from Copy: " + ex);
            }
        }

        /// <summary>
        /// Returns true only when a main file existed and the copy succeeded; a thrown copy error
        /// is logged and gives false.
        /// </summary>
        private bool BackupCredentials()
        {
            if (File.Exists(GetCredentialsFileName()))
            {
                try
                {
                    File.Copy(GetCredentialsFileName(), GetCredentialsCopyFileName(), true);
                    return true;
                }
                catch (System.Exception ex)
                {
                    DebugUtils.Log("Unable to backup credetials: " + ex);
                }
            }

            return false;
        }

        /// <summary>
        /// The path is chosen from the encrypted argument, with DEFAULT_KEY for the encrypted file.
        /// Any exception becomes false without logging.
        /// </summary>
        private bool SaveInternal(DataStructures.CredentialsRootData data, bool encrypted)
        {
            try
            {
                if (encrypted)
                {
                    XMLSerializer.SerializeToXML(data, DataManager.PathData.CredentialsDataFileEcr, Usefull.Crypto.ECryptoKey.DEFAULT_KEY);
                }
                else
                {
                    XMLSerializer.SerializeToXML(data, DataManager.PathData.CredentialsDataFile, Usefull.Crypto.ECryptoKey.NO_ENCRYPTION);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Converts the old single-record layout. useFacebook fills only the Facebook section;
        /// otherwise a non-empty password fills the cloud section marked as secured. A record with
        /// neither, or text that does not parse, yields null, so the load counts as failed.
        /// </summary>
        public DataStructures.CredentialsRootData CoversionFromUnversionedToVersioned1_00(string decryptedXMLString)
        {
            DataStructures.CredentialsRootData converted = null;
            DataStructures.CredentialsDataRoot_Unversioned deserialziedDataUnversioned = XMLSerializer.DeserializeFromXMLString<DataStructures.CredentialsDataRoot_Unversioned>(decryptedXMLString, Usefull.Crypto.ECryptoKey.NO_ENCRYPTION);

            if (deserialziedDataUnversioned != null)
            {
                if (deserialziedDataUnversioned.Credentials.useFacebook)
                {
                    converted = new DataStructures.CredentialsRootData();
                    converted.FacebookCredentials = new DataStructures.FacebookCredentialsData();

                    converted.FacebookCredentials.id = deserialziedDataUnversioned.Credentials.id;
                    converted.FacebookCredentials.name = deserialziedDataUnversioned.Credentials.name;
                    converted.FacebookCredentials.useFacebook = deserialziedDataUnversioned.Credentials.useFacebook;
                    converted.FacebookCredentials.firstTimeLogAsFacebookUser = deserialziedDataUnversioned.Credentials.firstTimeLogAsFacebookUser;
                }
                else if (string.IsNullOrEmpty(deserialziedDataUnversioned.Credentials.pass) == false)
                {
                    converted = new DataStructures.CredentialsRootData();
                    converted.CloudCredentials = new DataStructures.CloudCredentialsData();
                    converted.CloudCredentials.id = deserialziedDataUnversioned.Credentials.id;
                    converted.CloudCredentials.email = deserialziedDataUnversioned.Credentials.email;
                    converted.CloudCredentials.name = deserialziedDataUnversioned.Credentials.name;
                    converted.CloudCredentials.pass = deserialziedDataUnversioned.Credentials.pass;
                    converted.CloudCredentials.isSecured = true;
                }
            }

            return converted;
        }
        #endregion

        #region private properties
        /// <summary>
        /// The only member shown that triggers loading; the other methods read _credentialsDataRoot
        /// directly.
        /// </summary>
        private DataStructures.CredentialsRootData CredentialsDataRoot
        {
            get
            {
                LazyInit();
                return _credentialsDataRoot;
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Chooses the encrypted or plain main-file path from ENCRYPTION; the copy path below
        /// follows the same rule.
        /// </summary>
        private string GetCredentialsFileName()
        {
            if(ENCRYPTION)
            {
                return DataManager.PathData.CredentialsDataFileEcr;
            }

            return DataManager.PathData.CredentialsDataFile;
        }

        private string GetCredentialsCopyFileName()
        {
            if (ENCRYPTION)
            {
                return DataManager.PathData.CredentialsDataFileCopyEcr;
            }

            return DataManager.PathData.CredentialsDataFileCopy;
        }

        /// <summary>
        /// Always returns false.
        /// </summary>
        private static bool GetEncryption()
        {
            return false;
        }

        /// <summary>
        /// Runs its body only while the root is null. Data needing conversion is saved at once,
        /// which also refreshes the backup. Otherwise a copy-based load restores the main file, and
        /// a missing copy is created. If nothing loads, an empty root is kept in memory but not
        /// written. Files of the other encryption mode are deleted in every case.
        /// </summary>
        private void LazyInit()
        {
            if(_credentialsDataRoot == null)
            {
                DeserialziedCredentialsInfo deserialziedInfo = null;
                bool loadedSuccess = TryLoadCredentials(ENCRYPTION, out deserialziedInfo);

                if (loadedSuccess)
                {
                    _credentialsDataRoot = deserialziedInfo.Credentials;

                    if (deserialziedInfo.RequiresReSave)
                    {
                        Save();
                    }
                    else
                    {
                        if (deserialziedInfo.LoadedFromCopy)
                        {
                            RestoreCredentialsFromCopy();
                        }

                        bool copyExists = File.Exists(GetCredentialsCopyFileName());

                        if (copyExists == false)
                        {
                            DebugUtils.Log(" Perform initial credentials backup (no copy available)");
                            BackupCredentials();
                        }
                    }
                }
                else
                {
                    DebugUtils.Log("saving clear credentials - none found");
                    _credentialsDataRoot = new DataStructures.CredentialsRootData();
                }

                DeleteOtherCredentialsFiles();
            }
        }

        /// <summary>
        /// Only non-empty id and name overwrite stored values. An empty or null token sets
        /// useFacebook to false. firstTime and promoCode are always overwritten, even with null.
        /// </summary>
        public void ModifyFacebookCloudCredentials(string userId, string userName, string facebookAccessToken, bool firstTime, string refCode)
        {
            if (string.IsNullOrEmpty(userId) == false)
            {
                _credentialsDataRoot.FacebookCredentials.id = userId;
            }

            if (string.IsNullOrEmpty(userName) == false)
            {
                _credentialsDataRoot.FacebookCredentials.name = userName;
            }
            _credentialsDataRoot.FacebookCredentials.useFacebook = !string.IsNullOrEmpty(facebookAccessToken);
            _credentialsDataRoot.FacebookCredentials.firstTimeLogAsFacebookUser = firstTime;
            _credentialsDataRoot.FacebookCredentials.promoCode = refCode;
        }

        /// <summary>
        /// Only non-empty id, name, password and email overwrite stored values, while isSecured and
        /// promoCode always do.
        /// </summary>
        public void ModifyCloudCredentials(string userId, string userName, string email, string userPassword, bool secured, string refCode)
        {
            if(string.IsNullOrEmpty(userId) == false)
            {
                _credentialsDataRoot.CloudCredentials.id = userId;
            }

            if(string.IsNullOrEmpty(userName) == false)
            {
                _credentialsDataRoot.CloudCredentials.name = userName;
            }

            if(string.IsNullOrEmpty(userPassword) == false)
            {
                _credentialsDataRoot.CloudCredentials.pass = userPassword;
            }

            if (string.IsNullOrEmpty(email) == false)
            {
                _credentialsDataRoot.CloudCredentials.email = email;
            }

            _credentialsDataRoot.CloudCredentials.isSecured = secured;
            _credentialsDataRoot.CloudCredentials.promoCode = refCode;

            // Facebook flags are cleared so the cloud login is the one in effect.
            _credentialsDataRoot.FacebookCredentials.useFacebook = false;
            _credentialsDataRoot.FacebookCredentials.firstTimeLogAsFacebookUser = false;
        }

        /// <summary>
        /// Only the in-memory root is replaced; nothing reaches disk until Save.
        /// </summary>
        public void ClearCredentials()
        {
            _credentialsDataRoot = new DataStructures.CredentialsRootData();
        }

        /// <summary>
        /// Deletes the main file and copy of the mode not in use. Example: with ENCRYPTION false,
        /// both Ecr files are removed if present.
        /// </summary>
        private void DeleteOtherCredentialsFiles()
        {
            if(ENCRYPTION)
            {
                if (File.Exists(PathData.CredentialsDataFileCopy))
                {
                    File.Delete(PathData.CredentialsDataFileCopy);
                }

                if (File.Exists(PathData.CredentialsDataFile))
                {
                    File.Delete(PathData.CredentialsDataFile);
                }
            }
            else
            {
                if (File.Exists(PathData.CredentialsDataFileCopyEcr))
                {
                    File.Delete(PathData.CredentialsDataFileCopyEcr);
                }

                if (File.Exists(PathData.CredentialsDataFileEcr))
                {
                    File.Delete(PathData.CredentialsDataFileEcr);
                }
            }
        }
        #endregion
    }
}
