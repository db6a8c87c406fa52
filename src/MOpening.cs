/*
 * Runs the intro before a chapter's main game starts, as one coroutine. Start hides the skip
 * button, forces the game time scale to zero, prepares both player field slots and keeps the main
 * animator off. If a saved round exists for the enemy's stage, it goes straight to the opening
 * animation. Otherwise it queues the pre-opening lines on the talker, shows the skip button, and
 * waits until talking ends or MakeSkip fires. Both paths then pick the chapter BGM, play an
 * animation, fade this canvas out, start the main logic and deactivate this object.
 */
using Febucci.UI.Core;
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class MOpening : MonoBehaviour
{
    [SerializeField]
    private GameObject mainPrefab;
    [SerializeField]
    private CanvasGroup canvasGroup;
    [SerializeField]
    private TextAsset[] preOpening;
    [SerializeField]
    private Sprite ClearSprite;
    [SerializeField]
    private MTalker talker;
    [SerializeField]
    private bool isNewSystem;

    /// <summary>
    /// Found in children at Start. MakeSkip is bound to its click, and it is shown only while the
    /// talk plays.
    /// </summary>
    MVirtualButton skipButton;

    /// <summary>
    /// Set by MakeSkip and polled by the wait that ends the talk. Reset to false at each Start.
    /// </summary>
    bool skip;

    IEnumerator Start()
    {
        skipButton = GetComponentInChildren<MVirtualButton>();
        skipButton.SetClickAction(MakeSkip);
        skipButton.gameObject.SetActive(false);
        MSettingApplier.OpenUp();
        MMainGameLogic mainGameLogic = mainPrefab.GetComponentInChildren<MMainGameLogic>();
        Animator anim = mainGameLogic.GetComponent<Animator>();
        MTimeSystem.SetForceTimeScale(0);
        mainGameLogic.player.GetSlot(0).InitializeFieldCard();
        mainGameLogic.player.GetSlot(1).InitializeFieldCard();
        // Stays disabled until one of the paths below enables it and plays a state from time 0.
        anim.enabled = false;
        skip = false;
        // A nonzero saved round for this stage skips the talk entirely, so only the opening
        // animation and fade run.
        if(MSaver.GetInt($"Chapter{mainGameLogic.enemy.StageNum}_Round",0) != 0)
        {
            mainPrefab.SetActive(true);
            // D2 once the chapter's skill has been discovered, D1 otherwise. The talk path makes
            // the same choice again further down.
            if (MSaver.GetBool($"Chapter{mainGameLogic.enemy.StageNum}_SkillDiscovered", false))
            {
                MSoundManager.Instance.PlayBGM("D2", true, 1.0f);
            }
            else
            {
                MSoundManager.Instance.PlayBGM("D1", true, 1.0f);
            }
            anim.enabled = true;
            anim.Play("Opening", 0, 0f);
            // Evaluating with zero time applies the first frame of Opening at once, before the
            // first yield.
            anim.Update(0f);
            // Each step yields first, so alpha drops one frame later. With alpha 1 and a steady
            // step of 0.02 per frame, it reaches 0 after 50 frames; the real speed follows
            // MTimeSystem.scaledDeltaTime.
            while(canvasGroup.alpha > 0)
            {
                yield return null;
                canvasGroup.alpha -= MTimeSystem.scaledDeltaTime;
            }
            // Main logic starts only once the animator has left the Opening state.
            yield return new WaitUntil(()=> !anim.GetCurrentAnimatorStateInfo(0).IsName("Opening"));
            mainGameLogic.StartLogic();
            gameObject.SetActive(false);
            yield break;
        }
        yield return new WaitForSeconds(1f);

        if (isNewSystem)
        {
            // The new format keeps all five languages in one asset, so only the first entry is
            // read. A null asset gives an empty array and no lines are queued.
            string[] texts = (preOpening[0] == null) ? new string[0] : preOpening[0].text.Split("\n");

            InputNewTalk(texts);
        }
        else
        {
            // The old format has one asset per language, picked by the current location value cast
            // to int. The array needs an entry at that index.
            string[] texts = (preOpening[(int)MLocalText.currentLocation] == null) ? new string[0] : preOpening[(int)MLocalText.currentLocation].text.Split("\n");

            InputTalk(texts);
        }
        yield return new WaitForSeconds(1.0f);
        // The skip button appears only after a further second.
        skipButton.gameObject.SetActive(true); 
        // Resumes when the talker's Istalking value is 0 or the skip flag has been set.
        yield return new WaitUntil(() => talker.Istalking == 0 || skip);
        skipButton.gameObject.SetActive(false);
        if (MSaver.GetBool($"Chapter{mainGameLogic.enemy.StageNum}_SkillDiscovered", false))
        {
            MSoundManager.Instance.PlayBGM("D2", true, 1.0f);
        }
        else
        {
            MSoundManager.Instance.PlayBGM("D1", true, 1.0f);
        }
        mainPrefab.SetActive(true);
        anim.enabled = true;
        // isToEnd plays IdleZoom instead of Opening. That path then calls StartLogicEnd right
        // after the fade, without waiting on an animator state.
        if (mainGameLogic.isToEnd == false)
            anim.Play("Opening", 0, 0f);
        else
            anim.Play("IdleZoom", 0, 0f);
        anim.Update(0f);
        while (canvasGroup.alpha > 0)
        {
            yield return null;
            canvasGroup.alpha -= MTimeSystem.scaledDeltaTime;
        }
        if (mainGameLogic.isToEnd == false)
        {
            yield return new WaitUntil(() => !anim.GetCurrentAnimatorStateInfo(0).IsName("Opening"));
            mainGameLogic.StartLogic();
        }
        else
        {
            mainGameLogic.StartLogicEnd();
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets the flag Start waits on, calls the talker's MakeEmptyAndStop, and hides the button.
    /// </summary>
    public void MakeSkip()
    {
        skip = true;
        talker.MakeEmptyAndStop();
        skipButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Old format: one tab-separated row per line, with text, time, an unused column, image, BGM
    /// and talker. The same text fills all five language slots. float.Parse throws if column 1 is
    /// missing or not numeric; a blank line, as from a trailing newline, is skipped.
    /// </summary>
    private void InputTalk(string[] lines)
    {
        foreach (var item in lines)
        {
            if (string.IsNullOrWhiteSpace(item)) continue;
            // Trim drops spaces and a trailing carriage return from CRLF text but not tabs, so
            // empty trailing columns survive the split.
            string[] words = item.Trim(' ', '\r').Split("\t");
            string[] lineTexts = new string[5] { words[0], words[0], words[0], words[0], words[0] };
            float time = float.Parse(words[1], CultureInfo.InvariantCulture);
            Sprite image = ClearSprite;
            if (words.Length > 3 && string.IsNullOrEmpty(words[3]) == false)
            {
                // Resources.Load gives null when no sprite exists at that path, so a wrong name
                // yields a null image rather than ClearSprite.
                image = Resources.Load<Sprite>("CallableImage/" + words[3]);
            }
            // An empty column leaves the command empty, "none" becomes StopBGM, and any other
            // value X becomes BGM_X.
            string BGMselector = "";
            if (words.Length > 4 && string.IsNullOrEmpty(words[4]) == false)
            {
                if (words[4] == "none")
                    BGMselector = "StopBGM";
                else
                    BGMselector = "BGM_" + words[4];
            }

            // For the row Hello, 2.5, blank, pic, none: all five texts are Hello, time is 2.5, the
            // image is CallableImage/pic, the command is StopBGM, and the talker is systemOpening
            // because there is no sixth column.
            MTalker.Conversation cvs = new MTalker.Conversation
            {
                text = lineTexts,
                time = time,
                talker = words.Length > 5 && string.IsNullOrEmpty(words[5]) == false ? words[5] : "systemOpening",
                animation = "Idle",
                command = BGMselector,
                effect = "",
                sound = "",
                trigger = "",
                image = image,
            };
            talker.EnQueue(cvs);
        }
    }
    /// <summary>
    /// New format: columns 0–4 hold text per language, 5 the time, 6 is unused, and 7, 8 and 9 hold
    /// image, BGM and talker. A row with fewer than six columns throws; a blank line is skipped.
    /// </summary>
    private void InputNewTalk(string[] lines)
    {
        foreach (var item in lines)
        {
            if (string.IsNullOrWhiteSpace(item)) continue;
            string[] words = item.Trim(' ', '\r').Split("\t");
            // The five language texts come straight from columns 0 to 4, in that order.
            string[] lineTexts = new string[5] { words[0], words[1], words[2], words[3], words[4] };
            float time = float.Parse(words[5], CultureInfo.InvariantCulture);
            Sprite image = ClearSprite;
            // Optional columns are checked by length, so a row may end after the time column.
            if (words.Length > 7 && string.IsNullOrEmpty(words[7]) == false)
            {
                image = Resources.Load<Sprite>("CallableImage/" + words[7]);
            }
            string BGMselector = "";
            if (words.Length > 8 && string.IsNullOrEmpty(words[8]) == false)
            {
                if (words[8] == "none")
                    BGMselector = "StopBGM";
                else
                    BGMselector = "BGM_" + words[8];
            }

            // Built the same way as the old format; only the column positions differ.
            MTalker.Conversation cvs = new MTalker.Conversation
            {
                text = lineTexts,
                time = time,
                talker = words.Length > 9 && string.IsNullOrEmpty(words[9]) == false ? words[9] : "systemOpening",
                animation = "Idle",
                command = BGMselector,
                effect = "",
                sound = "",
                trigger = "",
                image = image,
            };
            talker.EnQueue(cvs);
        }
    }
}
