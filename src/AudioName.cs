/// <summary>
/// Lists sound effect names as string constants, each tagged through AudioNameAttribute with the
/// AudioUsage group it belongs to. Every constant's value matches its identifier exactly, so code
/// can name a sound by a compile-checked identifier instead of a typed string. The attribute
/// derives from PropertyAttribute and can only be placed on fields; its usage field can be read by
/// reflection over AudioName's fields to collect the sounds of one group.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Field)]
public class AudioNameAttribute : UnityEngine.PropertyAttribute
{
    /// <summary>
    /// Holds the group given to the constructor; it stays at the enum's default value when the
    /// parameterless constructor is used.
    /// </summary>
    public AudioUsage usage;
    public AudioNameAttribute(AudioUsage p_usage)
    {
        usage = p_usage;
    }
    /// <summary>
    /// Parameterless form for tagging a field without choosing a group.
    /// </summary>
    public AudioNameAttribute()
    {
    }
}

/// <summary>
/// Only const string fields marked with the attribute are shown here; adding a sound means adding
/// one line with both a value and a group.
/// </summary>
public class AudioName
{
    /// <summary>
    /// Common group, tagged AudioUsage.Common; the value keeps the identifier's spelling, so
    /// renaming the identifier alone leaves the string, and any lookup by it, unchanged.
    /// </summary>
    [AudioNameAttribute(AudioUsage.Common)] public const string CatBuy = "CatBuy";
    [AudioNameAttribute(AudioUsage.Common)] public const string CatError = "CatError";
    [AudioNameAttribute(AudioUsage.Common)] public const string CatFinishBuy = "CatFinishBuy";
    [AudioNameAttribute(AudioUsage.Common)] public const string ClickShop = "ClickShop";
    [AudioNameAttribute(AudioUsage.Common)] public const string EnterShop = "EnterShop";
    [AudioNameAttribute(AudioUsage.Common)] public const string Night = "Night";
    [AudioNameAttribute(AudioUsage.Common)] public const string NoProduct = "NoProduct";
    [AudioNameAttribute(AudioUsage.Common)] public const string PayGold = "PayGold";
    [AudioNameAttribute(AudioUsage.Common)] public const string PigBuy = "PigBuy";
    [AudioNameAttribute(AudioUsage.Common)] public const string PigCorrect = "PigCorrect";
    [AudioNameAttribute(AudioUsage.Common)] public const string PigError = "PigError";
    [AudioNameAttribute(AudioUsage.Common)] public const string Rest = "Rest";
    [AudioNameAttribute(AudioUsage.Common)] public const string ShopError = "ShopError";
    [AudioNameAttribute(AudioUsage.Common)] public const string ShopWelcome = "ShopWelcome";
    [AudioNameAttribute(AudioUsage.Common)] public const string ShopYes = "ShopYes";


    /// <summary>
    /// InGameAudio group; each value repeats its identifier character for character, including the
    /// spellings of VCreatPond and FruitBg.
    /// </summary>
    [AudioNameAttribute(AudioUsage.InGameAudio)] public const string BoilingWater = "BoilingWater";
    [AudioNameAttribute(AudioUsage.InGameAudio)] public const string CleanMachine = "CleanMachine";
    [AudioNameAttribute(AudioUsage.InGameAudio)] public const string DigUp = "DigUp";
    [AudioNameAttribute(AudioUsage.InGameAudio)] public const string DriveCaterpillar = "DriveCaterpillar";
    [AudioNameAttribute(AudioUsage.InGameAudio)] public const string DriveSpider = "DriveSpider";
    [AudioNameAttribute(AudioUsage.InGameAudio)] public const string Fertilization = "Fertilization";
    [AudioNameAttribute(AudioUsage.InGameAudio)] public const string FishPondBG = "FishPondBG";
    [AudioNameAttribute(AudioUsage.InGameAudio)] public const string FruitBg = "FruitBg";
    [AudioNameAttribute(AudioUsage.InGameAudio)] public const string Gain = "Gain";
    [AudioNameAttribute(AudioUsage.InGameAudio)] public const string GainBanana = "GainBanana";
    [AudioNameAttribute(AudioUsage.InGameAudio)] public const string GainCoco = "GainCoco";
    [AudioNameAttribute(AudioUsage.InGameAudio)] public const string GainMango = "GainMango";
    [AudioNameAttribute(AudioUsage.InGameAudio)] public const string GrowUp = "GrowUp";
    [AudioNameAttribute(AudioUsage.InGameAudio)] public const string LobsterFood = "LobsterFood";
    [AudioNameAttribute(AudioUsage.InGameAudio)] public const string MewCall = "MewCall";
    [AudioNameAttribute(AudioUsage.InGameAudio)] public const string OxygenMachine = "OxygenMachine";
    [AudioNameAttribute(AudioUsage.InGameAudio)] public const string PutLobster = "PutLobster";
    [AudioNameAttribute(AudioUsage.InGameAudio)] public const string Shovel = "Shovel";
    [AudioNameAttribute(AudioUsage.InGameAudio)] public const string SunShine = "SunShine";
    [AudioNameAttribute(AudioUsage.InGameAudio)] public const string Switch = "Switch";
    [AudioNameAttribute(AudioUsage.InGameAudio)] public const string Trumpet = "Trumpet";
    [AudioNameAttribute(AudioUsage.InGameAudio)] public const string VCanCookLobster = "VCanCookLobster";
    [AudioNameAttribute(AudioUsage.InGameAudio)] public const string VClickSwitch = "VClickSwitch";
    [AudioNameAttribute(AudioUsage.InGameAudio)] public const string VCreatPond = "VCreatPond";
    [AudioNameAttribute(AudioUsage.InGameAudio)] public const string VGetLobster = "VGetLobster";
    [AudioNameAttribute(AudioUsage.InGameAudio)] public const string VMew = "VMew";
    [AudioNameAttribute(AudioUsage.InGameAudio)] public const string VPutIntoSteamer = "VPutIntoSteamer";
    /// <summary>
    /// Last InGameAudio entry; entries are grouped by their attribute, not by where they sit in the
    /// class.
    /// </summary>
    [AudioNameAttribute(AudioUsage.InGameAudio)] public const string Water = "Water";


    /// <summary>
    /// MainMenuAudio group, holding the menu and splash entries.
    /// </summary>
    [AudioNameAttribute(AudioUsage.MainMenuAudio)] public const string ClickFish = "ClickFish";
    [AudioNameAttribute(AudioUsage.MainMenuAudio)] public const string ClickTree = "ClickTree";
    /// <summary>
    /// Values are compared as exact strings, so case and spacing must match the identifier.
    /// </summary>
    [AudioNameAttribute(AudioUsage.MainMenuAudio)] public const string EnterSplash = "EnterSplash"; 
    [AudioNameAttribute(AudioUsage.MainMenuAudio)] public const string MenuBGM = "MenuBGM";
    [AudioNameAttribute(AudioUsage.MainMenuAudio)] public const string SplashBGM = "SplashBGM";
}
