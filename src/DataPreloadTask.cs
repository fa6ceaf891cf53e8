/*
 * Loads each listed data file as a TextAsset from asset bundles, one at a time. Each file is
 * handed to DataManager together with the type named in its entry. It uses the asset bundle
 * manager that CheckPatchTask sets up. Progress rises as items finish, and a failed load opens a
 * message box that offers to quit.
 */
using System;
using AssetBundles;
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 数据预加载任务
/// 这些数据可以被外部程序直接引用，而不会触发AssetBundle的加载
/// </summary>
public class DataPreloadTask : MonoBehaviour, ITask
{
    #region Nested Types
    [System.Serializable]
    public class DataItem
    {
        public string path;
        /// <summary>
        /// Resolved with Type.GetType, which gives null when the name cannot be found.
        /// </summary>
        public string typeName;
    }
    #endregion

    #region Fields
    public string messageBoxName;

    public List<DataItem> dataList;

    float progress;
    bool done = false;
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
            return done;
        }
    }

    #region ITask implements
    public void StartTask()
    {
        StartCoroutine(PreLoadData());
    }
    #endregion

    #region Preload data
    void OnAssetBundleFailed(DataItem item)
    {
        Debug.LogErrorFormat("Failed to load data {0}", item.path);

        MessageBoxManager.MessageBoxArgs args = new MessageBoxManager.MessageBoxArgs();
        args.titleText = "数据错误";
        args.messageText = "游戏资源读取错误！";
        args.yesText = "确定";
        args.resultCallback = OnMessageBox;
        MessageBoxManager.Instance.Open(messageBoxName, args);
    }
    void OnMessageBox(MessageBoxResult result)
    {
        if (result == MessageBoxResult.Yes)
        {
            // 退出游戏
            Application.Quit();
        }
        MessageBoxManager.Instance.Close(messageBoxName);
    }

    IEnumerator PreLoadData()
    {
        for (int i = 0; i < dataList.Count; i++)
        {
            var item = dataList[i];
            yield return StartCoroutine(LoadFromAssetBundle(item));
            // Set after each item, so with four items Progress reads 0, 0.25, 0.5 and 0.75, then 1
            // after the loop.
            progress = (float)i / dataList.Count;
            yield return null;
        }

        progress = 1;
        done = true;
    }
    IEnumerator LoadFromAssetBundle(DataItem item)
    {
        // Example: path "Items/Seeds" becomes "Data/Items/Seeds", loaded as asset "Seeds" from the
        // bundle named by the lowercased directory part.
        string path = string.Format("{0}/{1}", "Data", item.path);

        var itemType = Type.GetType(item.typeName);

        string assetBundleName = Path.GetDirectoryName(path).ToLower();
        string assetName = Path.GetFileName(path);
        var request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(TextAsset));
        // A null request means the load could not start, and it is reported the same way as a
        // missing asset.
        if (request == null)
        {
            OnAssetBundleFailed(item);
            yield break;
        }

        yield return StartCoroutine(request);

        var textAsset = request.GetAsset<TextAsset>();
        if (textAsset == null)
        {
            OnAssetBundleFailed(item);
            yield break;
        }

        DataManager.Instance.PreLoad(item.path, itemType, textAsset);
    }
    #endregion
}
