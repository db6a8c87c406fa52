using TMPro;
using UnityEngine;

public class LanguageSupporter : MonoBehaviour
{
    private TextMeshProUGUI _mine;

    private string _key;

    private void Start()
    {
        // UpdateText needs this set first, so it must not be called before Start.
        _mine = GetComponent<TextMeshProUGUI>();
    }

    public string GetKey()
    {
        return _key;
    }

    public void UpdateText(string text)
    {
        _mine.text = text;
    }
}
