/*
 * Shows a memo popup next to a map button. The button's memo text is looked up for the current
 * locale. If a skill or the user changed the button, up to two colored card-type inserts are
 * spliced in at positions scaled from the button's stored indices. MemoEnable places and shows the
 * popup and arms a one-shot unhover callback; GetMemo builds the same text without showing it and
 * returns it; MemoDisable hides it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MMemoButton : MVirtualButton
{
    [SerializeField] private MPlayer player;
    [SerializeField] private MLocalText text;
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private Transform pivotTrs;

    private const float distanceRatio = 0.25f;
    private const float centerRatio = 0.12f;

    /// <summary>
    /// Set to true when either insert falls back to -- because a type is Unknown. MemoEnable only
    /// ever sets it and never clears it.
    /// </summary>
    public bool Checkminus;

    public void MemoEnable(MMapButton button)
    {
        // Declared before it is assigned so the lambda can refer to itself: on the first unhover
        // it fires the button's event once and unregisters.
        UnityAction unhoverAction = null;
        unhoverAction = () =>
        {
            button.memoUnhoverEvent?.Invoke();
            RemoveUnHoverAction(unhoverAction);
        };
        AddUnHoverAction(unhoverAction);
        SetPosition(button.transform);
        // Runs first so the button's card guesses are filled in before ChangedData reads them.
        button.SeetheMemo();
        if (!button.GetChanged() && !button.GetChangedByUser())
        {
            text.SetTextWithKey(button.GetMemoData());
        }
        else
        {
            int changedIndex = 0;
            string changedWrite = "";
            int changedIndex2 = 0;
            string changedWrite2 = "";
            string presentTxt = MSaver.localeTexts[button.GetMemoData()][(int)MLocalText.currentLocation];
            if (button.GetChanged())
            {
                var changedData = button.ChangedData();
                // Scales the 0 to 9 position onto the text. With 23 characters and position 5, 22
                // times 5/11 gives 10; position 9 gives 18, still inside the text.
                changedIndex = (int)((presentTxt.Length - 1) * (changedData.Item1 / 11f));
                if (changedData.Item2 == ECardType.Unknown || changedData.Item3 == ECardType.Unknown)
				{
                    changedWrite = "--";
                    Checkminus = true;
                }
                else changedWrite = MSaver.localeTexts[(changedData.Item2).ToString()][(int)MLocalText.currentLocation] + MSaver.localeTexts[(changedData.Item3).ToString()][(int)MLocalText.currentLocation];
                changedWrite = $"<color=#661111FF>{changedWrite}</color>";
                // Sets the untouched text first; the final call below overwrites it with the
                // spliced version.
                text.SetTextWithText(presentTxt);
            }


            if (button.GetChangedByUser())
            {
                var changedData = button.ChangedData2();
                changedIndex2 = (int)((presentTxt.Length - 1) * (changedData.Item1 / 11f));
                if (changedData.Item2 == ECardType.Unknown || changedData.Item3 == ECardType.Unknown)
                {
                    changedWrite2 = "--";
                    Checkminus = true;
                }
                else
                changedWrite2 = MSaver.localeTexts[(changedData.Item2).ToString()][(int)MLocalText.currentLocation] + MSaver.localeTexts[(changedData.Item3).ToString()][(int)MLocalText.currentLocation];
                changedWrite2 = $"<color=#1111BBFF>{changedWrite2}</color>";
            }
            // The first insert shifts everything after it: a 20-character changedWrite inserted at
            // 10 moves a second index of 14 to 34. With only a user change, changedWrite is empty,
            // so the shift is 0 and the first insert changes nothing.
            if(changedIndex <= changedIndex2)
            {
                changedIndex2 += changedWrite.Length;
            }
            presentTxt = presentTxt.Insert(changedIndex, changedWrite);
            presentTxt = presentTxt.Insert(changedIndex2, changedWrite2);
            text.SetTextWithText(presentTxt);
        }
        SetColliderAble(true);
        canvasGroup.alpha = 1f;
    }

    /// <summary>
    /// Builds the same text as MemoEnable but does not position or show the popup or touch
    /// Checkminus. It returns the text component's content afterwards.
    /// </summary>
    public string GetMemo(MMapButton button)
    {
        button.SeetheMemo();
        if (!button.GetChanged() && !button.GetChangedByUser())
        {
            text.SetTextWithKey(button.GetMemoData());
        }
        else
        {
            int changedIndex = 0;
            string changedWrite = "";
            int changedIndex2 = 0;
            string changedWrite2 = "";
            string presentTxt = MSaver.localeTexts[button.GetMemoData()][(int)MLocalText.currentLocation];
            if (button.GetChanged())
            {
                var changedData = button.ChangedData();
                changedIndex = (int)((presentTxt.Length - 1) * (changedData.Item1 / 11f));
                if (changedData.Item2 == ECardType.Unknown || changedData.Item3 == ECardType.Unknown)
                {
                    changedWrite = "--";
                }
                else changedWrite = MSaver.localeTexts[(changedData.Item2).ToString()][(int)MLocalText.currentLocation] + MSaver.localeTexts[(changedData.Item3).ToString()][(int)MLocalText.currentLocation];
                changedWrite = $"<color=#661111FF>{changedWrite}</color>";
                text.SetTextWithText(presentTxt);
            }


            if (button.GetChangedByUser())
            {
                var changedData = button.ChangedData2();
                changedIndex2 = (int)((presentTxt.Length - 1) * (changedData.Item1 / 11f));
                if (changedData.Item2 == ECardType.Unknown || changedData.Item3 == ECardType.Unknown)
                {
                    changedWrite2 = "--";
                }
                else
                    changedWrite2 = MSaver.localeTexts[(changedData.Item2).ToString()][(int)MLocalText.currentLocation] + MSaver.localeTexts[(changedData.Item3).ToString()][(int)MLocalText.currentLocation];
                changedWrite2 = $"<color=#1111BBFF>{changedWrite2}</color>";
            }
            if (changedIndex <= changedIndex2)
            {
                changedIndex2 += changedWrite.Length;
            }
            presentTxt = presentTxt.Insert(changedIndex, changedWrite);
            presentTxt = presentTxt.Insert(changedIndex2, changedWrite2);
            text.SetTextWithText(presentTxt);
        }
        return text.text;
    }

    public void Update()
    {
        if (_collider.enabled)
        {
            SetColliderAble(false);
            SetColliderAble(true);
        }
    }

    /// <summary>
    /// Hides the popup with the collider and alpha; the object stays active.
    /// </summary>
    public void MemoDisable()
    {
        SetColliderAble(false);
        canvasGroup.alpha = 0;

    }

    /// <summary>
    /// Moves a quarter of the way from the button toward pivotTrs, then down by centerRatio along
    /// this object's up axis. A button at (0,0,0) with the pivot at (4,0,0) gives (1,0,0), less
    /// 0.12 up. Local z is then zeroed.
    /// </summary>
    private void SetPosition(Transform trs)
    {
        Vector3 direction = pivotTrs.position - trs.position;
        Vector3 uPos = direction.normalized * (direction.magnitude * distanceRatio);

        Vector3 downPos = -(transform.up) * centerRatio;

        transform.position = trs.position + downPos + uPos;
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);

    }
}
