/*
 * Points the asset bundle manager at patch bundles on the CDN or at bundles shipped in
 * StreamingAssets, and finishes the task only once a manifest loads. Remote bundles are used only
 * when the device has network and the downloaded config both enables the patch server and lists
 * currentPatchVersion. A failed remote setup resets the manager and retries locally. If the local
 * bundles also fail, a message box offers to quit and isDone stays false.
 */
using System;
using System.Linq;
using AssetBundles;
using UnityEngine;
using System.Collections;

public class CheckPatchTask : MonoBehaviour, ITask
{
    #region Fields
    /// <summary>
    /// Must appear in the config's patchVersions for the patch path to be used.
    /// </summary>
    public int currentPatchVersion = 100;

    public string bundleUri;
    public string messageBoxName;
    public bool enableDebug;

    float progress;
    bool isDone = false;

    bool successFlag = false;
    #endregion

    public float Progress
    {
        get
        {
            return progress;
        }
    }

    public bool IsDone
    {
        get
        {
            return isDone;
        }
    }

    #region ITask implements
    public void StartTask()
    {
        StartCoroutine(Initialize());
    }
    #endregion

    #region 
    IEnumerator Initialize()
    {
        // ignore error log
        AssetBundleManager.logMode = AssetBundleManager.LogMode.JustErrors;

        // set local path
        string localPath = string.Format("{0}/AssetBundles/", Application.streamingAssetsPath);
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // On iOS the local folder is read through a file URL.
            localPath = string.Format("file://{0}", localPath);
        }

        var useLocal = false;
        // Taken from MasterServer, so a config from DownloadConfigTask applies only if that task
        // ran first. The default Config has enablePatchServer false, which selects local bundles
        // before the null patchVersions is ever read.
        var config = MasterServer.Instance.currentConfig;
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            useLocal = true;
        }
        else if (!config.enablePatchServer)
        {
            useLocal = true;
        }
        else if (!config.patchVersions.Contains(currentPatchVersion))
        {
            useLocal = true;
        }
        else
        {
            useLocal = false;
        }

        if (useLocal)
        {
            yield return StartCoroutine(InitializeManager(localPath));
        }
        else
        {
            // set patch path
            string patchPath = string.Format("{0}/{1}/v{2}/", MasterServer.Instance.cdnUrl, bundleUri, currentPatchVersion);
            // Example: currentPatchVersion 100 gives {cdnUrl}/{bundleUri}/v100/.
            yield return StartCoroutine(InitializeManager(patchPath));
        }
        if (successFlag)
        {
            OnAssetBundleSuccess();
            yield break;
        }

        if (useLocal)
        {
            // A local failure has no further fallback.
            OnLocalAssetBundleFailed();
            yield break;
        }

        // 打补丁失败就使用本地资源
        if (enableDebug)
        {
            Debug.Log("Failed to download server AssetBundles, use local instead.");
        }
        // Clears the state left by the failed remote attempt before the manager is pointed at the
        // local folder.
        AssetBundleManager.Reset();
        yield return StartCoroutine(InitializeManager(localPath));
        if (successFlag)
        {
            OnAssetBundleSuccess();
            yield break;
        }

        OnLocalAssetBundleFailed();
    }
    void OnLocalAssetBundleFailed()
    {
        if (enableDebug)
        {
            Debug.LogFormat("Failed to load local AssetBundle.");
        }
        MessageBoxManager.MessageBoxArgs args = new MessageBoxManager.MessageBoxArgs();
        args.titleText = "数据错误";
        args.messageText = "游戏资源错误\n请重新安装游戏！";
        args.yesText = "确定";
        args.resultCallback = OnMessageBox;
        MessageBoxManager.Instance.Open(messageBoxName, args);
    }
    void OnAssetBundleSuccess()
    {
        if (enableDebug)
        {
            Debug.LogFormat("AssetBundle initialized.");
        }
        isDone = true;
        progress = 1;
    }
    void OnMessageBox(MessageBoxResult result)
    {
        if (result == MessageBoxResult.Yes)
        {
            Application.Quit();
        }
        // Any answer other than Yes only closes the box, so the task stays unfinished.
        MessageBoxManager.Instance.Close(messageBoxName);
    }
    IEnumerator InitializeManager(string url)
    {
        // A null url selects the manager's development bundle server instead of a folder or CDN
        // path.
        if (url == null)
        {
            if (enableDebug)
            {
                Debug.LogFormat("Initialize Manager with development mode.");
            }
            AssetBundleManager.SetDevelopmentAssetBundleServer();
        }
        else
        {
            if (enableDebug)
            {
                Debug.LogFormat("Initialize Manager. url={0}", url);
            }
            AssetBundleManager.SetSourceAssetBundleURL(url);
        }

        var request = AssetBundleManager.Initialize();
        // A null request leaves nothing to wait on; success is judged from the manifest below in
        // either case.
        if (request != null)
        {
            yield return StartCoroutine(request);
        }

        // Coroutines return no value, so the result is passed back in this field, which Initialize
        // reads right after each call.
        successFlag = (AssetBundleManager.AssetBundleManifestObject != null);
    }
    #endregion
}
