/*
 * Downloads the server config JSON from the CDN and, if it parses, makes it MasterServer's current
 * config. A failed download, an empty text or a parse error is logged and the earlier config
 * stays. The task finishes in every case, so later steps always run.
 */
using System;
using System.Collections;
using System.Reflection;
using Gravity;
using UnityEngine;

public class DownloadConfigTask : MonoBehaviour, ITask
{
    #region Fields
    public string configUri = "config/serverConfig.json";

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
        StartCoroutine(DoWork());
    }
    #endregion

    IEnumerator DoWork()
    {
        // Example: with the default configUri this is {cdnUrl}/config/serverConfig.json.
        var cdnUrl = string.Format("{0}/{1}", MasterServer.Instance.cdnUrl, configUri);
        logger.Info("Download config from {0}", cdnUrl);

        var www = new WWW(cdnUrl);
        yield return www;


        MasterServer.Config config = null;
        if (string.IsNullOrEmpty(www.error))
        {
            var text = www.text;
            if(string.IsNullOrEmpty(text))
            {
                logger.Warn("Invalid config.");
            }
            else
            {
                try
                {
                    config = text.FromJson<MasterServer.Config>();
                }
                catch (Exception)
                {
                    logger.Error("Invalid config.");
                }
            }
        }
        else
        {
            logger.Warn("Failed to download config.");
        }

        if(config != null)
        {
            logger.Info("Download config success. config={0}", config.ToJson());
            MasterServer.Instance.currentConfig = config;
        }

        progress = 1;
        done = true;
    }
    /// <summary>
    /// Inside a static field initializer the current method is the type initializer, so
    /// DeclaringType is this class.
    /// </summary>
    static readonly Gravity.ILogger logger = new Gravity.UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);
}
