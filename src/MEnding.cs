/*
 * Plays an ending. It fades the canvas in, records an achievement for the true ending, queues the
 * ending script on a talker and waits for it to finish, then plays music and the credits animation
 * and hands off to scene 0 once that animation ends. Everything runs in one Start coroutine; the
 * two Input methods only parse text rows into MTalker.Conversation entries and enqueue them.
 * isNewSystem picks one script with all languages as columns; otherwise there is one script per
 * language.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;

public class MEnding : MonoBehaviour
{
    [SerializeField] GameObject mainPrefab;
    [SerializeField] CanvasGroup canvasGroup;
    [SerializeField] TextAsset[] endingscript;
    [SerializeField] Sprite ClearSprite;
    [SerializeField] MTalker talker;
    [SerializeField] GameObject credit;
    [SerializeField] bool isNewSystem;
    [SerializeField] GameObject hand;
    [SerializeField] bool isTrueEnd;

    IEnumerator Start()
    {
        MTimeSystem.SetForceTimeScale(0);

        // Alpha rises by deltaTime/5 per frame, so the fade takes about five seconds of deltaTime.
        while(canvasGroup.alpha < 1)
        {
            yield return null;
            canvasGroup.alpha += Time.deltaTime / 5;
        }
        canvasGroup.alpha = 1;

        if(isTrueEnd)
        {
            MSaver.instance.Achievement("DiceEater_2_End");
        }

        MSoundManager.Instance.PlaySFX("Noise3", 1f);

        yield return new WaitForSeconds(1f);
        
        if (isNewSystem)
        {
            string[] lines = endingscript[0] == null ? new string[0] : endingscript[0].text.Split("\n");
            InputNewTalk(lines);
        }
        else
        {
            // The current language's enum value indexes endingscript, so the array must follow
            // that enum's order; a missing asset queues nothing.
            string[] lines = endingscript[(int)MLocalText.currentLocation] == null ? new string[0] : endingscript[(int)MLocalText.currentLocation].text.Split("\n");
            InputTalk(lines);
        }

        while (talker.Istalking != 0)
        {
            yield return null;
        }

        MSoundManager.Instance.PlayBGM("D1", true, 0f);

        yield return new WaitForSeconds(2f);

        credit.SetActive(true);
        if(hand != null)
        {
            hand.SetActive(false);
        }
        
        Animator anim = credit.GetComponent<Animator>();
        // Restarts state 0 at time 0 and evaluates it at once, so the wait below reads the
        // restarted state and not one from before.
        anim.Play(0, 0, 0);
        anim.Update(0);

        // normalizedTime reaches 1 at the end of the state's first pass.
        yield return new WaitUntil(() => anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1);

        // Moving the main camera under this object keeps it out of mainPrefab's hierarchy, so
        // deactivating mainPrefab cannot switch the camera off with it.
        Camera.main.transform.SetParent(this.transform);
        mainPrefab.SetActive(false);
        MSettingApplier._settingApplier.ToSceneN(0, true);
    }

    void InputTalk(string[] lines)
    {
        for (int i = 0; i < lines.Length; i++)
        {
            // Old row: text, seconds, -, image, BGM, speaker. The one text is copied into all five
            // language slots. A blank row, as from a trailing newline, is skipped.
            if (string.IsNullOrWhiteSpace(lines[i])) continue;
            // Trimming spaces and carriage returns removes the CR that Windows line endings leave;
            // trailing tabs stay, so empty last columns keep their places.
            string[] str = lines[i].Trim(' ', '\r').Split('\t');

            string[] txt = new string[] { str[0], str[0], str[0], str[0], str[0] };
            // The invariant culture reads "1.5" the same under any system locale; a non-number
            // here throws.
            float t = float.Parse(str[1], CultureInfo.InvariantCulture);
            Sprite image = ClearSprite;
            if (str.Length > 3 && !string.IsNullOrEmpty(str[3]))
            {
                // Resources.Load gives null if there is no sprite at that path.
                image = Resources.Load<Sprite>("CallableImage/" + str[3]);
            }

            string command = "";
            if (str.Length > 4 && !string.IsNullOrEmpty(str[4]))
            {
                if (str[4] == "none")
                {
                    command = "StopBGM";
                }
                else
                {
                    command = "BGM_" + str[4];
                }
            }

            MTalker.Conversation conv = new MTalker.Conversation { text = txt, time = t, talker = (str.Length > 5 && !string.IsNullOrEmpty(str[5])) ? str[5] : "systemOpening", animation = "Idle", command = command, effect = "", sound = "", trigger = "", image = image };
            talker.EnQueue(conv);
        }
    }
    void InputNewTalk(string[] lines)
    {
        for (int i = 0; i < lines.Length; i++)
        {
            // New row: five language texts, seconds, -, image, command, speaker. Rows need at
            // least six columns; a blank row is skipped.
            if (string.IsNullOrWhiteSpace(lines[i])) continue;
            string[] str = lines[i].Trim(' ', '\r').Split('\t');

            string[] txt = new string[] { str[0], str[1], str[2], str[3], str[4] };
            float t = float.Parse(str[5], CultureInfo.InvariantCulture);
            Sprite image = ClearSprite;
            if (str.Length > 7 && !string.IsNullOrEmpty(str[7]))
            {
                image = Resources.Load<Sprite>("CallableImage/" + str[7]);
            }

            string command = "";
            // "none" stops the music, a command containing SFX_ passes through unchanged, and any
            // other name becomes a BGM_ command, so Rain gives BGM_Rain.
            if (str.Length > 8 && !string.IsNullOrEmpty(str[8]))
            {
                if (str[8] == "none")
                {
                    command = "StopBGM";
                }
                else if (str[8].Contains("SFX_"))
                {
                    command = str[8];
                }
                else
                {
                    command = "BGM_" + str[8];
                }
            }

            MTalker.Conversation conv = new MTalker.Conversation { text = txt, time = t, talker = (str.Length > 9 && !string.IsNullOrEmpty(str[9])) ? str[9] : "systemOpening", animation = "Idle", command = command, effect = "", sound = "", trigger = "", image = image };
            talker.EnQueue(conv);
        }
    }
}
