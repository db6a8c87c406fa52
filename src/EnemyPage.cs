/*
 * Shows the enemy entries recorded by the book in a scrollable text area driven by a custom
 * slider, plus a mana line. Awake stores the info box's starting height. The extra height beyond
 * it, plus 40, is the scroll range used for the slider handle size on enable and for the content
 * offset when the slider moves. InsertInfoText keeps entries unique by enemy index and sorted, and
 * rewrites every text slot.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnemyPage : Page
{
    [SerializeField]
    private MLocalText[] infoTexts;
    [SerializeField]
    private MLocalText manaText;

    [SerializeField]
    private MEnemyPageSliderButton slider;
    [SerializeField]
    private RectTransform contect;
    [SerializeField]
    private RectTransform infoBox;
    [SerializeField]
    private float upperPosition;

    private int currentInfo = 0;
    private List<MBook.EnemyInfoData> infoDatas = new List<MBook.EnemyInfoData>();
    private float originInfoboxSize = 0.0f;

    private void Awake()
    {
        slider.ValueChangeEvent.AddListener(MoveToContent);
        originInfoboxSize = infoBox.rect.height;
    }

    private void OnEnable()
    {
        // For example, an original height of 400 that is now 600 gives extra = 240 and a handle
        // fraction of 400/640 = 0.625.
        float addHeightOnMax = infoBox.rect.height - originInfoboxSize + 40.0f;
        float pageSize = originInfoboxSize / (originInfoboxSize + addHeightOnMax);
        slider.SetHandleSizeFitter(pageSize);
    }

    public void MoveToContent(float value)
    {
        float yPosition = upperPosition;
        float addHeightOnMax = infoBox.rect.height - originInfoboxSize + 40.0f;
        // A value of 0 puts the content at upperPosition, and a value of 1 moves it down by the
        // whole extra height.
        yPosition -= value * addHeightOnMax;
        contect.anchoredPosition = new Vector3(contect.anchoredPosition.x, yPosition);
    }

    public void InsertInfoText(MBook.EnemyInfoData infoData)
    {
        // Once every slot is filled, further calls change nothing, even for new indices.
        if (currentInfo >= infoTexts.Length) return;
        if (infoDatas.FindIndex(x => x.enemyIdx == infoData.enemyIdx) == -1)
        {
            infoDatas.Add(infoData);
            currentInfo++;
        }

        infoDatas = infoDatas.OrderBy(x => x.enemyIdx).ToList();

        for (int i = 0; i < infoDatas.Count; i++)
        {
            infoTexts[i].SetTextWithKey(infoDatas[i].key);
            infoTexts[i].color = Color.black;
            infoTexts[i].GetComponent<MDetailButton>().enabled = true;
            infoTexts[i].GetComponent<MDetailButton>().SetDetailData(infoDatas[i].key + "_detail");
        }
    }

    public void SetManaText(string mana)
    {
        manaText.SetTextWithKey(mana);
    }

    public void SetManaTextWithoutKey(string mana)
    {
        manaText.SetTextWithText(mana);
    }
}
