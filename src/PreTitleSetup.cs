/*
 * Prepares the title screen: it locks the three menu cards, starts the music and the cursor,
 * clears the title material highlights, and labels the continue option from the saved part and
 * stage. While the static started flag is false, it plays a splash fade before it enables the
 * animator and the dice. Title sets started when it is enabled, which skips the splash on later
 * runs and lets Update jump past the intro animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class PreTitleSetup : MonoBehaviour
{
    [SerializeField] Material mat;
    [SerializeField] Animator animator;
    [SerializeField] Texture2D cursor;
    [SerializeField] GameObject dice0, dice1, dice2;
    public static bool started = false;
    [SerializeField] GameObject[] cards;
    [SerializeField] CanvasGroup cGroup;
    [SerializeField] MLocalText continueStage;

    IEnumerator Start()
    {
        cards[0].GetComponent<MVirtualButton>().enabled = false;
        cards[1].GetComponent<MVirtualButton>().enabled = false;
        cards[2].GetComponent<MVirtualButton>().enabled = false;
        cards[0].GetComponent<Renderer>().material.SetFloat("_TValue", -1.3f);
        cards[1].GetComponent<Renderer>().material.SetFloat("_TValue", -1.3f);
        cards[2].GetComponent<Renderer>().material.SetFloat("_TValue", -1.3f);

        MSoundManager.Instance.StopBGM2(1);
        MSoundManager.Instance.PlayBGM("423", true);


        Cursor.SetCursor(cursor, Vector2.zero, CursorMode.ForceSoftware);

        // 간판 제거
        mat.SetFloat("_Visible_Outbox1", 0);
        mat.SetFloat("_Visible_Outbox2", 0);
        mat.SetFloat("_Visible_Title", 0);
        mat.SetFloat("_Pos", 0);

        if (MSaver.GetInt("RecentPart", 1) == 1)
        {
            if (MSaver.GetInt("RecentStage", -1) == -1)
            {
                continueStage.SetTextWithText("");
            }
            else
            {
                // Stages are saved from zero, so a saved RecentStage of 2 shows Ch.3, while a
                // missing save reads -1 and leaves the label empty.
                continueStage.SetTextWithText("Ch." + (MSaver.GetInt("RecentStage", 0) + 1).ToString());
            }
        }
        else // 2
        {
            if (MSaver.GetInt("RecentStagePart2", -1) == -1)
            {
                continueStage.SetTextWithText("");
            }
            else
            {
                continueStage.SetTextWithText("Ex Ch." + (MSaver.GetInt("RecentStagePart2", 0) + 1).ToString());
            }
        }

        if (!started)
        {
            while (cGroup.alpha < 1)
            {
                yield return null;
                cGroup.alpha += Time.deltaTime;
            }
            cGroup.alpha = 1;
            yield return new WaitForSeconds(1.0f);
            float waited = 0;
            // After the splash has been fully shown for one second, this waits for a click or for
            // seven seconds, whichever comes first.
            while (!Input.GetMouseButtonDown(0) && waited < 7)
            {
                yield return null;
                waited += Time.deltaTime;
            }
            while (cGroup.alpha > 0)
            {
                yield return null;
                cGroup.alpha -= Time.deltaTime;
            }
            cGroup.alpha = 0;
        }


        cGroup.gameObject.SetActive(false);
        animator.enabled = true;
        dice0.SetActive(true);
        dice1.SetActive(true);
        dice2.SetActive(true);
    }
    void Update()
    {
        if (started == true)
        {
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("Start"))
            {
                if (Input.anyKeyDown || Gamepad.current?.buttonEast.wasPressedThisFrame == true)
                {
                    // Jumps to the end of the Start state, and Update(0) applies the jump at once.
                    animator.Play("Start", 0, 1);
                    animator.Update(0);
                }
            }
        }
    }
}
