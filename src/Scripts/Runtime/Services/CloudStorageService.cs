/*
 * Keeps the server's copy of the four save documents in step with the local ones. A login requests
 * the server's package, and a successful download calls Initialize with it as the diff base, or in
 * Full mode when the server has none. After that, Update calls Sync once per timer period. Sync
 * snapshots the documents into nextPackage on the calling thread and wakes a worker running
 * DoSyncToServer, which uploads the whole snapshot or sends a per-document JSON patch against
 * serverPackage. The reply handlers promote the sent snapshot to serverPackage and clear
 * waitingReply, which blocks further sends while a reply is pending.
 */
using JsonDiffPatchDotNet;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Gravity.Farm
{
    public class CloudStorageService : MonoBehaviour
    {

        /// <summary>
        /// Full sends the whole localPackage through UploadCloudDocument, and Diff sends a
        /// CloudPatchPackage built against serverPackage. Any successful reply switches to Diff. A
        /// failed sync reply drops back to Full, so the next send carries the whole snapshot
        /// instead of a patch.
        /// </summary>
        public enum SyncMode
        {
            Full,
            Diff
        }

        /// <summary>
        /// Read only in Awake, where it is copied into timer.Duration, so changing it afterwards
        /// does not change the period.
        /// </summary>
        public float syncPeriod = 60f;
        /// <summary>
        /// The number of failed uploads tolerated before syncing stops. With 2, the first two
        /// failures raise uploadCounter to 1 and then 2, and the third consecutive failure finds 2
        /// &gt;= 2 and clears enableSync.
        /// </summary>
        public int uploadRetry = 2;
        public bool enableDebug = true;

        /// <summary>
        /// What the server is taken to hold; CreatePatch diffs against it, and each successful
        /// reply replaces it with localPackage.
        /// </summary>
        private CloudDocumentPackage serverPackage;
        /// <summary>
        /// The snapshot being sent. CalculatePatch rewrites its documents' data and hash to match
        /// what the patch produces, and that text becomes the next base.
        /// </summary>
        private CloudDocumentPackage localPackage;
        /// <summary>
        /// The latest snapshot from Sync, written on the calling thread and picked up by the worker
        /// in DoSyncToServer.
        /// </summary>
        private CloudDocumentPackage nextPackage;
        private JsonDiffPatch jdp;

        private SyncMode syncMode;

        private bool initialized;
        private bool enableSync;
        /// <summary>
        /// Counts consecutive upload failures and is reset to 0 only by a successful upload.
        /// </summary>
        private int uploadCounter;
        // Set while an upload or a sync waits for its reply, whose package is the next diff's base.
        private volatile bool waitingReply;

        private WorkerThread worker;
        private SessionController session;

        private Timer timer;
        private Stopwatch sw;

        public bool EnableSync
        {
            set { enableSync = value; }
            get { return enableSync; }
        }

        private static CloudStorageService instance;
        /// <summary>
        /// Searches the scene when the cached instance is null or destroyed, and returns null after
        /// logging when there is none.
        /// </summary>
        public static CloudStorageService Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(CloudStorageService)) as CloudStorageService;
                    if (!instance)
                    {
                        Debug.Log("Can not find CloudStorageService instance");
                    }
                }
                return instance;
            }
        }

        void Awake()
        {
            instance = this;

            timer.Duration = syncPeriod;

            jdp = new JsonDiffPatch();
            sw = new Stopwatch();

            // Requires the SessionController on the same GameObject: a login downloads the
            // server's package, a logout or a disconnect shuts the service down.
            session = GetComponent<SessionController>();
            session.LoggedIn += OnLoggedIn;
            session.LoggedOut += OnLoggedOut;
            var service = ClientNetworkService.Instance;
            service.ReplyDownloadCloudDocumentEvent += OnReplyDownloadCloudDocument;
            service.ReplyUploadCloudDocumentEvent += OnReplyUploadCloudDocument;
            service.ReplySyncCloudDocumentEvent += OnReplySyncCloudDocument;
        }

        /// <summary>
        /// Shuts down first, which only acts when initialized, then detaches from the network reply
        /// events.
        /// </summary>
        void OnDestroy()
        {
            OnLoggedOut();
            var service = ClientNetworkService.Instance;
            service.ReplyDownloadCloudDocumentEvent -= OnReplyDownloadCloudDocument;
            service.ReplyUploadCloudDocumentEvent -= OnReplyUploadCloudDocument;
            service.ReplySyncCloudDocumentEvent -= OnReplySyncCloudDocument;
        }

        void Update()
        {
            // Syncs every syncPeriod while syncing is enabled.
            if (!initialized || !enableSync)
            {
                return;
            }
            timer.Update();
            if (timer.IsEnd)
            {
                timer.Reset();
                Sync();
            }
        }

        /// <summary>
        /// Clearing the cache makes the next Instance read search the scene again.
        /// </summary>
        void OnDisable()
        {
            instance = null;
        }

        private void OnLoggedIn()
        {
            ClientNetworkService.Instance.ServerService.DownloadCloudDocument();
        }

        private void OnLoggedOut()
        {
            if (initialized)
            {
                Shutdown();
            }
        }

        /// <summary>
        /// A failed download leaves the service uninitialized, so Update does not sync until a
        /// later download succeeds.
        /// </summary>
        private void OnReplyDownloadCloudDocument(CloudStorageResult result, CloudDocumentPackage package)
        {
            // Diffs start from the server's documents; a server without any takes the whole package.
            if (result == CloudStorageResult.Success)
            {
                Initialize(package, package != null ? SyncMode.Diff : SyncMode.Full);
            }
        }

        /// <summary>
        /// Sets up a fresh worker bound to DoSyncToServer and clears waitingReply, so the first
        /// Sync can send.
        /// </summary>
        public void Initialize(CloudDocumentPackage serverPackage, SyncMode mode)
        {
            initialized = true;
            this.serverPackage = serverPackage;

            syncMode = mode;
            enableSync = true;
            waitingReply = false;

            worker = new WorkerThread(DoSyncToServer);
            worker.Start();
        }

        /// <summary>
        /// Stops the worker that Initialize created, so it needs a prior Initialize; OnLoggedOut
        /// calls it only when initialized.
        /// </summary>
        public void Shutdown()
        {
            initialized = false;
            enableSync = false;

            serverPackage = null;
            localPackage = null;

            worker.Stop();
        }

        /// <summary>
        /// The new snapshot replaces any nextPackage the worker has not taken yet, so only the
        /// newest state is sent.
        /// </summary>
        public void Sync()
        {
            if (!initialized)
            {
                Debug.LogError("CloudStorageService is not initialized.");
                return;
            }

            // Made here, on the thread that changes the documents; the worker only compares and sends.
            nextPackage = DatabaseService.Instance.CreateDocumentPackage();
            worker.DoWork();
        }

        /// <summary>
        /// On failure serverPackage is left as it was and the mode becomes Full, so the next
        /// DoSyncToServer uploads the whole snapshot. On success the patched localPackage becomes
        /// the new base.
        /// </summary>
        private void OnReplySyncCloudDocument(CloudStorageResult result)
        {
            if (result != CloudStorageResult.Success)
            {
                Debug.LogErrorFormat("OnReplySyncCloudDocument, result={0}", result);

                syncMode = SyncMode.Full;
                waitingReply = false;

                return;
            }

            // Success

            serverPackage = localPackage;
            syncMode = SyncMode.Diff;
            waitingReply = false;
        }

        /// <summary>
        /// A failure keeps the mode and base unchanged and only counts toward uploadRetry. Once
        /// enableSync is cleared, Update stops calling Sync until EnableSync is set again.
        /// </summary>
        private void OnReplyUploadCloudDocument(CloudStorageResult result)
        {
            if (result != CloudStorageResult.Success)
            {
                Debug.LogErrorFormat("OnReplyUploadCloudDocument, result={0}", result);

                if (uploadCounter >= uploadRetry)
                {
                    enableSync = false;
                }
                else
                {
                    uploadCounter++;
                }
                waitingReply = false;
                return;
            }

            // Success

            uploadCounter = 0;
            syncMode = SyncMode.Diff;
            serverPackage = localPackage;
            waitingReply = false;
        }

        private void DoSyncToServer()
        {
            // While a reply is pending, this snapshot is skipped rather than queued, and a later
            // period sends a newer one.
            if (waitingReply)
            {
                return;
            }

            if (enableDebug)
            {
                sw.Reset();
                sw.Start();
            }

            // Taken before the reply arrives, so the reply handlers promote exactly this snapshot
            // to serverPackage.
            localPackage = nextPackage;
            var changed = true;

            if (syncMode == SyncMode.Full)
            {
                waitingReply = true;
                ClientNetworkService.Instance.ServerService.UploadCloudDocument(localPackage);
            }
            else
            {
                // Diff mode dereferences serverPackage, so it must hold a package at this point.
                var package = CreatePatch();
                if (CheckChanged(package))
                {
                    waitingReply = true;
                    ClientNetworkService.Instance.ServerService.SyncCloudDocument(package);
                }
                else
                {
                    // no changes
                    changed = false;
                }
            }

            if (enableDebug)
            {
                sw.Stop();
                Debug.LogFormat("SyncToServer, elapsed={0}ms, mode={1}, changed={2}",
                    sw.Elapsed.TotalMilliseconds, syncMode, changed);
            }
        }

        /// <summary>
        /// True when any of the four document patches reports a change.
        /// </summary>
        private bool CheckChanged(CloudPatchPackage package)
        {
            var changed = false;
            changed |= CheckChanged(package.player);
            changed |= CheckChanged(package.inventory);
            changed |= CheckChanged(package.state);
            changed |= CheckChanged(package.version);
            return changed;
        }

        /// <summary>
        /// A differing document version counts as a change even when the JSON text is identical.
        /// </summary>
        private bool CheckChanged(CloudPatch patch)
        {
            // Simple strategy. Check doc versions first.
            // Because it is easier to check than content diff.
            if (patch.sourceDocVersion != patch.targetDocVersion)
            {
                return true;
            }

            // Check content diff
            if (patch.diff != null)
            {
                return true;
            }

            return false;
        }

        private CloudPatchPackage CreatePatch()
        {
            CloudPatchPackage package = new CloudPatchPackage();
            CalculatePatch(serverPackage.player, localPackage.player, package.player);
            CalculatePatch(serverPackage.inventory, localPackage.inventory, package.inventory);
            CalculatePatch(serverPackage.state, localPackage.state, package.state);
            CalculatePatch(serverPackage.version, localPackage.version, package.version);
            return package;
        }

        /// <summary>
        /// Turns CRLF line breaks into LF, so the same document text yields the same MD5 wherever
        /// it is produced.
        /// </summary>
        public static string FormatString(string str)
        {
            // Replace carriage return with line feed
            return str.Replace("\r\n", "\n");
        }

        /// <summary>
        /// Fills one patch from a server document and its local counterpart. When jdp.Diff finds no
        /// difference, the patch keeps only the two versions and target is left alone. Otherwise
        /// the diff is applied to source, and the result with CRLF turned to LF replaces
        /// target.data. Its MD5 goes into both target.hash and patch.hash, so the hash that is sent
        /// matches the text that becomes the next base.
        /// </summary>
        private void CalculatePatch(CloudDocument source, CloudDocument target, CloudPatch patch)
        {
            // Only doc version is required here.
            patch.sourceDocVersion = source.docVersion;
            patch.targetDocVersion = target.docVersion;

            // Calculate json diff
            var diff = jdp.Diff(source.data, target.data);
            if (diff != null)
            {
                // Apply patch immediately

                var data = jdp.Patch(source.data, diff);

                // Solve the issue of Diff/Patch inconsistency.
                // Due to hardware difference, somehow jdp generates different result.
                data = FormatString(data);

                var hash = HashUtility.GetMD5Hash(data);

                // Let these two equals
                target.data = data;
                target.hash = hash;

                patch.diff = diff;
                patch.hash = hash;
            }
        }
    }
}
