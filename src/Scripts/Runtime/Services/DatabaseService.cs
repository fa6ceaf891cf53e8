/*
 * Holds the four save documents (player, inventory, state and version) plus a metadata document of
 * per-document counters, and stores each as a JSON file under the persistent data path through
 * SaveHelper and the encryption service. Load reads the files, upgrading saves whose version is
 * not 1.0.0, or builds a fresh save from the NewUserData defaults. Each Update overload serializes
 * a document on the caller's thread into a pending string and wakes a worker running
 * SaveDocuments. That pass writes whatever is pending, backs up the previous file and bumps that
 * document's counter. CreateDocumentPackage hands the documents, their MD5 hashes and their
 * counters to the cloud sync.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Gravity.Farm
{
    public class DatabaseService
    {
        /// <summary>
        /// Filled only when Load creates a new save; its documents become the live ones directly.
        /// </summary>
        private NewUserData newUserData;

        /// <summary>
        /// The live documents. They stay null until Load succeeds or creates a new save, and the
        /// Find methods return these same objects.
        /// </summary>
        internal Player playerDoc;
        internal Inventory inventoryDoc;
        internal State stateDoc;
        internal Version versionDoc;
        /// <summary>
        /// Holds per-document write counters. SaveDocuments increments them, and
        /// CreateDocumentPackage reports them as docVersion.
        /// </summary>
        internal Metadata metadataDoc;

        // The documents as text, made on the thread that changes them; null when there is
        // nothing to save.
        private string savePlayer;
        private string saveInventory;
        private string saveState;
        private string saveVersion;

        /// <summary>
        /// Runs SaveDocuments off the calling thread; it is started in the constructor and stopped
        /// only by Shutdown.
        /// </summary>
        private WorkerThread worker;
        private readonly object saveLock = new object();

        private EncryptionService encryptionService;
        private StringEnumConverter enumConverter;
        private GameSaveManager gameSaveManager;
        private Stopwatch sw;

        private bool enableDebug = false;

        /// <summary>
        /// Returns the single instance held by Nested, whose construction builds the file paths and
        /// starts the worker.
        /// </summary>
        public static DatabaseService Instance
        {
            get { return Nested.instance; }
        }

        private DatabaseService()
        {
            // Backups live beside these files with a leading underscore, for example _Player.json;
            // see GetBackupPath.
            PlayerDocPath = string.Format("{0}/{1}", Application.persistentDataPath, "Player.json");
            InventoryDocPath = string.Format("{0}/{1}", Application.persistentDataPath, "Inventory.json");
            StateDocPath = string.Format("{0}/{1}", Application.persistentDataPath, "State.json");
            VersionDocPath = string.Format("{0}/{1}", Application.persistentDataPath, "Version.json");
            MetadataDocPath = string.Format("{0}/{1}", Application.persistentDataPath, "Metadata.json");

            enumConverter = new StringEnumConverter();
            gameSaveManager = new GameSaveManager();
            encryptionService = EncryptionService.Instance;
            sw = new Stopwatch();

            worker = new WorkerThread(SaveDocuments);
            worker.Start();
        }

        public void Shutdown()
        {
            worker.Stop();
        }

        /// <summary>
        /// Returns true when a fresh save was created and false when the existing files loaded. For
        /// example, with Inventory.json missing, VerifyFile fails, the NewUserData defaults are
        /// taken, and the four Update calls queue all four files for writing; metadata is written
        /// on the worker's pass.
        /// </summary>
        public bool Load()
        {
            var createNewSave = true;

            if (VerifyFile())
            {
                if (LoadData())
                {
                    createNewSave = false;
                }
                else
                {
                    if (enableDebug)
                    {
                        UnityEngine.Debug.LogFormat("Load data failed");
                    }
                }
            }

            // Create new save
            if (createNewSave)
            {
                if (enableDebug)
                {
                    UnityEngine.Debug.Log("Create new save files.");
                }

                newUserData = DataManager.Instance.Load<NewUserData>("Local/NewUserData");

                versionDoc = newUserData.version;
                playerDoc = newUserData.player;
                inventoryDoc = newUserData.inventory;
                stateDoc = newUserData.state;
                // A fresh Metadata starts from its type's default counters, which the following
                // save passes bump for each document written.
                metadataDoc = new Metadata();

                // Create new save files
                Update(versionDoc);
                Update(playerDoc);
                Update(inventoryDoc);
                Update(stateDoc);
            }

            return createNewSave;
        }

        /// <summary>
        /// Checks only the four document files; LoadData handles Metadata.json.
        /// </summary>
        private bool VerifyFile()
        {
            if (!File.Exists(VersionDocPath))
            {
                if (enableDebug)
                {
                    UnityEngine.Debug.LogFormat("File {0} not exist", VersionDocPath);
                }

                return false;

            }

            if (!File.Exists(PlayerDocPath))
            {
                if (enableDebug)
                {
                    UnityEngine.Debug.LogFormat("File {0} not exist", PlayerDocPath);
                }
                return false;
            }

            if (!File.Exists(InventoryDocPath))
            {
                if (enableDebug)
                {
                    UnityEngine.Debug.LogFormat("File {0} not exist", InventoryDocPath);
                }
                return false;
            }

            if (!File.Exists(StateDocPath))
            {
                if (enableDebug)
                {
                    UnityEngine.Debug.LogFormat("File {0} not exist", StateDocPath);
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Any exception, including one thrown by SaveHelper.Load, is caught here and makes Load
        /// build a new save. In the current-version branch a missing metadata file fails the load,
        /// while the upgrade branch substitutes a new Metadata.
        /// </summary>
        private bool LoadData()
        {
            try
            {
                // Upgrade save may use potential old structure, firstly try loading the version doc
                versionDoc = LoadFromJson<Version>(VersionDocPath);
                if (versionDoc == null)
                {
                    return false;
                }

                // Upgrade if needed
                if (versionDoc.saveVersion != "1.0.0")
                {
                    // 从当前Save版本号升级到最新Save版本        
                    metadataDoc = LoadFromJson<Metadata>(MetadataDocPath) ?? new Metadata();
                    return UpgradeSave();
                }
                else
                {
                    playerDoc = LoadFromJson<Player>(PlayerDocPath);
                    inventoryDoc = LoadFromJson<Inventory>(InventoryDocPath);
                    stateDoc = LoadFromJson<State>(StateDocPath);
                    metadataDoc = LoadFromJson<Metadata>(MetadataDocPath);

                    // Check null
                    if (playerDoc == null || inventoryDoc == null || stateDoc == null || metadataDoc == null)
                    {
                        return false;
                    }

                    return true;
                }
            }
            catch (System.Exception)
            {
                UnityEngine.Debug.LogWarning("Save file corrupted");
                return false;
            }
        }

        /// <summary>
        /// Falls back to the underscore-prefixed backup only when the main file is missing or loads
        /// as null. An exception from SaveHelper.Load propagates to the caller without trying the
        /// backup. Returns default when neither file yields an object.
        /// </summary>
        public T LoadFromJson<T>(string path)
        {
            var obj = TryLoadFromJson<T>(path);
            if (obj != null)
            {
                return obj;
            }

            // load backup
            var backuPath = GetBackupPath(path);
            obj = TryLoadFromJson<T>(backuPath);
            if (obj != null)
            {
                return obj;
            }

            return default(T);
        }

        private T TryLoadFromJson<T>(string path)
        {
            if (!File.Exists(path))
            {
                return default(T);
            }

            return SaveHelper.Load<T>(path, encryptionService);
        }

        /// <summary>
        /// Copies the current file over the backup before writing, so after the write the backup
        /// holds the file's previous contents.
        /// </summary>
        public void SaveToJson(object obj, string path)
        {
            // Create backup
            if (File.Exists(path))
            {
                var backupath = GetBackupPath(path);
                File.Copy(path, backupath, true);
            }

            SaveHelper.Save(obj, path, encryptionService, enumConverter);
        }

        /// <summary>
        /// For example, a path ending in /Player.json maps to /_Player.json in the same directory.
        /// </summary>
        private string GetBackupPath(string path)
        {
            return string.Format("{0}/_{1}", Path.GetDirectoryName(path), Path.GetFileName(path));
        }

        /// <summary>
        /// The version is stamped 1.0.0 and the documents requeued only after
        /// gameSaveManager.UpdateSave reports success. A false result leaves versionDoc unchanged
        /// and makes Load build a new save.
        /// </summary>
        private bool UpgradeSave()
        {
            if (enableDebug)
            {
                UnityEngine.Debug.LogFormat("UpgradeSave");
            }

            if (!gameSaveManager.UpdateSave(versionDoc.saveVersion))
            {
                return false;
            }

            versionDoc.saveVersion = "1.0.0";

            // Resave
            Update(versionDoc);
            Update(playerDoc);
            Update(inventoryDoc);
            Update(stateDoc);

            return true;
        }

        private void SaveDocuments()
        {
            // UpdateAll runs this on its caller's thread while the worker may run it too.
            lock (saveLock)
            {
                if (enableDebug)
                {
                    sw.Reset();
                    sw.Start();
                }

                // Exchange takes the pending string and leaves null in one step. A string set by
                // Update after the take therefore stays pending for the next pass instead of being
                // overwritten with null.
                var json = Interlocked.Exchange(ref savePlayer, null);
                if (json != null)
                {
                    SaveToJson(new JRaw(json), PlayerDocPath);

                    // Counted only when this document was written. For example, two Update(Player)
                    // calls before the worker runs write the second string once and add 1.
                    metadataDoc.playerDocVersion++;
                }

                json = Interlocked.Exchange(ref saveInventory, null);
                if (json != null)
                {
                    SaveToJson(new JRaw(json), InventoryDocPath);

                    metadataDoc.inventoryDocVersion++;
                }

                json = Interlocked.Exchange(ref saveState, null);
                if (json != null)
                {
                    SaveToJson(new JRaw(json), StateDocPath);

                    metadataDoc.stateDocVersion++;
                }

                json = Interlocked.Exchange(ref saveVersion, null);
                if (json != null)
                {
                    SaveToJson(new JRaw(json), VersionDocPath);

                    metadataDoc.versionDocVersion++;
                }

                // Save metadata anyway
                SaveToJson(metadataDoc, MetadataDocPath);

                if (enableDebug)
                {
                    sw.Stop();
                    UnityEngine.Debug.LogFormat("SaveDocuments cost: {0}ms", sw.Elapsed.TotalMilliseconds);
                }
            }
        }

        /// <summary>
        /// Only the newest string is kept; an earlier one that SaveDocuments has not yet taken is
        /// replaced.
        /// </summary>
        public void Update(Player doc)
        {
            if (enableDebug)
            {
                UnityEngine.Debug.LogFormat("Update {0}", doc.GetType().Name);
            }

            savePlayer = JsonConvert.SerializeObject(doc, enumConverter);
            worker.DoWork();
        }

        public void Update(Inventory doc)
        {
            if (enableDebug)
            {
                UnityEngine.Debug.LogFormat("Update {0}", doc.GetType().Name);
            }

            saveInventory = JsonConvert.SerializeObject(doc, enumConverter);
            worker.DoWork();
        }

        public void Update(State doc)
        {
            if (enableDebug)
            {
                UnityEngine.Debug.LogFormat("Update {0}", doc.GetType().Name);
            }

            saveState = JsonConvert.SerializeObject(doc, enumConverter);
            worker.DoWork();
        }

        public void Update(Version doc)
        {
            if (enableDebug)
            {
                UnityEngine.Debug.LogFormat("Update {0}", doc.GetType().Name);
            }

            saveVersion = JsonConvert.SerializeObject(doc, enumConverter);
            worker.DoWork();
        }

        /// <summary>
        /// Serializes the current documents and writes them on the calling thread, returning only
        /// when done. The lock makes it wait for any pass the worker has in progress.
        /// </summary>
        public void UpdateAll()
        {
            savePlayer = JsonConvert.SerializeObject(playerDoc, enumConverter);
            saveInventory = JsonConvert.SerializeObject(inventoryDoc, enumConverter);
            saveState = JsonConvert.SerializeObject(stateDoc, enumConverter);
            saveVersion = JsonConvert.SerializeObject(versionDoc, enumConverter);

            SaveDocuments();
        }

        public Player FindPlayer()
        {
            return playerDoc;
        }

        public Inventory FindInventory()
        {
            return inventoryDoc;
        }

        public State FindState()
        {
            return stateDoc;
        }

        /// <summary>
        /// Dereferences all five documents, so Load must have run first. Data comes from each
        /// document's ToJson rather than the enumConverter serialization used for the files, and
        /// each hash is the MD5 of that string.
        /// </summary>
        public CloudDocumentPackage CreateDocumentPackage()
        {
            var package = new CloudDocumentPackage();

            // Player
            var playerStr = playerDoc.ToJson();
            var playerHash = HashUtility.GetMD5Hash(playerStr);
            package.player.data = playerStr;
            package.player.hash = playerHash;
            package.player.docVersion = metadataDoc.playerDocVersion;

            // Inventory
            var inventoryStr = inventoryDoc.ToJson();
            var inventoryHash = HashUtility.GetMD5Hash(inventoryStr);
            package.inventory.data = inventoryStr;
            package.inventory.hash = inventoryHash;
            package.inventory.docVersion = metadataDoc.inventoryDocVersion;

            // State
            var stateStr = stateDoc.ToJson();
            var stateHash = HashUtility.GetMD5Hash(stateStr);
            package.state.data = stateStr;
            package.state.hash = stateHash;
            package.state.docVersion = metadataDoc.stateDocVersion;

            // Version
            var versionStr = versionDoc.ToJson();
            var versionHash = HashUtility.GetMD5Hash(versionStr);
            package.version.data = versionStr;
            package.version.hash = versionHash;
            package.version.docVersion = metadataDoc.versionDocVersion;

            return package;
        }

        /// <summary>
        /// Holds the single instance, created by the static field initializer.
        /// </summary>
        private class Nested
        {
            internal static readonly DatabaseService instance = new DatabaseService();
        }

        /// <summary>
        /// Assigned in the constructor and used by LoadData, VerifyFile and SaveDocuments for every
        /// read and write.
        /// </summary>
        public readonly string PlayerDocPath;
        public readonly string InventoryDocPath;
        public readonly string StateDocPath;
        public readonly string VersionDocPath;
        public readonly string MetadataDocPath;
    }
}
