/*
 * A left/right selector steps through barDatas, where idx picks the current entry, key holds that
 * entry and the label shows the part of key before its first '.'. Setidx jumps straight to an
 * entry and updates arrow visibility without raising KeyChangeEvent. The arrow handlers step by
 * one, update visibility, then raise KeyChangeEvent with the new key. barDatas must be filled
 * before OnEnable or Setidx, since setText indexes into it.
 */
using UnityEngine;
using UnityEngine.Events;

public class MHorizontalMoveButton : MonoBehaviour
{
    [SerializeField] MLocalText text;

    [SerializeField] MVirtualButton leftButton;
    [SerializeField] MVirtualButton rightButton;

    public string[] barDatas;
    string key;
    int idx;

    public UnityAction<string> KeyChangeEvent;
    public void OnEnable()
    {
        setText();
    }

    public void Setidx(int index)
    {
        idx = index;
        // The left arrow is hidden on the first entry and the right arrow on the last; with 3
        // entries, idx 2 hides the right arrow.
        if (idx <= 0)
        {
            leftButton.gameObject.SetActive(false);
        }
        else
        {
            leftButton.gameObject.SetActive(true);
        }

        if ( idx < barDatas.Length - 1)
        {
            rightButton.gameObject.SetActive(true);
        }
        else
        {
            rightButton.gameObject.SetActive(false);
        }
        setText();
    }
    public void Start()
    {

        leftButton.SetClickAction(() =>
        {
            if (idx <= 0) return;

            idx--;
            setText();

            if (idx <= 0 )
            {
                leftButton.gameObject.SetActive(false);
            }

            if (idx < barDatas.Length - 1)
            {
                rightButton.gameObject.SetActive(true);
            }

            KeyChangeEvent?.Invoke(key);
        });

        rightButton.SetClickAction(() =>
        {
            if (idx >= barDatas.Length - 1) return;

            idx++;
            setText();

            if (idx > 0 )
            {
                leftButton.gameObject.SetActive(true);
            }

            if (idx >= barDatas.Length - 1)
            {
                rightButton.gameObject.SetActive(false);
            }

            KeyChangeEvent?.Invoke(key);
        });
    }

    public void setText()
    {
        key = barDatas[idx];
        // Example: a key of "A.B" shows "A".
        text.SetTextWithKeyButText(key.Split('.')[0]);

    }
}
