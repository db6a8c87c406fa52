/*
 * Drives the title menu. OnEnable uses the save data to decide which of the three cards can be
 * used, fades out the ones that cannot, and clears the shared lock. Hover handlers set highlight
 * flags on one material. Card and up-button clicks set the static _lock, so later hovers leave the
 * highlights alone until the next OnEnable. The remaining public methods load scenes, open pages
 * or settings, and start animations.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Title : MonoBehaviour
{
    [SerializeField] private Material mat;
    [SerializeField] private Animator anim;
    [SerializeField] private GameObject lang;
    [SerializeField] private Animator anim2;

    private const string Card1 = "Card1";
    private const string Card2 = "Card2";
    private const string Card3 = "Card3";
    private const string ButtonUp = "ButtonUp";
    private const string ButtonDown = "ButtonDown";
    private bool _mouseMode = true;

    public static bool _lock = false;

    [SerializeField] private MVirtualButton virtualButton;
    private MVirtualButton currentTargettingButton;
    [SerializeField] private GameObject[] cards;
    void OnEnable()
    {
        PreTitleSetup.started = true;

        // Card 0 works only after stage 5 is cleared or the glove is owned. Until then the
        // separate virtualButton is shown in its place, and GoGame plays the scaler animation
        // instead.
        if (MSaver.GetBool("ClearedStageNum5", false) || MSaver.GetBool("HaveGlove", false))
        {
            cards[0].GetComponent<MVirtualButton>().enabled = true;
            virtualButton.gameObject.SetActive(false);
        }
        else
        {
            cards[0].GetComponent<MVirtualButton>().enabled = false;
            virtualButton.enabled = true;
            virtualButton.gameObject.SetActive(true);
        }

        cards[1].GetComponent<MVirtualButton>().enabled = true;

        if (MSaver.GetInt("RecentPart", 1) == 1)
        {
            // The continue card is usable only when the recent part has a saved stage, matching
            // the label PreTitleSetup writes.
            cards[2].GetComponent<MVirtualButton>().enabled = MSaver.GetInt("RecentStage", -1) != -1;
        }
        else
        {
            cards[2].GetComponent<MVirtualButton>().enabled = MSaver.GetInt("RecentStagePart2", -1) != -1;

        }

        if (!cards[0].GetComponent<MVirtualButton>().enabled)
        {
            StartCoroutine(CardDisable(0));
        }
        if (!cards[2].GetComponent<MVirtualButton>().enabled)
        {
            StartCoroutine(CardDisappear(2));
        }

        MSettingApplier.OpenUp();
        _lock = false;
    }

    private IEnumerator CardDisappear(int index)
    {
        // The card's canvas follows its button state, which is off whenever this coroutine is
        // started.
        cards[index].GetComponentInChildren<Canvas>(true).gameObject.SetActive(cards[index].GetComponent<MVirtualButton>().enabled);
        while (cards[index].GetComponent<Renderer>().material.GetFloat("_TValue") < 1)
        {
            yield return null;
            // _TValue rises three per second: starting from -1.3, it reaches 1 in about 0.77
            // seconds, and the card is then turned off.
            cards[index].GetComponent<Renderer>().material.SetFloat("_TValue", cards[index].GetComponent<Renderer>().material.GetFloat("_TValue") + Time.deltaTime * 3);
        }
        cards[index].GetComponent<Renderer>().material.SetFloat("_TValue", 1);
        cards[index].gameObject.SetActive(false);
    }
    private IEnumerator CardDisable(int index)
    {
        while (cards[index].GetComponent<Renderer>().material.GetFloat("_Alpha") < 1)
        {
            yield return null;
            // Unlike CardDisappear, this leaves the card active, with its alpha at 1.
            cards[index].GetComponent<Renderer>().material.SetFloat("_Alpha", cards[index].GetComponent<Renderer>().material.GetFloat("_Alpha") + Time.deltaTime * 3);
        }
        cards[index].GetComponent<Renderer>().material.SetFloat("_Alpha", 1);
    }

    public void UpButtonHover(MVirtualButton button)
    {
        if (_lock)
        {
            return;
        }
        currentTargettingButton = button;
        mat.SetFloat("_Visible_Outbox1", 1);
        mat.SetFloat("_Visible_Outbox2", 0);
        mat.SetFloat("_Visible_Title", 0);
        mat.SetFloat("_Pos", 0);
    }

    public void DownButtonHover(MVirtualButton button)
    {
        if (_lock)
        {
            return;
        }
        currentTargettingButton = button;
        mat.SetFloat("_Visible_Outbox1", 0);
        mat.SetFloat("_Visible_Outbox2", 1);
        mat.SetFloat("_Visible_Title", 0);
        mat.SetFloat("_Pos", 0);
    }

    public void CardHover(MVirtualButton button)
    {
        if (_lock)
        {
            return;
        }
        currentTargettingButton = button;
        // The button's name must be four characters followed by a number: Card3 gives 3 and a
        // _Mark_Title of 1, and any other form makes int.Parse throw.
        int cardNumber = int.Parse(button.name.Remove(0, 4));
        mat.SetFloat("_Visible_Outbox1", 0);
        mat.SetFloat("_Visible_Outbox2", 0);
        mat.SetFloat("_Visible_Title", 1);
        mat.SetFloat("_Mark_Title", cardNumber - 2);
    }

    public void CardClick(MVirtualButton button)
    {
        _lock = true;
        MSoundManager.Instance.PlaySFX("Start_2", 1f);
        // The animation state shares the button's name, such as Card2.
        anim.Play(button.name);
        MSettingApplier.ShutDown();
        mat.SetFloat("_Visible_Title", 0);
    }
    public void UpButtonClick(MVirtualButton button)
    {
        _lock = true;
        anim.Play("ZoomIn");
        mat.SetFloat("_Visible_Title", 0);
    }

    public void DownButtonClick(MVirtualButton button)
    {
        Application.Quit();
    }

    public void UnHover()
    {
        if (_lock)
        {
            return;
        }
        currentTargettingButton = null;
        mat.SetFloat("_Visible_Outbox1", 0);
        mat.SetFloat("_Visible_Outbox2", 0);
        mat.SetFloat("_Visible_Title", 0);
        mat.SetFloat("_Pos", 0);
    }

    public void LoadScene(int num)
    {
        SceneManager.LoadScene(num);
    }

    public void LoadCurrentStage()
    {
        if (MSaver.GetInt("RecentPart", 1) == 1)
        {
            // Part 1 stages start at build index 2 and part 2 stages at 9, so a RecentStage of 3
            // loads scene 5; with nothing saved, stage 0 is used.
            SceneManager.LoadScene(MSaver.GetInt("RecentStage", 0) + 2);
        }
        else
        {
            SceneManager.LoadScene(MSaver.GetInt("RecentStagePart2", 0) + 9);
        }
    }

    public void OpenCommunity()
    {
        // Picks the invite by the current locale: Korean and Japanese each have their own, and
        // every other locale shares one.
        if (MLocalText.currentLocation == MLocalText.ELocal.kr)
            Application.OpenURL("https://discord.gg/ExampleInviteKo");
        else if (MLocalText.currentLocation == MLocalText.ELocal.ja)
            Application.OpenURL("https://discord.gg/ExampleInviteJa");
        else
            Application.OpenURL("https://discord.gg/ExampleInviteEn");
    }

    public void GoGame()
    {
        if (!MSaver.GetBool("ClearedStageNum5", false) && !MSaver.GetBool("HaveGlove", false))
        {
            // Restarts the scaler animation from its beginning on each click.
            anim2.Play("scaler", 0, 0);
        }
        else
        {
            anim.Play("GameIn");
        }
    }

    public void Option()
    {
        MSettingApplier._settingApplier.OpenSettingBySomething();
    }
}
