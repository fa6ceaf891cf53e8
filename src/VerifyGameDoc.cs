/*
 * A startup task that checks the save's version file in persistent storage. With no file it
 * finishes at once. A saved version that compares greater than 1.0.0 opens a message box instead
 * of finishing.
 */
using UnityEngine;
using Gravity.Farm;
using Version = Gravity.Farm.Version;
using System.IO;
using Newtonsoft.Json;

public class VerifyGameDoc : MonoBehaviour, ITask
{
    public string messageBoxName;

    float progress;

    public float Progress => progress;
    bool done;

    public bool IsDone=> done;

    public void StartTask()
    {
        var versionPath = string.Format("{0}/{1}", Application.persistentDataPath, "Version.json");
        var version = TryLoadFromJson<Version>(versionPath);
        if (version == null)
        {
            done = true;
            progress = 1f;
            return;
        }

        const string actualVersion = "1.0.0";
        var saveVersion = version.saveVersion;

        // On this path done stays false, so the task never reports that it is done.
        if (saveVersion.CompareTo(actualVersion) > 0)
        {
            Debug.LogFormat("Invalid save version {0}, path = {1}", saveVersion, versionPath);
            VerifyGameSaveDocFailed();
            return;
        }
        done = true;
        progress = 1f;
    }

    void VerifyGameSaveDocFailed()
    {
        MessageBoxManager.MessageBoxArgs args = new MessageBoxManager.MessageBoxArgs();
        args.titleText = "版本错误";
        args.messageText = "游戏低版本不能使用高版本存档！";
        args.yesText = "确定";
        args.resultCallback = OnMessageBox;
        MessageBoxManager.Instance.Open(messageBoxName, args);
    }

    void OnMessageBox(MessageBoxResult result)
    {
        if(result == MessageBoxResult.Yes)
        {
            Application.Quit();
        }

        // Runs for every result, after Quit has been requested on Yes.
        MessageBoxManager.Instance.Close(messageBoxName, true);
    }

    T TryLoadFromJson<T>(string path)
    {
        if (!File.Exists(path))
        {
            // A missing file gives the default of T, which StartTask treats as having no save.
            return default(T);
        }

        return SaveHelper.Load<T>(path, EncryptionService.Instance);
    }
}
