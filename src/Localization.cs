using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's texts in the current language, read from
/// StreamingAssets/Localization/&lt;Language&gt;.json: one object of key to text, where numbered
/// texts (TranslationID) have their number as key.
/// </summary>
public class Localization
{
    public static Localization Instance { get { return Nested.instance; } }

    private Dictionary<string, string> texts = new Dictionary<string, string>();
    private Language language;

    public Language Language
    {
        get { return language; }
        set
        {
            language = value;
            Load();
        }
    }

    private Localization()
    {
        Language = Language.CHS;
    }

    public string Get(int id)
    {
        return Get(id.ToString());
    }

    /// <summary>
    /// The text of the key, or an empty string when the current language has none.
    /// </summary>
    public string Get(string key)
    {
        string text;
        if (key != null && texts.TryGetValue(key, out text))
        {
            return text;
        }
        return string.Empty;
    }

    private void Load()
    {
        var path = Path.Combine(Application.streamingAssetsPath, "Localization", language + ".json");
        if (!File.Exists(path))
        {
            Debug.LogWarning("No texts for language " + language + " at " + path);
            texts = new Dictionary<string, string>();
            return;
        }
        texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ??
                new Dictionary<string, string>();
    }

    private class Nested
    {
        static Nested() { }

        internal static readonly Localization instance = new Localization();
    }
}
