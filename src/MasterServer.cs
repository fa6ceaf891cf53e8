/*
 * Holds the CDN base URL and the current server config for the startup tasks, reached through a
 * singleton that is found on demand. Awake registers the instance with a default config that has
 * every option off, which DownloadConfigTask may replace.
 */
using UnityEngine;

/// <summary>
/// 主服务器，用于下载模块和配置更新
/// </summary>
public class MasterServer : MonoBehaviour
{
    public string cdnUrl;

    #region Nested Types
    public class Config
    {
        public bool enableGameServer;
        public string gameServer;
        public int gameServerPort;

        public bool enablePatchServer;
        public int[] patchVersions;
    }
    #endregion

    internal Config currentConfig;

    #region MonoBehavior Implements
    void Awake()
    {
        instance = this;

        currentConfig = new Config();
    }

    void OnDisable()
    {
        // Clearing the instance makes Instance search the scene again; if no object is found, it
        // logs and returns null.
        instance = null;
    }
    #endregion

    #region Public Methods
    static MasterServer instance;
    public static MasterServer Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(MasterServer)) as MasterServer;
                if (!instance)
                    Debug.Log("Can not find MasterServer instance");
            }
            return instance;
        }
    }
    #endregion
}
