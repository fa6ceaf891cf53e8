/*
 * Shared enums, constant tables and single-field structs for ads, analytics, audio, languages,
 * message boxes and data modifiers. None of them holds logic, so every rule lives in the numeric
 * values that other code stores and compares.
 */
using System;
using Gravity.ExcelSerializer;

public enum AdsResult
{
    Finished = 0,
    Skipped = 1,
    Failed = 2,
    NotReady = 3,
    NetworkNotReachable = 4,
}

public enum AdsType
{
    None = 0,
    InterstitialAds = 1,
    RewardedVideo = 2,
    BannerAds = 3,
    NativeAd = 4,
}

public enum AnalyticsProviderType
{
    Unity = 0,
    VIGame = 1,
}

/// <summary>
/// Common is 3, the bitwise OR of InGameAudio (1) and MainMenuAudio (2). A test such as (usage
/// &amp; AudioUsage.InGameAudio) != 0 is therefore true for both InGameAudio and Common.
/// </summary>
[Flags]
public enum AudioUsage
{
    InGameAudio = 1,
    MainMenuAudio = 2,
    Common = 3,
}

public enum GainTypeEnum
{
    Lubster = 0,
    Banana = 1,
    Coconut = 2,
    Mango = 3,
}

public struct GetCharacterAvater
{
    public string itemID;
}

public struct GetRoadAvater
{
    public string itemID;
}

public struct GetTailAvater
{
    public string itemID;
}

public enum Language
{
    CHS = 0,
    CHT = 1,
    JPN = 2,
    ENU = 3,
    FRA = 4,
    DEU = 5,
    SPA = 6,
    POR = 7,
}

/// <summary>
/// Each flag equals 1 shifted left by the matching Language value, so every language set fits in
/// one byte. For example, Language.JPN is 2 and LanguageFlag.JPN is 1 &lt;&lt; 2 = 4. New entries
/// must keep both enums in the same order.
/// </summary>
[Flags]
public enum LanguageFlag
{
    CHS = 1,
    CHT = 2,
    JPN = 4,
    ENU = 8,
    FRA = 16,
    DEU = 32,
    SPA = 64,
    POR = 128,
}

public struct LevelFailed
{
    public string levelID;
}

public struct LevelSuccess
{
    public string levelID;
}

/// <summary>
/// Success is 0, so a default or unassigned MessageBoxExitResult reads as Success.
/// </summary>
public enum MessageBoxExitResult
{
    Success = 0,
    NoMessageBox = 1,
    IgnoreExit = 2,
    Fail = 3,
}

/// <summary>
/// None (0) is the default and differs from Yes, No and Cancel.
/// </summary>
public enum MessageBoxResult
{
    None = 0,
    Yes = 1,
    No = 2,
    Cancel = 3,
}

[IgnoreEnumValidation]
public enum ModifyDataType
{
    None = 0,
    ScoreScale = 1,
    GoldScale = 2,
    ExtraGameTime = 3,
    ExtraStartPointTime = 4,
    BeginRecycleCount = 5,
    ProtectTileBombTimes = 6,
    ExtraDownTimeScale = 7,
    ExtraTileBombTime = 8,
    BombCreatePropobility = 9,
    AlmightyCreatePropobility = 10,
    AccComboScore = 11,
    AccComboCoin = 12,
    DestroyTileScore = 13,
    DestroyTileCoin = 14,
    ClickTileScore = 15,
    ReplaceCreateTime = 16,
    ProtectionCreateCount = 17,
    DangerScore = 18,
    GoalZoneScoreScale = 19,
    TimeMoneyScale = 20,
    AbilityScale = 21,
    GoodsPriceScale = 22,
    SkillReplaceCreatePropobility = 23,
    SkillProtectionCreatePropobility = 24,
    ExplosionProtectAlways = 25,
    AccScoreDuration = 26,
    AccCoinDuration = 27,
}

public enum PesticidePropType
{
    Clamp = 0,
    Insecticide = 1,
}

public static class TagManager
{
    public const string Player = "Player";
    public const string Pickup = "Pickup";
    public const string GoalZone = "GoalZone";
}

public static class TranslationID
{
    public const int Language_Name = 0;
    public const int Game1 = 1;
    public const int Game2 = 2;
    public const int Game3 = 3;
    public const int Game4 = 4;
    public const int Game5 = 5;
    public const int Game6 = 6;
    public const int Game7 = 7;
    public const int Game8 = 8;
    public const int Game9 = 9;
    public const int Game10 = 10;
    public const int UnlockHint = 11;
    public const int ViewAdResult_NotReady = 12;
    public const int Store_NotReady = 13;
}
