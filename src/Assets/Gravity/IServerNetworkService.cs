using System;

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
        void SetUsername(String username);
        void SetUserIcon(String icon);
        void SetPlayerLevel(int level);
        void SetDeviceToken(string deviceToken);
        void SetPlatformInfo(PlatformInfo info);
        void GetAccountData();
        void GetGameStateData();
        void GetMailboxData();
        void GetSocialData();
        void ReadMail(int mailID);
        void ClaimMailReward(int mailID);
        void StartLadderTournament();
        void GetLadderRank();
        void GetNoticeboard();
        void RedeemGift(string code);
        void SendServiceMail(ServiceMailMessage mail);
        void GetPopup();
        void DownloadCloudDocument();
        void UploadCloudDocument(CloudDocumentPackage package);
        void SyncCloudDocument(CloudPatchPackage args);
    }
}
