namespace Gravity.Farm
{
    /// <summary>
    /// The remote game server's requests; each answers through ClientNetworkService's events.
    /// </summary>
    public interface IServerNetworkService
    {
        void CreateAccount(AccountArgs args);
        void Login(AccountArgs args);
        void Logout();
        void Reconnect(ReconnectArgs args);
        void GetServerVersion();
        void SetPlatformInfo(PlatformInfo info);
        void DownloadCloudDocument();
        void UploadCloudDocument(CloudDocumentPackage package);
        void SyncCloudDocument(CloudPatchPackage args);
    }
}
