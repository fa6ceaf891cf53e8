/*
 * Farm enums and constants: result codes for accounts, cloud storage, daily rewards, friends,
 * gacha boxes, gifts and hearts, message type codes for two client services, and fixed
 * configuration values. Every result enum puts Success at 0, so a default value reads as success.
 * Codes should be compared as typed enums, because the same name can carry different numbers in
 * different enums.
 */
using System;
using Gravity.ExcelSerializer;

namespace Gravity.Farm
{
    /// <summary>
    /// NeedOnline is 11 here, 4 in DailyRewardResult and GiftResult, and 7 in GachaboxResult. An
    /// int taken from one of these enums therefore cannot be cast to another.
    /// </summary>
    public enum AccountResult
    {
        Success = 0,
        InvalidArgument = 1,
        InvalidAccountID = 2,
        InvalidAccountPassword = 3,
        AccountAlreadyExists = 4,
        InvalidUsername = 5,
        InvalidIcon = 6,
        InvalidDeviceToken = 7,
        InvalidPlatform = 8,
        InvalidChannelID = 9,
        InvalidPlatformInfo = 10,
        NeedOnline = 11,
    }

    public enum AdCategory
    {
        None = 0,
        GetAvatar = 1,
        GetTrail = 2,
        GetRoad = 3,
        LevelFailed = 4,
        ExitGame = 5,
        BackGame = 6,
        FreeRevive = 7,
        FreeDiamond = 8,
        ShopFreeDiamond = 9,
        MainMenuBanner = 10,
        GameSplash = 11,
        LevelSuccess = 12,
        DoubleDiamond = 13,
        OpenTreasure = 14,
        FreeGacahbox = 15,
        GameAwaken = 16,
        Unlock = 17,
    }

    /// <summary>
    /// Values run CountDown 0, CountDownComplete 1, Finish 2.
    /// </summary>
    public enum AdsItemSate
    {
        CountDown = 0,
        CountDownComplete = 1,
        Finish = 2,
    }

    /// <summary>
    /// Members are powers of two, so several pop-ups combine in one value. For example, VIPPopItem
    /// | SignInPopItem = 5, and None (0) means no pop-up.
    /// </summary>
    [Flags]
    public enum BeginGamePopItem
    {
        None = 0,
        VIPPopItem = 1,
        NoticePopItem = 2,
        SignInPopItem = 4,
    }

    public enum BuyStaminaType
    {
        None = 0,
        Stamina = 1,
        StaminaLimit = 2,
    }

    /// <summary>
    /// Values run A 0, B 1, C 2, S 3, so an integer comparison ranks S above C.
    /// </summary>
    public enum CharacterGrade
    {
        A = 0,
        B = 1,
        C = 2,
        S = 3,
    }

    public enum CharacterUnlockType
    {
        Payment = 0,
        Collection = 1,
    }

    /// <summary>
    /// The message codes are explicit and not sequential, and each is unique within this enum and
    /// fits in 16 bits. The five names shared with ClientServiceMsgType carry the same numbers in
    /// both enums: ReplyCreateAccount 39017, ReplyLogin 60295, ReplyLogout 46145, ReplySetUsername
    /// 38905 and ReplySetUserIcon 17426. Keeping them equal lets one code be read through either
    /// enum, so a change to one must be made in both.
    /// </summary>
    public enum ClientNetworkServiceMsgType
    {
        ReplyCreateAccount = 39017,
        ReplyLogin = 60295,
        ReplyLogout = 46145,
        ReplyReconnect = 55608,
        ReplyGetServerVersion = 23190,
        ReplySetUsername = 38905,
        ReplySetUserIcon = 17426,
        ReplySetPlayerLevel = 55331,
        ReplySetDeviceToken = 49423,
        ReplySetPlatformInfo = 6290,
        PushAccountData = 47000,
        PushGameStateData = 29861,
        PushMailboxData = 18766,
        PushSocialData = 18156,
        PushSystemEvent = 58754,
        ReplyReadMail = 55693,
        ReplySendServiceMail = 8785,
        ReplyDownloadCloudDocument = 1391,
        ReplyUploadCloudDocument = 50946,
        ReplySyncCloudDocument = 15988,
    }

    /// <summary>
    /// NotifyError (12565) appears only in this enum. Every value here is unique, and the largest
    /// is 65508.
    /// </summary>
    public enum ClientServiceMsgType
    {
        NotifyError = 12565,
        ReplyCreateAccount = 39017,
        ReplyLogin = 60295,
        ReplyLogout = 46145,
        ReplySetUsername = 38905,
        ReplySetUserIcon = 17426,
        PushPlayerData = 10033,
        PushInventoryData = 65508,
        PushStateData = 27345,
        ReplyBuyShopItem = 39359,
        ReplyBuyItem = 64934,
        ReplyGetViewAdCountDown = 25252,
        ReplyViewAd = 15709,
        ReplySetTutorialState = 19462,
        ReplyGetTutorialState = 17161,
        ReplySetTutorialFlag = 16462,
        ReplyGetTutorialFlag = 20314,
        ReplyCompleteCurrentAction = 2396,
        ReplyChooseSpeciesType = 63825,
        ReplySellProduct = 48874,
        ReplyUnlockFarm = 27903,
        ReplyUnlockSpecies = 62102,
        ReplySellSpecies = 36290,
        ReplySetSkin = 29435,
    }

    public enum CloudStorageResult
    {
        Success = 0,
        InvalidArgument = 1,
        InvalidHash = 2,
        InvalidVersion = 3,
        InvalidPatch = 4,
    }

    /// <summary>
    /// These are compile-time constants, so each value is copied into every use when compiled, and
    /// a change takes effect only after the code that uses it is rebuilt.
    /// </summary>
    public static class Config
    {
        public const int UnitLevelAmount = 10;
        public const int DailyAdsGachaboxAmount = 2;
        public const int DailyAdsGacahboxPayment = 15;
        public const int MaxDailyRewardDays = 7;
        public const int PlayerHPAmount = 3;
        public const int MaxPlayerLevel = 3;
    }

    public enum CurrencyType
    {
        Gold = 0,
        Diamond = 1,
        CNY = 2,
    }

    public enum DailyMissionType
    {
        Game = 0,
        Level = 1,
        Collect = 2,
    }

    public enum DailyRewardResult
    {
        Success = 0,
        AlreadyClaimed = 1,
        SignBroken = 2,
        TypeBSuccess = 3,
        NeedOnline = 4,
    }

    public enum DevicePlatform
    {
        Android = 0,
        iOS = 1,
    }

    public enum FarmResult
    {
        Success = 0,
        Fail = 1,
        InvalidFarmSystem = 2,
        InvalidSpecies = 3,
        InvalidProduct = 4,
    }

    public enum FarmSystemType
    {
        Farmland = 0,
        Poultry = 1,
        Livestock = 2,
        Shellkeeping = 3,
        Fruiter = 4,
        Fishpond = 5,
    }

    public enum FriendNotificationState
    {
        None = 0,
        Received = 1,
        Accepted = 2,
        Rejected = 3,
        Deleted = 4,
    }

    public enum FriendResult
    {
        Success = 0,
        Failed = 1,
        InvalidFriendID = 2,
        InvalidNotificationID = 3,
        InvalidNotificationState = 4,
        AlreadyBeenFriends = 5,
    }

    public enum GachaboxResult
    {
        Success = 0,
        InvalidGachaboxType = 1,
        InvalidItemType = 2,
        InvalidItemID = 3,
        InvalidAmount = 4,
        NotEnoughGold = 5,
        NotEnoughRuble = 6,
        NeedOnline = 7,
        AlreadyCountdown = 8,
        OtherItemCountdown = 9,
        AlreadyCountdownComplete = 10,
        AdsFailed = 11,
        NeedViewAdClaim = 12,
    }

    /// <summary>
    /// None (0) sits below three tiers that ascend Normal 1, Middle 2, Advance 3.
    /// </summary>
    public enum GachaboxType
    {
        None = 0,
        Normal = 1,
        Middle = 2,
        Advance = 3,
    }

    /// <summary>
    /// None is 3, not 0, so default(GameLevelModeType) is StoryMode rather than None.
    /// </summary>
    public enum GameLevelModeType
    {
        StoryMode = 0,
        EndlessMode = 1,
        TutorialModel = 2,
        None = 3,
    }

    public enum GameStateResult
    {
        Success = 0,
        Failed = 1,
        InvalidPlayerLevel = 2,
    }

    public enum GiftResult
    {
        Success = 0,
        InvalidCode = 1,
        ExpiredCode = 2,
        AlreadyRedeemed = 3,
        NeedOnline = 4,
    }

    public enum GrowthItemType
    {
        None = 0,
        Role = 1,
        Weapon = 2,
        Equipment = 3,
        Pet = 4,
    }

    /// <summary>
    /// The same names carry different numbers in GachaboxResult: NotEnoughGold is 4 here but 5
    /// there, and NotEnoughRuble is 5 here but 6 there.
    /// </summary>
    [IgnoreEnumValidation]
    public enum HeartResult
    {
        Success = 0,
        InvalidShopItem = 1,
        InvalidItemID = 2,
        InvalidAmount = 3,
        NotEnoughGold = 4,
        NotEnoughRuble = 5,
        NotEnoughHeart = 6,
        ReachMaxContainerCapacity = 7,
        ReachHeartDailyBuyMaxNumber = 8,
        ReachContainerDailyBuyMaxNumber = 9,
    }
}
