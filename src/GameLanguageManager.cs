/*
 * Keeps the game's language choice. Start reads the saved language from PlayerPrefs, CHS when none
 * is stored, and applies it to Localization without saving, while SetLanguage, NextLanguage and
 * LastLanguage switch language, save it and update currentName, the localized display name. Only
 * CHS and ENU are saved or switched to; other values reaching those switches leave the saved
 * choice unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 当前语言name  “左右键"
/// 已经传到数据库的type  "chs、cht、jng、kor、cit"
/// 存在本地的type  "0,1,2,3,4"
/// </summary>

public class GameLanguageManager : MonoBehaviour
{
    private static readonly string LanguageKey = "Language";
    public string currentName;//当前语言名字
    public global::Language currentType;//数据库type
    public class Language
    {
        public string languageName;//当前语言名字
        public global::Language languageType;//数据库type
    }
    private Dictionary<string, List<Language>> languageUnitDictionary;//存当前语言  id---

    private static GameLanguageManager instance;

    public static GameLanguageManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<GameLanguageManager>();
            }
            return instance;
        }
    }
    void Awake()
    {
        // The single key is the Language_Name text in whatever language Localization holds at
        // Awake, before Start applies the saved one; its list starts empty and nothing in this
        // class adds units to it.
        languageUnitDictionary = new Dictionary<string, List<Language>>();
        //初始化 语言id与字典的关系
        Language language0 = new Language { languageName = Localization.Instance.Get(TranslationID.Language_Name), languageType = global::Language.CHS };

        #region 
        if (!(languageUnitDictionary.ContainsKey(language0.languageName)))
            languageUnitDictionary.Add(language0.languageName, new List<Language>());

        #endregion

    }

    // Use this for initialization
    void Start ()
    {
        // The stored value is applied without being written back, and currentType is set
        // afterwards so it matches what Localization now uses.
        global::Language fromPlayerPerfs = GetLanguagePrefs();
        SetLocalizationIgnoreSave(fromPlayerPerfs);
        currentType = fromPlayerPerfs;
    }
    private void SetLocalizationIgnoreSave(global::Language type)
    {
        Localization.Instance.Language = type;

        ConvertLanguageEnum(type);
    }

    /// <summary>
    /// Any language other than CHS shows the ENU display name.
    /// </summary>
    private void ConvertLanguageEnum(global::Language type)
    {
        switch (type)
        {
            case global::Language.CHS:
                currentName = Localization.Instance.Get("Language_Name_CHS");
                break;
            case global::Language.ENU:
                currentName = Localization.Instance.Get("Language_Name_ENU");
                break;
            default:
                currentName = Localization.Instance.Get("Language_Name_ENU");
                break;
        }
    }
    private global::Language GetLanguagePrefs()
    {
        if (PlayerPrefs.HasKey(LanguageKey))
        {
            // The stored int is cast straight back to the enum, mirroring the (int) cast used when
            // saving.
            return (global::Language)PlayerPrefs.GetInt(LanguageKey);
        }
        else
            return global::Language.CHS;
    }

    /// <summary>
    /// Sets Localization and flushes PlayerPrefs immediately with Save; languages other than CHS
    /// and ENU change nothing.
    /// </summary>
    public void SetLocalization(global::Language type)
    {
        switch (type)
        {
            case global::Language.CHS:
                Localization.Instance.Language = global::Language.CHS;
                PlayerPrefs.SetInt(LanguageKey, (int)global::Language.CHS);
                PlayerPrefs.Save();
                break;
            case global::Language.ENU:
                Localization.Instance.Language = global::Language.ENU;
                PlayerPrefs.SetInt(LanguageKey, (int)global::Language.ENU);
                PlayerPrefs.Save();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// currentName is updated only for CHS and ENU, after the language has been applied and saved.
    /// </summary>
    public void SetLanguage(global::Language type)
    {
        switch (type)
        {
            case global::Language.CHS:
                SetLocalization(type);
                currentName = Localization.Instance.Get("Language_Name_CHS");  
                break;
            case global::Language.ENU:
                SetLocalization(type);
                currentName = Localization.Instance.Get("Language_Name_ENU");  
                break;
        }
    }

    /// <summary>
    /// Both NextLanguage and LastLanguage flip CHS and ENU, e.g. CHS becomes ENU; any other value
    /// is stored in currentType as passed, but SetLanguage then ignores it.
    /// </summary>
    public void NextLanguage(global::Language type)
    {
        switch (type)
        {
            case global::Language.CHS:
                type = global::Language.ENU;
                break;
            case global::Language.ENU:
                type = global::Language.CHS;
                break;
        }
        
        currentType = type;

        SetLanguage(currentType);
    }

    public void LastLanguage(global::Language type)
    {
        switch (type)
        {
            case global::Language.CHS:
                type = global::Language.ENU;
                break;
            case global::Language.ENU:
                type = global::Language.CHS;
                break;
        }
        currentType = type;
        SetLanguage(currentType);
    }

    /// <summary>
    /// The argument's value is discarded. The result is currentType unless the dictionary's lists
    /// hold units, in which case it is the type of the last unit enumerated.
    /// </summary>
    public global::Language GetCurrenttype(global::Language type)
    {
        type = currentType;
        if (languageUnitDictionary != null)
        {
            foreach (KeyValuePair<string, List<Language>> kvp in languageUnitDictionary)
            {
                foreach (Language unit in kvp.Value)
                {
                    type = unit.languageType;
                }
            }
        }
        else
            type = currentType;
        return type;
    }
}
