/*
 * Fills three TextMeshPro columns from a tab-separated text asset each time the object is enabled.
 * Lines are dealt out in turn, and only the first tab field of each is kept.
 */
using UnityEngine;
using TMPro;

public class Credit : MonoBehaviour
{
    public TextAsset textAsset;
    public TextMeshProUGUI text;
    public TextMeshProUGUI text2;
    public TextMeshProUGUI text3;


    private void OnEnable()
    {
        var lines = textAsset.text.Split('\n');
        int cnt = 0;
        foreach (var e in lines)
        {
            var args = e.Split('\t');
            if (args.Length == 0)
            {
                continue;
            }

            cnt++;

            if (cnt % 3 == 1)
            {
                text.text += args[0] + "\n";
            }
            else if (cnt % 3 == 2)
            {
                text2.text += args[0] + "\n";
            }
            else
            {
                text3.text += args[0] + "\n";
            }
        }
    }
}
