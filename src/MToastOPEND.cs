/*
 * Extends the dialogue box for full-screen sprite scenes, branching on the sprite name, with Upper
 * and Downer as bars whose position and color follow the shown sprite. ShowText adds steps to the
 * base sequence: fading the old image while the bars close, placing or sliding "opp2" by how often
 * it has appeared, a slow zoom for "op3" and "ed2", and a text color fade for "ed1". chapter2Count
 * and ddtime are instance fields that are never reset, so these branches depend on earlier calls.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.SceneManagement;

public class MToastOPEND : MToastText
{
    public RectTransform Upper;
    public RectTransform Downer;
    float ddtime = 0;
    int chapter2Count = 0;

    public override IEnumerator ShowText(string text, float time, Sprite spr, bool imageOn = false, bool soundtalk = false)
    {
        isHide = false;
        localText.SetTextWithText("");

        bool isSame = SpriteImage.sprite == spr;

        if (spr?.name == "opp2")
            chapter2Count++;

        // On the first "opp2" showing the image is put at anchored position zero.
        if (chapter2Count == 1)
        {
            if (spr?.name == "opp2")
            {
                SpriteImage.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
            }
        }

        Coroutine opp2Slide = null;

        // On the second showing it slides over about three seconds, and the method awaits that
        // slide before it ends.
        if (chapter2Count == 2 && spr?.name == "opp2")
        {
            opp2Slide = StartCoroutine(GoOpp2());
        }

        if (chapter2Count >= 3 && spr?.name == "opp2")
        {
            SpriteImage.GetComponent<RectTransform>().anchoredPosition = new Vector3(1150, 540, 0);
        }


        // Fades the old image out at 1 per second unless the new or current sprite is "ed2", the
        // current is "op3", or the sprite is unchanged. The bars follow alpha: at 0.5 they sit 540
        // below and above zero, and both reach zero as the image vanishes.
        while (spr?.name != "ed2" && (SpriteImage.sprite?.name != "ed2" && SpriteImage.sprite != spr && SpriteCV.alpha > 0 && SpriteImage.sprite?.name != "op3"))
        {
            yield return null;
            SpriteCV.alpha -= Time.deltaTime;
            Downer.anchoredPosition = Vector2.down * 1080 * SpriteCV.alpha;
            Upper.anchoredPosition = Vector2.up * 1080 * SpriteCV.alpha;
        }

        // Covers the case where the loop was skipped because the current sprite was "op3", so the
        // swap happens with no fade.
        if (spr?.name != "ed2" && SpriteImage.sprite != spr)
        {
            SpriteCV.alpha = 0;
        }

        // "ed2" is excluded from the fade above, so it is hidden at once when this call shows no
        // image.
        if (string.IsNullOrEmpty(spr?.name) || !imageOn)
        {
            if (SpriteImage.sprite?.name == "ed2")
                SpriteCV.alpha = 0;
        }


        SpriteImage.sprite = spr;
        SpriteImage.SetNativeSize();

        if (spr?.name == "op3")
        {
            Upper.GetComponent<Image>().color = Color.black;
            Downer.GetComponent<Image>().color = Color.black;

            Downer.anchoredPosition = Vector2.down * 300;
            Upper.anchoredPosition = Vector2.up * 300;
        }
        else if (spr?.name == "ed1")
        {
            Upper.GetComponent<Image>().color = Color.black;
            Downer.GetComponent<Image>().color = Color.black;

            Downer.anchoredPosition = Vector2.down * 300;
            Upper.anchoredPosition = Vector2.up * 160;
        }
        else if (spr?.name != "ed2")
        {
            Upper.GetComponent<Image>().color = Color.clear;
            Downer.GetComponent<Image>().color = Color.clear;
        }

        // Started before the fade-in, so the fade-in time counts toward time.
        Coroutine timer = StartCoroutine(Timer(time));


        while (imageOn && SpriteCV.alpha < 1)
        {
            yield return null;
            // The fade-in runs at half speed, so going from 0 to 1 takes about two seconds.
            SpriteCV.alpha += Time.deltaTime / 2;
        }

        // For a new "op3" or "ed2" image the text appears before the back plate fades in, and the
        // slow zoom starts. In every other case the text waits for the plate below.
        if (spr?.name == "op3" || spr?.name == "ed2")
        {
            if (!isSame)
            {
                if (soundtalk)
                {
                    MSoundManager.Instance.PlaySFX("Talk_1");
                }

                localText.SetTextWithText(text);
                StartCoroutine(CanvasScaler());
            }
        }

        if (imageOn)
            SpriteCV.alpha = 1;

        if (time > 0)
        {
            yield return timer;
        }


        while (backPlate.alpha < 1 && !clicked)
        {
            yield return null;

            backPlate.alpha += MTimeSystem.scaledDeltaTime * 2;
        }

        backPlate.alpha = 1;

        if ((spr?.name != "op3" && spr?.name != "ed2") | isSame)
        {

            if (soundtalk)
            {
                MSoundManager.Instance.PlaySFX("Talk_1");
            }

            localText.SetTextWithText(text);

            // ddtime is never reset, so this lerp from white runs only the first time "ed1" is
            // shown, taking about 1/0.7 ≈ 1.4 seconds.
            while (ddtime < 1 && spr?.name == "ed1")
            {
                ddtime += Time.deltaTime * 0.7f;
                localText.color = Color.Lerp(Color.white, new Color32(66, 141, 243, 255), ddtime * 1);
                yield return null;
            }

        }

        isOn = true;

        while (!clicked && localText.GetComponent<Febucci.UI.TypewriterByCharacter>()?.isShowingText == true)
        {
            yield return null;
        }

        localText.GetComponent<Febucci.UI.TypewriterByCharacter>()?.SkipTypewriter();

        clicked = false;

        float remainTime = time;
        while (isClickAble ? !clicked : remainTime > 0)
        {
            yield return null;
            remainTime -= MTimeSystem.scaledDeltaTime;
        }

        remainTime = 0;

        clicked = false;

        if (opp2Slide != null)
        {
            // The "opp2" slide must finish before the image can fade out or the next line starts.
            yield return opp2Slide;
        }

        while (!imageOn && SpriteCV.alpha > 0)
        {
            yield return null;
            SpriteCV.alpha -= Time.deltaTime;
        }

        if (!imageOn)
            SpriteCV.alpha = 0;

    }

    IEnumerator Timer(float time)
    {
        yield return new WaitForSeconds(time);
    }

    /// <summary>
    /// dtime goes from 0 to 2 over 20 seconds, scaling the image from 1 to 1.1 and moving Downer
    /// from 300 to 1260. Upper moves from 160 to 1120 for "ed1" and "ed2", otherwise from 300 to
    /// 1260, starting from the offsets ShowText set. The last assignments snap to those end values.
    /// </summary>
    IEnumerator CanvasScaler()
    {
        float dtime = 0;

        while (dtime < 2)
        {
            yield return null;
            dtime += (Time.deltaTime / 10);
            SpriteImage.transform.localScale = Vector3.one * (1 + 0.05f * dtime);
            Downer.anchoredPosition = Vector2.down * (480 * dtime + 300);

            if (SpriteImage.sprite?.name == "ed1" || SpriteImage.sprite?.name == "ed2")
            {
                Upper.anchoredPosition = Vector2.up * (480 * dtime + 160);
            }
            else
            {
                Upper.anchoredPosition = Vector2.up * (480 * dtime + 300);
            }

        }

        SpriteImage.transform.localScale = Vector3.one * 1.1f;
        Downer.anchoredPosition = Vector2.down * 1260;


        if (SpriteImage.sprite?.name == "ed1" || SpriteImage.sprite?.name == "ed2")
        {
            Upper.anchoredPosition = Vector2.up * 1120;
        }
        else
        {
            Upper.anchoredPosition = Vector2.up * 1260;
        }
    }

    /// <summary>
    /// Moves the image from its current position to (1150, 540) in about three seconds, then snaps
    /// there.
    /// </summary>
    IEnumerator GoOpp2()
    {
        float dtime = 0;

        Vector3 original = SpriteImage.GetComponent<RectTransform>().anchoredPosition;

        while (dtime < 1)
        {
            yield return null;
            dtime += (Time.deltaTime / 3);
            SpriteImage.GetComponent<RectTransform>().anchoredPosition = Vector3.Lerp(original, new Vector3(1150, 540, 0), dtime);
        }

        SpriteImage.GetComponent<RectTransform>().anchoredPosition = new Vector3(1150, 540, 0);
    }



}
