/*
 * Numbers each game-server request with a 16-bit code, counting up from 1, so no request uses 0
 * and every code must fit 0 to 65535.
 */
using System;

namespace Gravity.Farm
{
    /// <summary>
    /// Request codes ServerNetworkServiceProxy writes first in each message to the game server.
    /// </summary>
    public enum NetMsgCode : UInt16
    {
        /// <summary>
        /// These numbers are what goes on the wire, so an existing request must keep its value and
        /// a new request takes a new, unused number.
        /// </summary>
        Create_Account = 1,
        Login = 2,
        Logout = 3,
        Reconnect = 4,
        Get_ServerVersion = 5,
        Set_Username = 6,
        Set_UserIcon = 7,
        Set_PlayerLevel = 8,
        Set_DeviceToken = 9,
        Set_PlatformInfo = 10,
        Get_AccountData = 11,
        Get_GameStateData = 12,
        Get_MailboxData = 13,
        Get_SocialData = 14,
        Read_Mail = 15,
        Claim_MailReward = 16,
        Start_LadderTournament = 17,
        Get_LadderRank = 18,
        Req_Noticeboard = 19,
        Redeem_Gift = 20,
        Send_ServiceMail = 21,
        Get_Popup = 22,
        Download_CloudDocument = 23,
        Upload_CloudDocument = 24,
        Sync_CloudDocument = 25,
    }
}
