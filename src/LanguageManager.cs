/*
 * Holds five string tables, one for each language index. It pushes each LanguageSupporter's entry
 * for its key, in the language stored under the Language preference.
 */
using System.Collections.Generic;
using UnityEngine;

public class LanguageManager : MonoBehaviour
{
    private List<Dictionary<string, string>> langs = new List<Dictionary<string, string>>();

    void Start()
    {
        langs.Add(new Dictionary<string, string>());
        langs.Add(new Dictionary<string, string>());
        langs.Add(new Dictionary<string, string>());
        langs.Add(new Dictionary<string, string>());
        langs.Add(new Dictionary<string, string>());

        // The tables must exist before LanguageChange indexes them, and the stored index must lie
        // from 0 to 4.
        LoadLang();
        LanguageChange();
    }

    public void LoadLang()
    {
    }

    public void LanguageChange()
    {
        LanguageSupporter[] supporters = FindObjectsByType<LanguageSupporter>(FindObjectsInactive.Include, FindObjectsSortMode.None);
        foreach (var item in supporters)
        {
            // A supporter whose key is missing keeps its current text.
            if (langs[PlayerPrefs.GetInt("Language")].ContainsKey(item.GetKey()))
            {
                item.UpdateText(langs[PlayerPrefs.GetInt("Language")][item.GetKey()]);
            }
        }
    }
}
