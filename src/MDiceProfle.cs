/*
 * Shows a character's dice: a counter for basic dice, a row of slot buttons for special dice in
 * list order, a sprite for the total count, and a hover panel for one special die. Initialize
 * rebuilds everything from a list. InsertDice and RemoveDice are coroutines that push an image and
 * a target _TValue into tvalueDice; LateUpdate moves each listed image toward its target every
 * frame, and the coroutine waits for the target before taking its entry out. Shown slots get a
 * _TValue of -1.3 and hidden ones get 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MDiceProfle : MonoBehaviour
{
    [SerializeField] private CanvasGroup parentCanvasGroup;

    [SerializeField] private Image imageDiceNumber;
    [SerializeField] private Sprite[] spriteDiceNumbers;
    /// <summary>
    /// Units of _TValue per second. At 4 and 50 fps a slot moves 0.08 a frame, so the full swing
    /// from 1 to -1.3 takes about 29 frames.
    /// </summary>
    [SerializeField] private float tValueSpeed = 4;

    [SerializeField] private DiceUpperInfo diceInfos;
    [SerializeField] private DiceUnderInfo underdiceInfos;

    /// <summary>
    /// All dice held, in order; special dice fill the slot buttons in the order they appear here,
    /// with basics skipped.
    /// </summary>
    private List<MDice> havedDice = new List<MDice>();
    private List<TValueDiceData> tvalueDice = new List<TValueDiceData>();

    /// <summary>
    /// Needs one entry for each special kind that can be hovered, and countInt must be at least as
    /// long as countSprite.
    /// </summary>
    [SerializeField] private List<DiceInfoData> diceInfoDatas;

    [Serializable]
    public struct DiceInfoData
    {
        public MDice.EDiceType diceType;
        public string key;
        public Sprite[] countSprite;
        public int[] countInt;
    }

    /// <summary>
    /// A value type, so List.Remove matches by field equality and removes the first entry with the
    /// same image and target.
    /// </summary>
    private struct TValueDiceData
    {
        public TValueDiceData(Image image, float changeValue)
        {
            this.image = image;
            this.changeValue = changeValue;
        }

        public Image image;
        public float changeValue;
    }

    private void LateUpdate()
    {
        foreach (TValueDiceData dice in tvalueDice)
        {
            float value = dice.image.material.GetFloat("_TValue");
            // Moves toward the target by speed times deltaTime and clamps at it, so the value
            // lands exactly on the target; RemoveDice's equality wait relies on that.
            if (value <= dice.changeValue)
            {
                value += tValueSpeed * Time.deltaTime;
                value = value > dice.changeValue ? dice.changeValue : value;
            }
            else if (value >= dice.changeValue)
            {
                value -= tValueSpeed * Time.deltaTime;
                value = value < dice.changeValue ? dice.changeValue : value;
            }
            if (value >= dice.changeValue - float.Epsilon && value <= dice.changeValue - float.Epsilon) { value = dice.changeValue; }
            dice.image.material.SetFloat("_TValue", value);
        }
    }

    [Serializable]
    private struct DiceUpperInfo
    {
        public GameObject group;
        public MLocalText diceType;
        public Image[] diceCountImage;
        public MLocalText[] diceCountString;
    }

    [Serializable]
    private struct DiceUnderInfo
    {
        public int currentNormalDiceCount;
        public MLocalText normalDiceCount;
        public MVirtualButton[] diceButtons;
        public Image[] diceButtonsImage;
        public Image normalDiceImage;
        public GameObject[] diceHoverObject;
        public List<Sprite> dicesprites;
    }

    public void Initialize(List<MDice> dices)
    {
        // 남아 있던 코루틴 제거
        MIngameCoroutineManager.instance.StopCoroutineQueue(this);
        havedDice.Clear();
        diceInfos.group.SetActive(false);

        underdiceInfos.currentNormalDiceCount = dices.FindAll(x => x.Type == MDice.EDiceType.Basic).Count;
        underdiceInfos.normalDiceCount.SetTextWithText("x " + underdiceInfos.currentNormalDiceCount);

        havedDice.AddRange(dices);
        int count = 0;
        for (int i = 0; i < havedDice.Count; i++)
        {
            // The enum value minus one picks the sprite. For [Basic, Fox, Crow], Fox (5) puts
            // sprite 4 in slot 0 and Crow (1) puts sprite 0 in slot 1.
            int diceIndex = (int)havedDice[i].Type;
            if (diceIndex != 0)
            {
                // Each image gets its own material copy, so setting _TValue on one slot leaves the
                // other slots unchanged.
                underdiceInfos.diceButtonsImage[count].material = new Material(underdiceInfos.diceButtonsImage[count].material);
                underdiceInfos.diceButtonsImage[count].material.SetFloat("_TValue", -1.3f);
                underdiceInfos.diceButtonsImage[count].sprite = underdiceInfos.dicesprites[diceIndex - 1];

                underdiceInfos.diceButtons[count].enabled = true;
                count++;
            }
        }
        for (int i = count; i < underdiceInfos.diceButtonsImage.Length; i++)
        {
            underdiceInfos.diceButtonsImage[i].material = new Material(underdiceInfos.diceButtonsImage[i].material);
            underdiceInfos.diceButtonsImage[i].material.SetFloat("_TValue", 1f);
            underdiceInfos.diceButtons[i].enabled = false;
        }
        SetDiceCount();
    }

    public void ShowDiceInfo(int idx)
    {
        if (havedDice.Count <= 0) { return; }


        // idx counts special dice only, so the basics are filtered out of a copy to line it up
        // with the slot order.
        List<MDice> copyList = havedDice.ToList();
        copyList.RemoveAll(x => x.Type == MDice.EDiceType.Basic);
        if (idx >= copyList.Count) { return; }

        MDice.EDiceType type = copyList[idx].Type;

        DiceInfoData data = diceInfoDatas.Find(x => x.diceType == type);

        diceInfos.diceType.SetTextWithKey(data.key);
        foreach (GameObject go in underdiceInfos.diceHoverObject)
        {
            go.SetActive(false);
        }
        underdiceInfos.diceHoverObject[idx].SetActive(true);

        int count = 0;
        // Fills one count row per sprite, so diceCountImage and diceCountString must be at least
        // that long; the rows after it are hidden below.
        for (int i = 0; i < data.countSprite.Length; i++)
        {
            diceInfos.diceCountImage[i].enabled = true;
            diceInfos.diceCountString[i].gameObject.SetActive(true);
            diceInfos.diceCountImage[i].sprite = data.countSprite[i];
            diceInfos.diceCountString[i].SetTextWithText(data.countInt[i].ToString());
            count++;
        }
        for (int i = count; i < diceInfos.diceCountImage.Length; i++)
        {
            diceInfos.diceCountImage[i].enabled = false;
            diceInfos.diceCountString[i].gameObject.SetActive(false);
        }
        diceInfos.group.SetActive(true);

    }

    public void HideDiceInfo()
    {
        diceInfos.group.SetActive(false);
        foreach (GameObject go in underdiceInfos.diceHoverObject)
        {
            go.SetActive(false);
        }
    }

    public IEnumerator InsertDice(MDice dice)
    {
        havedDice.Add(dice);
        // Shown at once; SetDiceCount may hide it again if there is no sprite for the new total.
        imageDiceNumber.enabled = true;
        SetDiceCount();
        if (dice.Type == MDice.EDiceType.Basic)
        {
            underdiceInfos.currentNormalDiceCount++;
            underdiceInfos.normalDiceCount.SetTextWithText("x " + underdiceInfos.currentNormalDiceCount);
            // The basic image animates toward its shown value; if it is already shown, the wait
            // ends on the first check.
            TValueDiceData valueData = new TValueDiceData(underdiceInfos.normalDiceImage, -1.3f);
            tvalueDice.Add(valueData);
            yield return new WaitUntil(() => underdiceInfos.normalDiceImage.material.GetFloat("_TValue") <= -1.3f);
            tvalueDice.Remove(valueData);
        }
        else
        {
            int count = 0;
            // Redraws every special slot in list order. The new die was appended, so it lands in
            // the last filled slot, and only that slot animates.
            for (int i = 0; i < havedDice.Count; i++)
            {
                int diceIndex = (int)havedDice[i].Type;
                if (diceIndex != 0)
                {
                    underdiceInfos.diceButtons[count].enabled = true;
                    underdiceInfos.diceButtonsImage[count].sprite = underdiceInfos.dicesprites[diceIndex - 1];
                    if (havedDice[i] == dice)
                    {
                        TValueDiceData valueData = new TValueDiceData(underdiceInfos.diceButtonsImage[count], -1.3f);
                        tvalueDice.Add(valueData);
                        // The lambda reads count while this iteration is paused, before count++
                        // runs, so it watches the new die's slot.
                        yield return new WaitUntil(() => underdiceInfos.diceButtonsImage[count].material.GetFloat("_TValue") <= -1.3f);
                        tvalueDice.Remove(valueData);
                    }
                    count++;
                }
            }
        }
    }

    public IEnumerator RemoveDice(MDice dice)
    {
        if (dice.Type == MDice.EDiceType.Basic)
        {
            underdiceInfos.currentNormalDiceCount--;
            underdiceInfos.normalDiceCount.SetTextWithText("x " + underdiceInfos.currentNormalDiceCount);
            // The basic-dice image fades out only with the last basic die.
            TValueDiceData valueData = new TValueDiceData(underdiceInfos.normalDiceImage, underdiceInfos.currentNormalDiceCount > 0 ? -1.3f : 1f);
            tvalueDice.Add(valueData);
            yield return new WaitUntil(() => underdiceInfos.normalDiceImage.material.GetFloat("_TValue") == valueData.changeValue);
            tvalueDice.Remove(valueData);
            // The die stays in havedDice until the fade ends, so the total sprite changes only
            // afterwards.
            havedDice.Remove(dice);
            SetDiceCount();
        }
        else
        {
            int count = 0;
            for (int i = 0; i < havedDice.Count; i++)
            {
                int diceIndex = (int)havedDice[i].Type;
                if (diceIndex != 0)
                {
                    if (havedDice[i] == dice)
                    {
                        TValueDiceData valueData = new TValueDiceData(underdiceInfos.diceButtonsImage[count], 1f);
                        tvalueDice.Add(valueData);
                        yield return new WaitUntil(() => underdiceInfos.diceButtonsImage[count].material.GetFloat("_TValue") >= 1f);
                        tvalueDice.Remove(valueData);
                        havedDice.Remove(dice);
                        // Removing at i shifts the next die into i, so i-- makes the loop visit
                        // it. count is not advanced, so each later die moves one slot left and is
                        // redrawn as shown at once. Removing Crow from [Fox, Crow, Wolf] fades
                        // slot 1, then draws Wolf in slot 1.
                        i--;
                    }
                    else
                    {
                        Debug.Log(count);
                        underdiceInfos.diceButtons[count].enabled = true;
                        underdiceInfos.diceButtonsImage[count].material.SetFloat("_TValue", -1.3f);
                        underdiceInfos.diceButtonsImage[count].sprite = underdiceInfos.dicesprites[diceIndex - 1];
                        count++;
                    }
                }
            }
            // Slots past the remaining special dice are disabled and hidden, which clears the slot
            // left empty at the end.
            for (int i = count; i < underdiceInfos.diceButtonsImage.Length; i++)
            {
                underdiceInfos.diceButtons[i].enabled = false;
                underdiceInfos.diceButtonsImage[i].material.SetFloat("_TValue", 1f);
            }
            SetDiceCount();
        }
    }

    private void SetDiceCount()
    {
        // spriteDiceNumbers holds one sprite per total, at index total minus one, so 3 dice show
        // element 2. Zero dice or a null entry hide the image, and the array needs an element for
        // every possible total.
        if (havedDice.Count > 0 && spriteDiceNumbers[havedDice.Count - 1] != null)
        {
            imageDiceNumber.enabled = true;
            imageDiceNumber.sprite = spriteDiceNumbers[havedDice.Count - 1];
        }
        else
        {
            imageDiceNumber.enabled = false;
        }
    }


}
