using TMPro;
using UnityEngine;

public class LanguageSupporter : MonoBehaviour
{
    private TextMeshProUGUI _mine;

    private string _key;

    private void Start()
    {
        _mine = GetComponent<TextMeshProUGUI>();
    }

    public string GetKey()
    {
        return _key;
    }

    public void UpdateText(string text)
    {
        // An inactive supporter, or one whose Start has not run, finds its text here.
        _mine = _mine != null ? _mine : GetComponent<TextMeshProUGUI>();
        _mine.text = text;
    }
}
