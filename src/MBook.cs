/*
 * Keeps a per-chapter notebook of discovered enemy entries and mana abilities, saved through
 * MSaver under keys that embed the chapter index, and shows them on a paged book. SetProfile picks
 * the chapter, and for the fox and later chapters it opens the enemy page. InsertEnemyInfo,
 * InsertEye and SetManaAbility record discoveries, save them and check achievements. Discoveries
 * made before the enemy page is opened are stored as reserved flags, which OpenEnemyData applies
 * later. Enabling the book zeroes MSettingApplier.timeScale and rereads the saved state, and
 * disabling it restores the scale to 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MBook : MonoBehaviour
{
    public enum EProfilType
    {
        Snake,
        Monkey,
        Fox,
        Eagle,
        Wolf,
        Snake2,
    }

    [System.Serializable]
    public struct EnemyInfoData
    {
        public string key;
        public int enemyIdx;
    }

    #region Inspector
    [Header("Main")]
    [SerializeField]
    private List<Page> page;
    [SerializeField]
    private List<EnemyInfoData> enemyInfoKeys;
    [SerializeField]
    private EnemyPage enemyPage;

    [Header("Button")]
    [SerializeField]
    private GameObject previousPageButton;
    [SerializeField]
    private GameObject nextPageButton;
    [SerializeField]
    private GameObject enemyPageButton;

    [Header("Profil")]
    [SerializeField]
    private GameObject snakeProfilObj;
    [SerializeField]
    private GameObject monkeyProfilObj;
    [SerializeField]
    private GameObject foxProfilObj;
    [SerializeField]
    private GameObject eagleProfilObj;
    [SerializeField]
    private GameObject wolfProfilObj;

    [Header("Other")]
    [SerializeField]
    private GameObject refreshObj;
    [SerializeField]
    private GameObject refreshObj2;
    [SerializeField]
    private Animator dataUpdateAnim;
    [SerializeField]
    private Transform tutorialArrow;

    #endregion
    /// <summary>
    /// Discovered entries in the order they were found. LoadPage keeps duplicates out with
    /// HaveEnemyInfo, and InsertEnemyInfoImmediate does so with Contains.
    /// </summary>
    private List<EnemyInfoData> _getInfoKeys = new List<EnemyInfoData>();
    /// <summary>
    /// Stays -1 until SetProfile picks a chapter; every save key embeds it, so calls made before
    /// then read and write Chapter-1 keys.
    /// </summary>
    private int _chapterIndex = -1;
    /// <summary>
    /// This is a position in the page list, not a page number, and it shifts when OpenEnemyData
    /// inserts the enemy page at the front.
    /// </summary>
    private int _currentPage;
    /// <summary>
    /// Unscaled seconds since the book was enabled, capped at 2.5; it drives the tutorial arrow
    /// pulse.
    /// </summary>
    private float dtime = 0;
    /// <summary>
    /// "???" marks an unknown slot; InsertEye fills the four slots in order, and they are saved as
    /// strings.
    /// </summary>
    private string _mana = "???";
    private string _mana2 = "???";
    private string _mana3 = "???";
    private string _mana4 = "???";
    private bool _enemyPageOpened = false;

    private void Start()
    {
        _currentPage = 0;
        LoadPage();

        // Gives each Image, MLocalText and Renderer under the book, inactive ones included, its
        // own copy of its material, so later edits to one don't change every other user of the
        // shared asset.
        foreach (var i in GetComponentsInChildren<Transform>(true))
        {
            if (i.TryGetComponent<Image>(out var img))
            {
                img.material = new Material(img.material);
            }

            if (i.TryGetComponent<MLocalText>(out var txt))
            {
                txt.fontMaterial = new Material(txt.fontMaterial);
            }

            if (i.TryGetComponent<Renderer>(out var renderer))
            {
                renderer.material = new Material(renderer.material);
            }
        }
    }

    private void SavePage()
    {
        MSaver.SaveString($"Chapter{_chapterIndex}_Mana", _mana);
        MSaver.SaveString($"Chapter{_chapterIndex}_Mana2", _mana2);
        MSaver.SaveString($"Chapter{_chapterIndex}_Mana3", _mana3);
        MSaver.SaveString($"Chapter{_chapterIndex}_Mana4", _mana4);

        // The count is saved first so LoadPage knows how many EnemyPage_i keys to read back. Only
        // enemyIdx is stored, and the full entry is looked up again in enemyInfoKeys on load.
        MSaver.SaveInt($"Chapter{_chapterIndex}_EnemyPageCount", _getInfoKeys.Count);
        for (int i = 0; i < _getInfoKeys.Count; i++)
        {
            MSaver.SaveInt($"Chapter{_chapterIndex}_EnemyPage_{i}", _getInfoKeys[i].enemyIdx);
        }
    }

    public void LoadPage()
    {
        // A pending spin flag replays the update animation, and Update(0) applies its first frame
        // at once.
        if (MSaver.GetBool($"Chapter{_chapterIndex}_spin", false))
        {
            dataUpdateAnim.Play("SpinOn", 0, 0);
            dataUpdateAnim.Update(0);
        }

        int enemyPageCount = MSaver.GetInt($"Chapter{_chapterIndex}_EnemyPageCount", 0);
        _enemyPageOpened = MSaver.GetBool($"Chapter{_chapterIndex}_EnemyPageOpened", false);
        enemyPageButton.SetActive(_enemyPageOpened);

        _mana = MSaver.GetString($"Chapter{_chapterIndex}_Mana", "???");
        _mana2 = MSaver.GetString($"Chapter{_chapterIndex}_Mana2", "???");
        _mana3 = MSaver.GetString($"Chapter{_chapterIndex}_Mana3", "???");
        _mana4 = MSaver.GetString($"Chapter{_chapterIndex}_Mana4", "???");

        // Entries already held are skipped, because LoadPage runs again on every enable through
        // InitializePage and the list is never cleared.
        for (int i = 0; i < enemyPageCount; i++)
        {
            int enemyIdx = MSaver.GetInt($"Chapter{_chapterIndex}_EnemyPage_{i}", 0);
            if (!HaveEnemyInfo(enemyIdx))
            {
                _getInfoKeys.Add(GetEnemyInfo(enemyIdx));
            }
        }

        // Every known entry is pushed again, and EnemyPage ignores enemy indices it already holds.
        foreach (var i in _getInfoKeys)
        {
            enemyPage.InsertInfoText(i);
        }
        // Jumps to the first info page; the button states it sets are then overwritten by the two
        // lines below.
        SetPage0();
        previousPageButton.SetActive(false);
        nextPageButton.SetActive(true);

        // Since _mana already equals the argument here, no spin starts, but all chapter keys are
        // resaved and the mana text is set by key.
        SetManaAbility(_mana);

        // Chapter 5 replaces that single mana text with the multi-line list built from all four
        // slots.
        if (_chapterIndex == 5)
        {
            LoadText();
        }

        CheckAchievement();
    }

    private void OnEnable()
    {
        // Clears the spin flag and jumps to the end of SpinOff (normalized time 1), so the
        // LoadPage run by InitializePage finds no pending spin.
        MSaver.SaveBool($"Chapter{_chapterIndex}_spin", false);
        dataUpdateAnim.Play("SpinOff", 0, 1);
        dataUpdateAnim.Update(0);

        // Stays at 0 until OnDisable sets it back to 1.0; resetting dtime replays the arrow pulse
        // each time the book opens.
        MSettingApplier.timeScale = 0f;
        dtime = 0;
        InitializePage();
    }

    private void OnDisable()
    {
        MSettingApplier.timeScale = 1.0f;
    }

    public void InitializePage()
    {
        for (int i = 0; i < page.Count; i++)
        {
            page[i].SetActivePage(false);
        }

        // Shows the remembered page, but the LoadPage call below ends in SetPage0, which moves to
        // the first info page.
        page[_currentPage].SetActivePage(true);
        previousPageButton.SetActive(_currentPage != 0);
        nextPageButton.SetActive(!(_currentPage == page.Count - 1));

        LoadPage();
    }

    public void SetPage0()
    {
        Page setPage;
        for (int i = 0; i < page.Count; i++)
        {
            page[i].SetActivePage(false);
            page[i].UnhoverBookMark();
        }

        // Prefers the page whose GetPageIdx is 0 and falls back to the one reporting 1.
        if (page.FindIndex(x => x.GetPageIdx() == 0) != -1)
        {
            setPage = page.Find(x => x.GetPageIdx() == 0);
        }
        else
        {
            setPage = page.Find(x => x.GetPageIdx() == 1);
        }

        setPage.gameObject.SetActive(true);
        // Converts the chosen page back to its list position, which NextPage and PreviousPage step
        // from.
        _currentPage = page.FindIndex(x => x == setPage);
        setPage.HoverBookMark();
        int cnt = page.Count;
        previousPageButton.SetActive(_currentPage != 0);
        nextPageButton.SetActive(!(_currentPage == cnt - 1));
    }

    public void SetPage(int pageNumber)
    {
        MSoundManager.Instance.PlaySFX("Page", 1);
        for (int i = 0; i < page.Count; i++)
        {
            page[i].SetActivePage(false);
            page[i].UnhoverBookMark();
        }

        // pageNumber is matched against each page's GetPageIdx rather than its list position, then
        // turned back into a position with FindIndex.
        Page setPage = page.Find(x => x.GetPageIdx() == pageNumber);
        setPage.gameObject.SetActive(true);
        _currentPage = page.FindIndex(x => x == setPage);
        setPage.HoverBookMark();
        int cnt = page.Count;
        previousPageButton.SetActive(_currentPage != 0);
        nextPageButton.SetActive(!(_currentPage == cnt - 1));
    }

    public void NextPage()
    {
        // Stops at the last list entry; with 4 pages, for example, index 3 hides the next button.
        if (_currentPage >= page.Count - 1) return;
        MSoundManager.Instance.PlaySFX("Page", 1);
        page[_currentPage].SetActivePage(false);
        _currentPage++;
        page[_currentPage].SetActivePage(true);
        previousPageButton.SetActive(true);

        int cnt = page.Count;
        nextPageButton.SetActive(!(_currentPage == cnt - 1));
    }

    public void PreviousPage()
    {
        if (_currentPage <= 0) return;
        MSoundManager.Instance.PlaySFX("Page", 1);
        page[_currentPage].SetActivePage(false);
        _currentPage--;
        page[_currentPage].SetActivePage(true);
        nextPageButton.SetActive(true);

        previousPageButton.SetActive(_currentPage != 0);
    }

    public void SetProfile(EProfilType type)
    {
        // Each case turns on a profile object and fixes the chapter index used by every save key.
        // Snake2 reuses the snake profile under chapter 5.
        switch (type)
        {
            case EProfilType.Snake:
                snakeProfilObj.SetActive(true);
                _chapterIndex = 0;
                break;
            case EProfilType.Monkey:
                monkeyProfilObj.SetActive(true);
                _chapterIndex = 1;
                break;
            case EProfilType.Fox:
                foxProfilObj.SetActive(true);
                _chapterIndex = 2;
                OpenEnemyData();
                break;
            case EProfilType.Eagle:
                eagleProfilObj.SetActive(true);
                _chapterIndex = 3;
                OpenEnemyData();
                break;
            case EProfilType.Wolf:
                wolfProfilObj.SetActive(true);
                _chapterIndex = 4;
                OpenEnemyData();
                break;
            case EProfilType.Snake2:
                snakeProfilObj.SetActive(true);
                _chapterIndex = 5;
                OpenEnemyData();
                break;
        }
    }

    public void OpenEnemyData()
    {
        MSaver.SaveBool($"Chapter{_chapterIndex}_EnemyPageOpened", true);
        _enemyPageOpened = true;
        enemyPageButton.SetActive(true);

        // The enemy page is added to the front of the list only once, and every later list
        // position shifts by one.
        if (!page.Contains(enemyPage))
        {
            page.Insert(0, enemyPage);
        }

        // Applies discoveries reserved while the page was closed, then clears each flag so it is
        // applied only once.
        for (int i = 0; i < enemyInfoKeys.Count; i++)
        {
            if (MSaver.GetBool($"Chapter{_chapterIndex}_ReservedPage_{i}", false))
            {
                InsertEnemyInfoImmediate(i);
                MSaver.SaveBool($"Chapter{_chapterIndex}_ReservedPage_{i}", false);
            }
        }
    }

    public void InsertEnemyInfo(int index)
    {
        // The coroutine has no yield before it ends, so its whole body runs inside this call.
        MIngameCoroutineManager.instance.StartCoroutine(ReservedEnemyInfoAdd(index));
    }

    private IEnumerator ReservedEnemyInfoAdd(int index)
    {
        if (_enemyPageOpened)
        {
            InsertEnemyInfoImmediate(index);
            yield break;
        }
        // The page isn't opened yet, so the index is saved for OpenEnemyData to insert later.
        MSaver.SaveBool($"Chapter{_chapterIndex}_ReservedPage_{index}", true);
    }

    public void InsertEye(MEnemy.EManaType type)
    {
        // Slots fill in order, each with Mana_ plus the type name, and a type already held is
        // skipped. The first call sets _mana to Mana_Hand and _mana2 to the type. For example, Eye
        // then Eye leaves _mana3 unknown, while Eye then Body sets _mana3 to Mana_Body. A further
        // distinct type fills _mana4.
        if (_mana == "???")
        {
            _mana = "Mana_Hand";
            dataUpdateAnim.Play("SpinOn", 0, 0);
            dataUpdateAnim.Update(0);
        }

        if (_mana2 == "???")
        {
            _mana2 = "Mana_" + type.ToString();
            dataUpdateAnim.Play("SpinOn", 0, 0);
            dataUpdateAnim.Update(0);
        }
        if (_mana2 != "???" && _mana3 == "???")
        {
            if ("Mana_" + type.ToString() != _mana2)
            {
                _mana3 = "Mana_" + type.ToString();
                dataUpdateAnim.Play("SpinOn", 0, 0);
                dataUpdateAnim.Update(0);
            }
        }
        if (_mana2 != "???" && _mana3 != "???" && _mana4 == "???")
        {
            if ("Mana_" + type.ToString() != _mana3 && "Mana_" + type.ToString() != _mana2)
            {
                _mana4 = "Mana_" + type.ToString();
                dataUpdateAnim.Play("SpinOn", 0, 0);
                dataUpdateAnim.Update(0);
            }
        }
        SavePage();
        // Lists the MSaver.GetKey result of each known slot on its own line; once the fourth slot
        // is known, the text collapses to the first slot plus a line holding only a question mark.
        string manaStr = "???";
        if (_mana != "???")
        {
            manaStr = MSaver.GetKey(_mana);
        }
        if (_mana2 != "???")
        {
            manaStr += "\n" + MSaver.GetKey(_mana2);
        }
        if (_mana3 != "???")
        {
            manaStr += "\n" + MSaver.GetKey(_mana3);
        }
        if (_mana4 != "???")
        {
            manaStr = MSaver.GetKey(_mana) + "\n?";
        }
        enemyPage.SetManaTextWithoutKey(manaStr);

        SetPage0();
        SavePage();
        CheckAchievement();
    }
    /// <summary>
    /// Builds the same mana list as InsertEye from the saved slots, without changing them.
    /// </summary>
    private void LoadText()
    {
        string manaStr = "???";
        if (_mana != "???")
        {
            manaStr = MSaver.GetKey(_mana);
        }
        if (_mana2 != "???")
        {
            manaStr += "\n" + MSaver.GetKey(_mana2);
        }
        if (_mana3 != "???")
        {
            manaStr += "\n" + MSaver.GetKey(_mana3);
        }
        if (_mana4 != "???")
        {
            manaStr = MSaver.GetKey(_mana) + "\n?";
        }
        enemyPage.SetManaTextWithoutKey(manaStr);
    }

    private void InsertEnemyInfoImmediate(int index)
    {
        // Index 0 never adds an entry and only sets the mana ability for chapters 2 to 4. In
        // chapter 1, index 1 sets Mana_Eye and still adds the entry for enemyIdx 0. Other indices
        // map to enemyIdx index - 1, so index 3 maps to enemyIdx 2.
        if (index == 1 && _chapterIndex == 1)
        {
            SetManaAbility("Mana_Eye");
        }
        else if (index == 0)
        {
            switch (_chapterIndex)
            {
                case 2:
                    SetManaAbility("Mana_Body");
                    break;
                case 3:
                    SetManaAbility("Mana_EnemyTable");
                    break;
                case 4:
                    SetManaAbility("Mana_Room");
                    break;
            }
            SetPage0();
            SavePage();
            CheckAchievement();
            return;
        }

        // List.Find returns a default entry (null key, enemyIdx 0) when nothing matches. Contains
        // compares struct fields, so an entry already held ends the call with no spin or save.
        var infoData = GetEnemyInfo(index - 1);
        if (_getInfoKeys.Contains(infoData)) return;

        _getInfoKeys.Add(infoData);

        foreach (var i in _getInfoKeys)
        {
            enemyPage.InsertInfoText(i);
        }
        // Records a pending spin for the chapter, which OnEnable clears when the book opens.
        MSaver.SaveBool($"Chapter{_chapterIndex}_spin", true);
        dataUpdateAnim.Play("SpinOn", 0, 0);
        dataUpdateAnim.Update(0);

        SetPage0();
        SavePage();
        CheckAchievement();
    }

    private void CheckAchievement()
    {
        // Chapters 1 to 4 need at least six entries and a known first mana slot, while chapter 5
        // needs only three entries; chapters 0 and -1 grant nothing. This runs after every save,
        // so the Achievement call repeats once its condition holds.
        if (_chapterIndex == 1 && _getInfoKeys.Count >= 6 && _mana != "???")
        {
            MSaver.instance.Achievement("DiceEater_MonkeyExpert");
        }
        else if (_chapterIndex == 2 && _getInfoKeys.Count >= 6 && _mana != "???")
        {
            MSaver.instance.Achievement("DiceEater_FoxExpert");

        }
        else if (_chapterIndex == 3 && _getInfoKeys.Count >= 6 && _mana != "???")
        {
            MSaver.instance.Achievement("DiceEater_EagleExpert");

        }
        else if (_chapterIndex == 4 && _getInfoKeys.Count >= 6 && _mana != "???")
        {
            MSaver.instance.Achievement("DiceEater_WolfExpert");

        }
        else if (_chapterIndex == 5 && _getInfoKeys.Count >= 3)
        {
            MSaver.instance.Achievement("DiceEater_SnakeExpert");
        }
    }

    public void SetManaAbility(string mana)
    {
        // Only a changed value starts and saves the spin; the slot is saved and the text set by
        // key either way.
        if (_mana != mana)
        {
            MSaver.SaveBool($"Chapter{_chapterIndex}_spin", true);
            dataUpdateAnim.Play("SpinOn", 0, 0);
            dataUpdateAnim.Update(0);
        }
        _mana = mana;
        SavePage();
        enemyPage.SetManaText(mana);
    }

    private void Update()
    {
        // Each child is flipped twice per frame, which leaves its state unchanged but runs it
        // through a disable and enable, or an enable and disable.
        for (int i = 0; i < transform.childCount; ++i)
        {
            transform.GetChild(i).gameObject.SetActive(!transform.GetChild(i).gameObject.activeInHierarchy);
            transform.GetChild(i).gameObject.SetActive(!transform.GetChild(i).gameObject.activeInHierarchy);
        }

        // The same double toggle by activeSelf leaves both objects as they were.
        refreshObj.SetActive(!refreshObj.activeSelf);
        refreshObj.SetActive(!refreshObj.activeSelf);

        refreshObj2.SetActive(!refreshObj2.activeSelf);
        refreshObj2.SetActive(!refreshObj2.activeSelf);

        // Counts unscaled time, and only while MSettingApplier.opened is false.
        if (!MSettingApplier.opened)
            dtime += Time.unscaledDeltaTime;
        if (dtime > 2.5f) dtime = 2.5f;
        // Scale = 0.95 + 0.05·sin(dtime·π): 0.95 at 0, 1.0 at 0.5 s, 0.9 at 1.5 s, and held at 1.0
        // once dtime stops at 2.5.
        tutorialArrow.localScale = Vector3.one * (0.95f + Mathf.Sin(dtime * Mathf.PI) * 0.05f);
    }

    private bool HaveEnemyInfo(string key)
    {
        return _getInfoKeys.FindAll(X => X.key == key).Count > 0;
    }

    private bool HaveEnemyInfo(int idx)
    {
        return _getInfoKeys.FindAll(X => X.enemyIdx == idx).Count > 0;
    }

    private EnemyInfoData GetEnemyInfo(string key)
    {
        return enemyInfoKeys.Find(x => x.key == key);
    }

    private EnemyInfoData GetEnemyInfo(int idx)
    {
        return enemyInfoKeys.Find(x => x.enemyIdx == idx);
    }

    /// <summary>
    /// Uses the same index - 1 mapping as InsertEnemyInfoImmediate, so index 2 checks for the entry
    /// with enemyIdx 1.
    /// </summary>
    public bool HasInfoDataPage(int index)
    {
        var infoData = GetEnemyInfo(index - 1);
        return _getInfoKeys.Contains(infoData);
    }
}
