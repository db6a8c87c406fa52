/*
 * Drives an in-game notebook screen: it pages through a list of Page objects, lets the player
 * cycle a mark on each item slot, and submits the O marks as a guess at the staff held by the
 * MCommonEnemy in enemy, through enemy.Reason. While the object is enabled
 * MSettingApplier.timeScale is held at 0, and it is set back to 1 on disable. _currentPage is an
 * index into the page list, while SetPage and SetPage0 look pages up by their GetPageIdx value and
 * convert the result to that index. The submit button's sprite, collider and enabled state follow
 * whether the number of O marks equals the enemy's staff count.
 */
using Corsair.Mongle;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MBook2 : MonoBehaviour
{
    [Header("Main")]
    // 페이지 리스트
    [SerializeField] private List<Page> page;

    [Header("Button")]
    // 이전 페이지 버튼
    [SerializeField] private GameObject previousPageButton;
    // 다음 페이지 버튼
    [SerializeField] private GameObject nextPageButton;

    // 현재 페이지 표시 변수
    private int _currentPage;

    /// <summary>
    /// Submit button. Its sprites come from buttonSprite, which holds three per language starting
    /// at location*3: +0 inactive, +1 active and +2 the one Push shows. If the language enum value
    /// is 2, for example, these are indices 6, 7 and 8.
    /// </summary>
    [SerializeField] private MVirtualButton combiButton;
    [SerializeField] private Image combiButtonImage;

    /// <summary>
    /// MarkO, MarkX and MarkPerItem are parallel lists indexed by the item number passed to
    /// CheckMarkItem. EOX holds the per-item sprites for unmarked, O and X at indices 0, 1 and 2.
    /// </summary>
    [SerializeField] private List<GameObject> MarkO = new List<GameObject>();
    [SerializeField] private List<GameObject> MarkX = new List<GameObject>();
    [SerializeField] private List<Image> MarkPerItem = new List<Image>();
    [SerializeField] private List<Sprite> EOX = new List<Sprite>();
    [SerializeField] private List<Sprite> buttonSprite = new List<Sprite>();
    [SerializeField] public MCommonEnemy enemy;

    [Header("Other")]
    [SerializeField] private GameObject refreshObj;
    [SerializeField] private GameObject refreshObj2;
    [SerializeField] private Animator dataUpdateAnim;

    [SerializeField] private MLocalText staffCounter;

    private void Start()
    {
        _currentPage = 0;

        // Gives every Image, MLocalText and Renderer under this object, inactive ones included,
        // its own copy of its material. Later material changes then stay on that object instead of
        // reaching every user of the shared asset.
        Transform[] allChildren = this.GetComponentsInChildren<Transform>(true);
        foreach (var child in allChildren)
        {
            if (child.TryGetComponent<Image>(out Image childImage))
            {
                childImage.material = new Material(childImage.material);
            }

            if (child.TryGetComponent<MLocalText>(out MLocalText childText))
            {
                childText.fontMaterial = new Material(childText.fontMaterial);
            }

            if (child.TryGetComponent<Renderer>(out Renderer childRenderer))
            {
                childRenderer.material = new Material(childRenderer.material);
            }
        }

        // The submit button starts inactive, since no item has been marked yet.
        combiButton.enabled = false;
        combiButtonImage.sprite = buttonSprite[(((int)MLocalText.currentLocation) * 3)];
        combiButtonImage.GetComponent<MVirtualButton>().SetColliderAble(false);

        // Only these five languages set the counter text; any other location leaves the text as it
        // was.
        if (MLocalText.currentLocation == MLocalText.ELocal.kr)
        {
            staffCounter.SetTextWithText($"적의 스테프는 {enemy.havedStaff.Count}개");
        }
        if (MLocalText.currentLocation == MLocalText.ELocal.en)
        {
            staffCounter.SetTextWithText($"Opponent currently using {enemy.havedStaff.Count} staff");
        }
        if (MLocalText.currentLocation == MLocalText.ELocal.ja)
        {
            staffCounter.SetTextWithText($"敵のステップは、{enemy.havedStaff.Count}個。");
        }
        if (MLocalText.currentLocation == MLocalText.ELocal.cn_s)
        {
            staffCounter.SetTextWithText($"对手正在使用{enemy.havedStaff.Count}件异能体");
        }
        if (MLocalText.currentLocation == MLocalText.ELocal.cn_t)
        {
            staffCounter.SetTextWithText($"對手正在使用{enemy.havedStaff.Count}件異能體");
        }
    }

    private void OnEnable()
    {
        // Jumps the SpinOff state to its end (normalized time 1) and evaluates the animator at
        // once, so the end pose is already applied on the first frame the screen is open.
        dataUpdateAnim.Play("SpinOff", 0, 1f);
        dataUpdateAnim.Update(0f);

        // Paused while the book is open; OnDisable restores 1.
        MSettingApplier.timeScale = 0;
        InitializePage();
        InitializePage();
    }

    private void OnDisable()
    {
        MSettingApplier.timeScale = 1f;
    }

    // 페이지 초기화
    public void InitializePage()
    {
        // 전체 페이지 비활성화
        for (int i = 0; i < page.Count; i++)
        {
            page[i].SetActivePage(false);
        }
        // 현재 페이지 활성화
        page[_currentPage].SetActivePage(true);

        // 페이지가 첫 번째 페이지이거나 마지막 페이지일 때 버튼 비활성화
        previousPageButton.SetActive(_currentPage != 0);
        // Next is hidden on the last page, so with a single page both buttons are hidden.
        nextPageButton.SetActive(_currentPage != page.Count - 1);

    }

    /// <summary>
    /// Opens the page whose GetPageIdx is 0, or the one with 1 if no page has 0, hovers its
    /// bookmark and resets the navigation buttons. Unlike SetPage, it plays no sound.
    /// </summary>
    public void SetPage0()
    {
        for (int i = 0; i < page.Count; i++)
        {
            page[i].SetActivePage(false);
            page[i].UnhoverBookMark();
        }

        Page setPage;

        if (page.FindIndex(_ => _.GetPageIdx() == 0) != -1)
        {
            setPage = page.Find(_ => _.GetPageIdx() == 0);
        }
        else
        {
            setPage = page.Find(_ => _.GetPageIdx() == 1);
        }

        setPage.gameObject.SetActive(true);

        // Converts the found page back to its position in the list, which is the value NextPage
        // and PreviousPage step through.
        _currentPage = page.FindIndex(_ => _ == setPage);

        setPage.HoverBookMark();

        int pageCount = page.Count;

        // 페이지가 첫 번째 페이지이거나 마지막 페이지일 때 버튼 비활성화
        previousPageButton.SetActive(_currentPage != 0);
        nextPageButton.SetActive(_currentPage != pageCount - 1);
    }

    /// <summary>
    /// Needs a page whose GetPageIdx equals pageNumber; otherwise Find returns null and the
    /// gameObject access that follows throws.
    /// </summary>
    public void SetPage(int pageNumber)
    {
        MSoundManager.Instance.PlaySFX("Page");

        // 전체 페이지 비활성화
        for (int i = 0; i < page.Count; i++)
        {
            page[i].SetActivePage(false);
            page[i].UnhoverBookMark();
        }

        Page setPage = page.Find(_ => _.GetPageIdx() == pageNumber);

        setPage.gameObject.SetActive(true);

        _currentPage = page.FindIndex(_ => _ == setPage);

        setPage.HoverBookMark();

        int pageCount = page.Count;

        // 페이지가 첫 번째 페이지이거나 마지막 페이지일 때 버튼 비활성화
        previousPageButton.SetActive(_currentPage != 0);
        nextPageButton.SetActive(_currentPage != pageCount - 1);
    }

    // 다음 페이지
    public void NextPage()
    {
        // Stops at the last index, so a press there plays no sound and changes nothing.
        if (_currentPage >= page.Count - 1) return;
        MSoundManager.Instance.PlaySFX("Page");

        // 현재 페이지 비활성화
        page[_currentPage].SetActivePage(false);
        _currentPage++;
        // 다음 페이지 활성화
        page[_currentPage].SetActivePage(true);
        // After stepping forward there is always an earlier page, so Previous is shown without a
        // check; PreviousPage does the same for Next.
        previousPageButton.SetActive(true);

        // 페이지가 마지막 페이지일 때 버튼 비활성화
        int pageCount = page.Count;
        nextPageButton.SetActive(_currentPage != pageCount - 1);
    }

    // 이전 페이지
    public void PreviousPage()
    {
        if (_currentPage <= 0) return;
        MSoundManager.Instance.PlaySFX("Page");

        // 현재 페이지 비활성화
        page[_currentPage].SetActivePage(false);
        _currentPage--;
        // 이전 페이지 활성화
        page[_currentPage].SetActivePage(true);
        nextPageButton.SetActive(true);

        // 페이지가 첫 번째 페이지일 때 버튼 비활성화
        previousPageButton.SetActive(_currentPage != 0);
    }

    /// <summary>
    /// Every frame, each direct child and then refreshObj and refreshObj2 are flipped twice and end
    /// in the state they started in. Each flip runs the OnDisable and OnEnable handlers (or the
    /// reverse) of the flipped objects. For children, activeInHierarchy matches activeSelf here,
    /// because Update only runs while this object is active.
    /// </summary>
    private void Update()
    {
        for (int i = 0; i < this.transform.childCount; i++)
        {
            this.transform.GetChild(i).gameObject.SetActive(!(this.transform.GetChild(i).gameObject.activeInHierarchy));
            this.transform.GetChild(i).gameObject.SetActive(!(this.transform.GetChild(i).gameObject.activeInHierarchy));
        }

        refreshObj.SetActive(!refreshObj.activeSelf);
        refreshObj.SetActive(!refreshObj.activeSelf);

        refreshObj2.SetActive(!refreshObj2.activeSelf);
        refreshObj2.SetActive(!refreshObj2.activeSelf);
    }

    /// <summary>
    /// Cycles the mark on one item: none, then O (EOX[1]), then X (EOX[2]), then back to none
    /// (EOX[0]). The else branch also clears any state where both marks are active.
    /// </summary>
    public void CheckMarkItem(int staff)
    {
        bool isO = MarkO[staff].activeSelf;
        bool isX = MarkX[staff].activeSelf;

        if (!isO && !isX)
        {
            MarkO[staff].SetActive(true);
            MarkPerItem[staff].sprite = EOX[1];
        }
        else if (isO && !isX)
        {
            MarkO[staff].SetActive(false);
            MarkX[staff].SetActive(true);
            MarkPerItem[staff].sprite = EOX[2];
        }
        else
        {
            MarkO[staff].SetActive(false);
            MarkX[staff].SetActive(false);
            MarkPerItem[staff].sprite = EOX[0];
        }

        // Counts O marks across all items. With an enemy holding 2 staff, for example, the button
        // turns active exactly when two items show O, and a third O turns it off again.
        int maxAnswer = MarkO.FindAll(x => x.activeSelf).Count;

        if (enemy.havedStaff.Count == maxAnswer)
        {
            combiButton.enabled = true;
            combiButtonImage.sprite = buttonSprite[1 + (((int)MLocalText.currentLocation) * 3)];
            combiButtonImage.GetComponent<MVirtualButton>().SetColliderAble(true);
        }
        else
        {
            combiButton.enabled = false;
            combiButtonImage.sprite = buttonSprite[(((int)MLocalText.currentLocation) * 3)];
            combiButtonImage.GetComponent<MVirtualButton>().SetColliderAble(false);
        }
    }

    public void CheckAnswer()
    {
        // The button is turned off before the count check, so even a rejected submit leaves it
        // inert until CheckMarkItem turns it back on.
        combiButton.enabled = false;
        if (enemy.havedStaff.Count != MarkO.FindAll(x => x.activeSelf).Count)
        {
            return;
        }

        int count = 0;

        // O marks at indices 0 to 4 stand for Glass, Compass, Poster, Clock and Ring. The O count
        // already equals the staff count, so count reaches it only if every O sits on a held
        // staff. For example, if the enemy holds Glass and Clock and the player marks O on 0 and
        // 2, count is 1 and Reason gets false.
        if (enemy.havedStaff.Contains(EStaff.Glass) && MarkO[0].activeSelf) count++;
        if (enemy.havedStaff.Contains(EStaff.Compass) && MarkO[1].activeSelf) count++;
        if (enemy.havedStaff.Contains(EStaff.Poster) && MarkO[2].activeSelf) count++;
        if (enemy.havedStaff.Contains(EStaff.Clock) && MarkO[3].activeSelf) count++;
        if (enemy.havedStaff.Contains(EStaff.Ring) && MarkO[4].activeSelf) count++;

        // Reason runs as a coroutine on this component, so it stops if this GameObject is
        // deactivated.
        StartCoroutine(enemy.Reason(count == enemy.havedStaff.Count));
    }

    /// <summary>
    /// Push and UnPush switch between the +2 and the active (+1) sprite of the current language.
    /// Neither checks whether the button is enabled.
    /// </summary>
    public void Push()
    {
        combiButtonImage.sprite = buttonSprite[2 + (((int)MLocalText.currentLocation) * 3)];
    }

    public void UnPush()
    {
        combiButtonImage.sprite = buttonSprite[1 + (((int)MLocalText.currentLocation) * 3)];
    }
}
