/*
 * Keeps one ReplayData in memory and moves it between memory, disk and the battle upload. Saving
 * first raises OnCollectReplayDataToSave so subscribers can fill the data. It then writes an
 * unencrypted XML copy and a gzip-compressed BinaryFormatter .dat file, reads the .dat back, and
 * hands its bytes to BattleManager for sending. Loading reads either that .dat file or bytes
 * already in memory, and every load replaces the held data.
 */
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

public partial class DataManager {
    public partial class ReplayDataManager {
        public const float REPLAY_DATA_VERSION = 1f;

        public event OnReplayDataToSaveHandler OnCollectReplayDataToSave = delegate { };
        private ReplayData _replayData = new ReplayData();
        public ReplayData Data {
            get {
                return _replayData;
            }
            private set {
                _replayData = value;
            }
        }
        /// <summary>
        /// Replaces the held data with the file's contents; when the file is missing or unreadable,
        /// this stores and returns null.
        /// </summary>
        public ReplayData LoadReplayData()
        {
            _replayData = LoadCachedReplayData(GetReplayFilePath());
            return _replayData;
        }
        /// <summary>
        /// A SerializationException is rethrown before the assignment, so on failure the previous
        /// data stays in place and the caller gets the exception.
        /// </summary>
        public ReplayData LoadReplayDataFromByteArray(byte[] replayBytes)
        {
            _replayData = DeserializeFromByteArray(replayBytes);
            return _replayData;
        }
        /// <summary>
        /// Recreates empty data after a load that returned null, so subscribers always receive an
        /// object to fill.
        /// </summary>
        public void SaveReplayData()
        {
            if (_replayData == null)
            {
                _replayData = new ReplayData();
            }
            SaveReplayDataInternal(Data, true);
        }
        /// <summary>
        /// Order matters: the collect event runs before serializing, and the .dat is fully written
        /// and closed before PrepareReplayFileToSend opens it again.
        /// </summary>
        private void SaveReplayDataInternal(ReplayData replayDataToSave, bool collectData = true)
        {
            if (!Directory.Exists(PathData.ReplayPath))
            {
                Usefull.Directory.CreateDirectory(PathData.ReplayPath);
            }

            string replayFilePath = GetReplayFilePath();
            if (collectData)
            {
                OnCollectReplayDataToSave(replayDataToSave);
            }
            XMLSerializer.SerializeToXML(replayDataToSave, replayFilePath + ".xml", Usefull.Crypto.ECryptoKey.NO_ENCRYPTION);
            SerializeToBinary(replayFilePath + ".dat", replayDataToSave);
            PrepareReplayFileToSend();
        }
        /// <summary>
        /// Opens the .dat with FileShare.None, so no other handle may hold it open; the bytes are
        /// stored on BattleManager.bReplay before SendReplay is called.
        /// </summary>
        private void PrepareReplayFileToSend()
        {
            string replayFilePath = GetReplayFilePath();
            using (FileStream fileStream = new FileStream(replayFilePath + ".dat", FileMode.Open, FileAccess.Read, FileShare.None))
            {
                byte[] replayBytes = new byte[fileStream.Length];
                fileStream.Read(replayBytes, 0, (int)fileStream.Length);
                fileStream.Flush();
                fileStream.Close();
                Singleton.BattleManager.bReplay = replayBytes;
            }
            Singleton.BattleManager.SendReplay();
        }
        private T DeserializeFromXMLString<T>(string xmlStringToDeserialize) where T : class
        {
            return XMLSerializer.DeserializeFromXMLString<T>(xmlStringToDeserialize, Usefull.Crypto.ECryptoKey.NO_ENCRYPTION);
        }
        /// <summary>
        /// The path comes without an extension, and only the .dat file is read. Load time is logged
        /// whether or not the load worked, and a file that yields null is deleted so later loads do
        /// not meet it again.
        /// </summary>
        private ReplayData LoadCachedReplayData(string path)
        {
            ReplayData replayData = null;
            if (File.Exists(path + ".dat"))
            {
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                // A damaged file (e.g. a save cut short) may also throw from the gzip stream's close.
                try
                {
                    replayData = DeserializeFromBinary(path + ".dat");
                }
                catch (System.Exception ex)
                {
                    DebugUtils.LogError("Failed to load replay. Reason: " + ex.Message);
                }
                DebugUtils.Log("replay load time: " + stopwatch.ElapsedMilliseconds + " ms");
                if (replayData == null)
                {
                    File.Delete(path + ".dat");
                }
            }
            return replayData;
        }
        private string GetReplayFilePath()
        {
            return PathData.ReplayDataFilePath;
        }
        /// <summary>
        /// FileMode.Create truncates any existing file. A SerializationException is logged and
        /// rethrown, and the finally block closes both streams, which completes the gzip output.
        /// </summary>
        private void SerializeToBinary(string path, ReplayData data)
        {
            using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                using (Ionic.Zlib.GZipStream gZipStream = new Ionic.Zlib.GZipStream(fileStream, Ionic.Zlib.CompressionMode.Compress))
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    // Both readers below use these same formatter settings, so reading matches how
                    // the data was written.
                    binaryFormatter.AssemblyFormat = FormatterAssemblyStyle.Simple;
                    binaryFormatter.Binder = new AllowAllAssemblyVersionsDeserializationBinder();
                    try
                    {
                        binaryFormatter.Serialize(gZipStream, data);
                    }
                    catch (SerializationException ex)
                    {
                        DebugUtils.LogError("Failed to serialize. Reason: " + ex.Message);
                        throw;
                    }
                    finally
                    {
                        gZipStream.Close();
                        fileStream.Close();
                    }
                }
            }
        }
        /// <summary>
        /// Returns null on a SerializationException instead of throwing; other failures, such as a
        /// broken gzip stream, propagate to the catch in LoadCachedReplayData.
        /// </summary>
        private ReplayData DeserializeFromBinary(string path)
        {
            ReplayData result = null;
            using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                using (Ionic.Zlib.GZipStream gZipStream = new Ionic.Zlib.GZipStream(fileStream, Ionic.Zlib.CompressionMode.Decompress))
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    binaryFormatter.AssemblyFormat = FormatterAssemblyStyle.Simple;
                    binaryFormatter.Binder = new AllowAllAssemblyVersionsDeserializationBinder();
                    try
                    {
                        result = (ReplayData)binaryFormatter.Deserialize(gZipStream);
                    }
                    catch (SerializationException ex)
                    {
                        DebugUtils.LogError("Failed to deserialize. Reason: " + ex.Message);
                        return null;
                    }
                    finally
                    {
                        gZipStream.Close();
                        fileStream.Close();
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Uses the same settings as the file reader, but a SerializationException is rethrown
        /// rather than turned into null.
        /// </summary>
        private ReplayData DeserializeFromByteArray(byte[] replayBytes)
        {
            ReplayData result = null;
            using (MemoryStream memoryStream = new MemoryStream(replayBytes))
            {
                using (Ionic.Zlib.GZipStream gZipStream = new Ionic.Zlib.GZipStream(memoryStream, Ionic.Zlib.CompressionMode.Decompress))
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    binaryFormatter.AssemblyFormat = FormatterAssemblyStyle.Simple;
                    binaryFormatter.Binder = new AllowAllAssemblyVersionsDeserializationBinder();
                    try
                    {
                        result = (ReplayData)binaryFormatter.Deserialize(gZipStream);
                    }
                    catch (SerializationException ex)
                    {
                        DebugUtils.LogError("Failed to deserialize. Reason: " + ex.Message);
                        throw;
                    }
                    finally
                    {
                        gZipStream.Close();
                        memoryStream.Close();
                    }
                }
            }
            return result;
        }
    }
}
