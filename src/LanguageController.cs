/*
 * Cycles through the language order set in the inspector array: Awake maps each language to its
 * position, and GetNextLanguage steps from Localization's current language by an offset with
 * wrap-around.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguageController : MonoBehaviour
{
    public Language[] languages;

    private Dictionary<Language, int> indexDictionary;

    private static LanguageController instance;

    public static LanguageController Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(LanguageController)) as LanguageController;
                if (!instance)
                {
                    Debug.Log("Can not find LanguageController instance");
                }
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;

        this.indexDictionary = new Dictionary<Language, int>();

        for (int i = 0; i < this.languages.Length; ++i)
        {
            // Dictionary.Add throws on a repeated key, so the array must not list a language
            // twice.
            this.indexDictionary.Add(this.languages[i], i);
        }

        Localization lz = Localization.Instance;
    }

    void OnDisable()
    {
        instance = null;
    }

    public Language GetNextLanguage(int indexOffset)
    {
        int index = 0;

        // An unlisted current language leaves index at 0. With three languages, index 0 and offset
        // -1 give -1, which becomes 2 after adding the length; index 2 with offset +1 gives 3 % 3
        // = 0.
        this.indexDictionary.TryGetValue(Localization.Instance.Language, out index);

        int newIndex = index + indexOffset;

        if (newIndex < 0)
        {
            newIndex += this.languages.Length;
        }

        newIndex = newIndex % this.languages.Length;

        return this.languages[newIndex];
    }
}
