// Stands in for the AssetBundleManager plug-in (namespace AssetBundles). Bundles are plain folders
// under a base location (a local path, a file:// URL or an http(s):// URL): a bundle is a folder
// and an asset a file in it. Initialize succeeds when the manifest file (ManifestFileName) exists
// at the root. Local files are read from disk; http(s) goes through UnityEngine.WWW. Assets load
// as TextAsset holding the file's text.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;

namespace AssetBundles
{
    public class AssetBundleManager
    {
        public enum LogMode
        {
            All,
            JustErrors
        }

        public const string ManifestFileName = "AssetBundles.manifest";

        /// <summary>Resources text asset that names the development bundle server's URL.</summary>
        const string DevelopmentServerResource = "AssetBundleServerURL";

        public static LogMode logMode = LogMode.All;

        public static string BaseDownloadingURL { get; private set; }

        /// <summary>The manifest's text once Initialize succeeded, else null.</summary>
        public static TextAsset AssetBundleManifestObject { get; private set; }

        public static void SetSourceAssetBundleURL(string url)
        {
            BaseDownloadingURL = url.EndsWith("/") ? url : url + "/";
        }

        public static void SetDevelopmentAssetBundleServer()
        {
            var urlFile = Resources.Load<TextAsset>(DevelopmentServerResource);
            string url = urlFile != null ? urlFile.text.Trim() : null;
            if (string.IsNullOrEmpty(url))
            {
                Debug.LogError("Development server URL could not be found.");
                return;
            }
            SetSourceAssetBundleURL(url);
        }

        public static void Reset()
        {
            BaseDownloadingURL = null;
            AssetBundleManifestObject = null;
        }

        public static AssetBundleLoadManifestOperation Initialize()
        {
            if (BaseDownloadingURL == null)
            {
                Debug.LogError("AssetBundleManager: no source URL set.");
                return null;
            }
            Log("Initialize from " + BaseDownloadingURL);
            return new AssetBundleLoadManifestOperation();
        }

        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
        {
            if (AssetBundleManifestObject == null)
            {
                Debug.LogError("AssetBundleManager: call Initialize before loading assets.");
                return null;
            }
            Log(string.Format("Loading {0} from {1} bundle", assetName, assetBundleName));
            return new AssetBundleLoadAssetOperation(assetBundleName, assetName);
        }

        internal static void SetManifest(TextAsset manifest)
        {
            AssetBundleManifestObject = manifest;
            if (manifest == null)
            {
                Debug.LogError("AssetBundleManager: no manifest at " + BaseDownloadingURL);
            }
        }

        static void Log(string message)
        {
            if (logMode == LogMode.All)
            {
                Debug.Log("[AssetBundleManager] " + message);
            }
        }

        static bool IsRemote(string url)
        {
            return url.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Reads a file below the base location and hands its text (null when missing) to done.
        /// Locally, an asset name also matches a file of that name with an extension, in any case.</summary>
        internal static IEnumerator ReadText(string directory, string fileName, Action<string> done)
        {
            string baseUrl = BaseDownloadingURL;
            if (IsRemote(baseUrl))
            {
                var www = new WWW(baseUrl + directory + fileName);
                yield return www;
                done(string.IsNullOrEmpty(www.error) ? www.text : null);
                yield break;
            }
            string folder = baseUrl.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? baseUrl.Substring(7) : baseUrl;
            folder = Path.Combine(folder, directory);
            string path = Path.Combine(folder, fileName);
            if (!File.Exists(path) && Directory.Exists(folder))
            {
                path = Directory.GetFiles(folder).FirstOrDefault(f =>
                    string.Equals(Path.GetFileName(f), fileName, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileNameWithoutExtension(f), fileName, StringComparison.OrdinalIgnoreCase));
            }
            done(path != null && File.Exists(path) ? File.ReadAllText(path) : null);
        }
    }
}
