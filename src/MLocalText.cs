/*
 * A TextMeshPro text component that fills itself from MSaver's localized string table, picking
 * each string from an array by the current language index. On Start it applies its serialized key
 * if one is set. Each setter writes to TextAnimator_TMP's textFull when that component is
 * attached, and to the plain text property otherwise.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Febucci.UI;

public class MLocalText : TextMeshProUGUI
{
    /// <summary>
    /// The order matters, because each value's integer is the index into every string array: kr is
    /// 0 and cn_t is 4.
    /// </summary>
    public enum ELocal
    {
        kr,
        en,
        ja,
        cn_s,
        cn_t,
    }

    public string key;
    public static Dictionary<string, string[]> localText = new Dictionary<string, string[]>();

    /// <summary>
    /// Shared by all instances. SetTextWithKey refreshes it from the saved setting, while
    /// SetTextLocale reads whatever value was last stored.
    /// </summary>
    public static ELocal currentLocation = ELocal.kr;

    protected override void Start()
    {
        Initialize();
    }

    public void Initialize()
    {
        if (!string.IsNullOrEmpty(key))
        {
            SetTextWithKey(key);
        }
    }

    public void SetTextLocale(string[] texts)
    {
        if (GetComponent<TextAnimator_TMP>() != null)
        {
            // When an animator is present, the visible text and textFull are both emptied before
            // textFull receives the new string.
            text = "";
            GetComponent<TextAnimator_TMP>().textFull = "";
            GetComponent<TextAnimator_TMP>().textFull = texts[(int)currentLocation];
        }
        else
        {
            text = texts[(int)currentLocation];
        }
    }

    public void SetTextWithoutLocale(string inputtext)
    {
        if (GetComponent<TextAnimator_TMP>() != null)
        {
            text = "";
            GetComponent<TextAnimator_TMP>().textFull = "";
            GetComponent<TextAnimator_TMP>().textFull = inputtext;
        }
        else
        {
            text = inputtext;
        }
    }

    public void SetTextWithKeyButText(string key)
    {
        // A string that is not a known key is shown as it is, so callers can pass either a key or
        // literal text.
        if (MSaver.localeTexts.ContainsKey(key))
        {
            SetTextWithKey(key);
        }
        else
        {
            SetTextWithText(key);
        }
    }

    public void SetTextWithKey(string key)
    {
        // Reads the saved Language setting on every call, defaulting to en (index 1) when none is
        // saved.
        currentLocation = (ELocal)MSaver.GetInt("Language", (int)ELocal.en);

        // A null or empty key blanks the text without touching the animator.
        if (string.IsNullOrEmpty(key))
        {
            text = "";
            return;
        }

        // A key missing from localeTexts throws KeyNotFoundException; SetTextWithKeyButText checks
        // for the key first.
        string localizedText = MSaver.localeTexts[key][(int)currentLocation];

        if (GetComponent<TextAnimator_TMP>() != null)
        {
            text = "";
            GetComponent<TextAnimator_TMP>().textFull = "";
            GetComponent<TextAnimator_TMP>().textFull = localizedText;
        }
        else
        {
            text = localizedText;
        }
    }

    public void SetTextWithText(string inputtext)
    {
        if (GetComponent<TextAnimator_TMP>() != null)
        {
            text = "";
            GetComponent<TextAnimator_TMP>().textFull = "";
            GetComponent<TextAnimator_TMP>().textFull = inputtext;
        }
        else
        {
            text = inputtext;
        }
    }

}
