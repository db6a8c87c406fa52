/*
 * Runs a paged staff picker. A strip of up to five staff panels slides 500 units per page under
 * left and right arrows, with localized name, description and cooldown texts for the current page
 * and a use button. Awake reads how many staffs are unlocked and wires the buttons. OnEnable and
 * Update keep the strip position, the texts and the use-button collider in step with index, while
 * the move methods start a slide. Using a staff triggers a player skill or, in final mode, sets
 * the talker's ending trigger. Close restores the time scale and the thinking UI.
 */
using MyBox;
using TMPro;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.UI;

public class MStaffPage : MonoBehaviour
{
    [SerializeField]
    private GameObject[] staffs = new GameObject[5];

    /// <summary>
    /// Number of unlocked staffs, read from MSaver in Awake with a default of 1; valid pages are 0
    /// to fullLength - 1.
    /// </summary>
    private int fullLength;
    /// <summary>
    /// Current page; it also indexes the three text-key arrays and sets the strip offset.
    /// </summary>
    private int index;
    [SerializeField]
    private MManaStaff manaStaffButton;
    [SerializeField]
    private RectTransform staffList;
    [SerializeField]
    private MPlayer player;
    [SerializeField]
    private MVirtualButton leftButton;
    [SerializeField]
    private MVirtualButton rightButton;
    [SerializeField]
    private MVirtualButton useButton;
    [SerializeField]
    private MVirtualButton closeButton;
    [SerializeField]
    private MLocalText itemName;
    [SerializeField]
    private MLocalText itemContext;
    [SerializeField]
    private MLocalText itemCoolTime;
    [SerializeField]
    private string[] itemNameKey;
    [SerializeField]
    private string[] itemContextKey;
    [SerializeField]
    private string[] itemCoolTimeKey;
    [SerializeField]
    private Sprite[] buttonSPR;
    [SerializeField]
    private GameObject thinkingUI;

    /// <summary>
    /// Slide progress, counting down from 1 to 0; while it is above 0, Update is animating between
    /// pages.
    /// </summary>
    private float dtime;
    /// <summary>
    /// Strip position captured when a slide starts, used as the Lerp origin.
    /// </summary>
    private Vector3 currentPos;

    [SerializeField]
    private bool isFinal;
    [SerializeField]
    private MTalker talker;
    [SerializeField]
    private GameObject blink;
    [SerializeField]
    private GameObject finalCamera;
    private void Awake()
    {
        // currentLocation is clamped to 2, so any value of 3 or more uses buttonSPR[2] for the use
        // button's three child images.
        int location = (int)MLocalText.currentLocation;
        if( location > 2 )
        {
            location = 2;
        }
        useButton.transform.GetChild(0).GetComponent<Image>().sprite = buttonSPR[location];
        useButton.transform.GetChild(1).GetComponent<Image>().sprite = buttonSPR[location];
        useButton.transform.GetChild(2).GetComponent<Image>().sprite = buttonSPR[location];

        fullLength = MSaver.GetInt("StaffFullLength", 1);
        
        index = 0;
        staffList.anchoredPosition = Vector2.left* 500 * index; // startPos

        // Only the first fullLength panels are shown; for example, fullLength 3 shows staffs[0] to
        // staffs[2] and hides staffs[3] and staffs[4].
        for ( int i = 0; i < fullLength; ++i )
        {
            staffs[i].gameObject.SetActive(true);
        }
        for ( int i = fullLength; i < staffs.Length; ++i )
        {
            staffs[i].gameObject.SetActive(false);
        }

        // With fullLength 1 both arrows are hidden, since page 0 is then both the first and the
        // last page.
        if (index == 0)
        {
            leftButton.gameObject.SetActive(false);
        }
        if (index == fullLength - 1)
        {
            rightButton.gameObject.SetActive(false);
        }
        leftButton.SetClickAction(MoveLeft);
        rightButton.SetClickAction(MoveRight);
        useButton.SetClickAction(UseStaff);
        closeButton.SetClickAction(Close);
    }
    private void OnEnable()
    {
        MSoundManager.Instance.PlaySFX("Page",1f);
        // The arrow and position checks are repeated because index keeps its value while the page
        // is disabled.
        if (index == 0)
        {
            leftButton.gameObject.SetActive(false);
        }
        if (index == fullLength - 1)
        {
            rightButton.gameObject.SetActive(false);
        }
        staffList.anchoredPosition = Vector2.left * 500 * index; // startPos

        itemName.SetTextWithKey(itemNameKey[index]);
        itemContext.SetTextWithKey(itemContextKey[index]);
        itemCoolTime.SetTextWithKey(itemCoolTimeKey[index]);

        // Outside final mode the thinking UI is hidden while the page is open; Close shows it
        // again.
        if(!isFinal)
        {
            thinkingUI.GetComponent<Image>().enabled = false;
            thinkingUI.GetComponentInChildren<MLocalText>(true).enabled = false;
        }

        useButton.SetColliderAble(true);
    }

    private void Update()
    {
        // dtime falls by 5 per unscaled second, so a slide takes 0.2 s regardless of
        // Time.timeScale and pauses while MSettingApplier.opened is true; the Lerp factor 1 -
        // dtime runs from 0 to 1, and index 2 targets x = -1000.
        if (dtime > 0)
        {
            staffList.anchoredPosition = Vector3.Lerp(currentPos, -Vector2.right * 500 * index, 1- dtime);
            if(!MSettingApplier.opened)
            dtime -= Time.unscaledDeltaTime*5;
        }
        else
        {
            // When the slide ends, the strip snaps to its exact slot and the texts and use-button
            // collider are restored; this runs on every idle frame.
            dtime = 0;
            staffList.anchoredPosition = -Vector2.right * 500*index;
            itemName.SetTextWithKey(itemNameKey[index]);
            itemContext.SetTextWithKey(itemContextKey[index]);
            itemCoolTime.SetTextWithKey(itemCoolTimeKey[index]);
            useButton.SetColliderAble(true);
        }
    }

    private void MoveLeft()
    {
        if(index == 0)
        {
            return;
        }
        MSoundManager.Instance.PlaySFX("Page", 1f);
        // The use button stays unclickable until Update finishes the slide, so a skill cannot fire
        // for a page that is still moving.
        useButton.SetColliderAble(false);

        index--;

        // Texts are blanked during the slide and refilled by Update once dtime reaches 0.
        itemName.SetTextWithText("");
        itemContext.SetTextWithText("");
        itemCoolTime.SetTextWithText("");

        dtime = 1;
        // The Lerp starts from the strip's current on-screen position, so a move made mid-slide
        // continues smoothly.
        currentPos = staffList.anchoredPosition;

        // The new page is stored under StaffIndex on every move.
        MSaver.SaveInt("StaffIndex", index);

        // Moving left always leaves a page to the right, so the right arrow is shown again.
        rightButton.gameObject.SetActive(true);

        if (index == 0)
        {
            leftButton.gameObject.SetActive(false);
        }
    }
    private void MoveRight()
    {
        if (index == fullLength - 1)
        {
            return;
        }
        MSoundManager.Instance.PlaySFX("Page", 1f);
        useButton.SetColliderAble(false);

        itemName.SetTextWithText("");
        itemContext.SetTextWithText("");
        itemCoolTime.SetTextWithText("");
        dtime = 1;
        currentPos = staffList.anchoredPosition;

        index++;

        MSaver.SaveInt("StaffIndex", index);

        leftButton.gameObject.SetActive(true);

        if (index == fullLength - 1)
        {
            rightButton.gameObject.SetActive(false); 
        }
    }

    /// <summary>
    /// In final mode every page only sets talker.badEndTrigger (0 for page 0, 1 for page 4, 2 for
    /// any other page) and hides the parent object; no player skill runs.
    /// </summary>
    private void UseStaff()
    {
        
        // -> 배드엔딩인 LiestStaff
        if (isFinal && index == 0 ) // 엔딩 스탭이고 거짓지식 사용
        {
            // Only page 0 in final mode also turns on finalCamera.
            finalCamera.SetActive(true);
            MSoundManager.Instance.PlaySFX("Impact", 0.4f);
            talker.badEndTrigger = 0;
            
            transform.parent.gameObject.SetActive(false);
            return;
        }
        else if ( isFinal && index == 4 ) // 웃게되었음 보고있던 진실재생
        {
            MSoundManager.Instance.PlaySFX("Impact", 0.4f);
            talker.badEndTrigger = 1;
            
            transform.parent.gameObject.SetActive(false);
            return;
        }
        else if ( isFinal && index != 0 ) // 보던스탭 끄기
        {
            MSoundManager.Instance.PlaySFX("Impact", 0.4f);
            talker.badEndTrigger = 2;
            // Only this final branch resets the time scale; the other two final branches leave it
            // unchanged.
            MSettingApplier.timeScale = 1f;
            transform.parent.gameObject.SetActive(false);
            return;
        }
        // Page 0 calls Close right away and returns at the check below, so the mana staff button
        // stays visible; pages 1 to 4 hide it and then close.
        if (index == 0) // 장갑 스킬
        {
            player.UseGloveSkill();
            Close();
        }
        else if (index == 1) // 안경 스킬
        {
            // Turning blink off and on restarts it, so its effect replays even if it is still
            // active from an earlier use.
            blink.SetActive(false);
            blink.SetActive(true);
            MSoundManager.Instance.PlaySFX("Impact", 0.4f);
            player.UseGlassSkill();

        }
        else if (index == 2) // 나침반 스킬
        {
            blink.SetActive(false);
            blink.SetActive(true);
            MSoundManager.Instance.PlaySFX("Impact", 0.4f);
            player.UseCompassSkill();
        }
        else if(index == 3) // 포스터 스킬
        {
            blink.SetActive(false);
            blink.SetActive(true);
            MSoundManager.Instance.PlaySFX("Impact", 0.4f);
            player.UsePosterSkill();

        }
        else if ( index == 4)
        {
            blink.SetActive(false);
            blink.SetActive(true);
            MSoundManager.Instance.PlaySFX("Impact", 0.4f);
            player.UseClockSkill();

        }

        if (index == 0)
        {
            return;
        }

        manaStaffButton.gameObject.SetActive(false);
        Close();
    }
    private void Close()
    {
        // Close sets the time scale back to 1 on every call, including after the glove skill.
        MSettingApplier.timeScale = 1f;
        
        if(!isFinal)
        {
            thinkingUI.GetComponent<Image>().enabled = true;
            thinkingUI.GetComponentInChildren<MLocalText>(true).enabled = true;
        }
        gameObject.SetActive(false);
    }
}
