/*
 * Drives a dialogue box whose back plate is the CanvasGroup on the same object and whose line is
 * shown by a child MLocalText. Update turns presses into a one-frame clicked flag that the
 * coroutines poll to skip fades, the typewriter and the final wait. ShowText fades the plate in,
 * shows the text, swaps the sprite and waits. CloseBackPlate fades the plate out and marks the box
 * hidden.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.SceneManagement;

public class MToastText : MonoBehaviour
{
    protected CanvasGroup backPlate;
    protected MLocalText localText;

    [SerializeField]
    protected CanvasGroup SpriteCV;
    [SerializeField]
    protected Image SpriteImage;

    protected bool isOn;

    protected bool clicked;
    protected bool forceClicked;
    [SerializeField]
    protected bool isClickAble = true;

    // 숨겨진 상태
    protected bool isHide = true;

    public void Awake()
    {
        backPlate = GetComponent<CanvasGroup>();
        localText = GetComponentInChildren<MLocalText>();

        backPlate.alpha = 0;
    }

    private void Update()
    {
        // clicked is rebuilt every frame, so it is true only on the frame of a press, and only
        // while MSettingApplier.opened is false and MSettingApplier.timeScale is above 0.4.
        if (!MSettingApplier.opened && (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.E)) && MSettingApplier.timeScale > 0.4f)
        {
            clicked = true;


        }
        else
        {
            clicked = false;
        }
        // A SetForceClick request counts as one click on the next Update and is then cleared.
        if (forceClicked)
        {
            clicked = true;
            forceClicked = false;
        }
        if (localText.fontMaterial.HasFloat("_UTime"))
        {
            localText.fontMaterial.SetFloat("_UTime", MTimeSystem.scaledDeltaTime);
        }
    }

    protected string[] outstring = new string[5];

    public virtual IEnumerator ShowText(string text, float time, Sprite spr, bool imageOn = false, bool soundtalk = false)
    {
        isHide = false;
        localText.SetTextWithText("");

        while (backPlate.alpha < 1 && !clicked)
        {
            yield return null;
            backPlate.alpha += MTimeSystem.scaledDeltaTime * 2;
        }

        backPlate.alpha = 1;

        if (soundtalk)
        {
            MSoundManager.Instance.PlaySFX("Talk_1");
        }

        localText.SetTextWithText(text);
        isOn = true;

        while (!clicked && localText.GetComponent<Febucci.UI.TypewriterByCharacter>()?.isShowingText == true)
        {
            yield return null;
        }

        localText.GetComponent<Febucci.UI.TypewriterByCharacter>()?.SkipTypewriter();


        // The old sprite fades out only when a different sprite is requested. A matching sprite
        // stays as it is.
        while (SpriteImage.sprite != spr && SpriteCV.alpha > 0)
        {
            yield return null;
            SpriteCV.alpha -= Time.deltaTime;
        }

        SpriteImage.sprite = spr;
        SpriteImage.SetNativeSize();

        while (imageOn && SpriteCV.alpha < 1)
        {
            yield return null;
            SpriteCV.alpha += Time.deltaTime;
        }

        if (imageOn)
            SpriteCV.alpha = 1;

        while (!imageOn && SpriteCV.alpha > 0)
        {
            yield return null;
            SpriteCV.alpha -= Time.deltaTime;
        }

        if (!imageOn)
            SpriteCV.alpha = 0;

        // Clears a click that ended the typewriter wait. Without this, when no fade yielded, the
        // same click could also end the final wait in the same frame.
        clicked = false;

        float remainTime = time;
        // With isClickAble set, the box waits for a click and ignores time. Otherwise it counts
        // time down in scaled seconds.
        while (isClickAble ? !clicked : remainTime > 0)
        {
            yield return null;
            remainTime -= MTimeSystem.scaledDeltaTime;
        }

        remainTime = 0;

        clicked = false;
    }

    public IEnumerator CloseBackPlate()
    {
        isOn = false;
        clicked = false;
        while (backPlate.alpha > 0 && !clicked)
        {
            yield return null;
            backPlate.alpha -= MTimeSystem.scaledDeltaTime * 2;
        }
        clicked = false;
        backPlate.alpha = 0;
        // Set only after the fade, so IsHide turns true once the plate is gone or a click cut the
        // fade short.
        isHide = true;
    }

    public void SetForceClick()
    {
        forceClicked = true;
    }

    public bool IsHide()
    {
        return isHide;
    }

    public bool IsOn()
    {
        return isOn;
    }
}
