/*
 * Shows HUD banners one at a time. Callers run EnQueueMessage as a coroutine: it queues the
 * message, waits while isShowMessage is set, then runs OpenHudUI. OpenHudUI takes the oldest
 * queued message, hides every panel, fills the panel for that message's type through SetHudUIData,
 * fades it in, holds it for the message's time and fades it out. Start must fill uiRoot before any
 * message arrives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MHudUI : MonoBehaviour
{
    EHUDType uiType;
    /// <summary>
    /// Pending messages in arrival order, each paired with the panel type that should display it;
    /// every OpenHudUI run takes the oldest.
    /// </summary>
    Queue<(EHUDType, HudUIMessageData)> hudMessageQ = new Queue<(EHUDType, HudUIMessageData)>();
    Dictionary<EHUDType, HudUI> uiRoot = new Dictionary<EHUDType, HudUI>();
    [SerializeField]
    WaveHudUI waveRoot;
    [SerializeField]
    RoundHudUI roundRoot;
    [SerializeField]
    ChoiceHudUI choiceRoot;
    [SerializeField]
    DiceHudUI diceRoot;
    [SerializeField]
    float fadeSpeed;

    /// <summary>
    /// Set from the start of OpenHudUI until its fade-out ends; EnQueueMessage waits on it so that
    /// panels do not overlap.
    /// </summary>
    bool isShowMessage;

    void Start()
    {
        // A type with no entry here makes every uiRoot lookup for it throw KeyNotFoundException.
        uiRoot[EHUDType.Wave] = waveRoot;
        uiRoot[EHUDType.Round] = roundRoot;
        uiRoot[EHUDType.Choice] = choiceRoot;
        uiRoot[EHUDType.Dice] = diceRoot;
    }

    public IEnumerator EnQueueMessage(EHUDType type, HudUIMessageData message)
    {
        // A null message is dropped, so nothing is queued and no panel opens.
        if (message == null)
        {
            yield break;
        }

        hudMessageQ.Enqueue((type, message));

        if (isShowMessage)
        {
            yield return new WaitUntil(() => !isShowMessage);
        }

        yield return StartCoroutine(OpenHudUI());
    }

    void SetHudUIData(EHUDType type, HudUIMessageData message)
    {
        string mainString = MSaver.GetKey(message.mainMessage);
        string subString = MSaver.GetKey(message.subMessage);

        // The branch is chosen by pattern matching on the stored panel's class, so the panel
        // object decides which fields are filled.
        if (uiRoot[type] is WaveHudUI wave)
        {
            wave.mainText.SetTextWithText(mainString);
            wave.subText.SetTextWithText(subString);
        }
        else if (uiRoot[type] is RoundHudUI round && message.roundMessage > 0)
        {
            // roundMessage picks one of three sprites: 1 gives index 0, 2 gives 1, and 3 or more
            // all give 2. A value of 0 or below skips this branch, and no later branch matches a
            // RoundHudUI, so the panel keeps its previous contents.
            round.roundImage.sprite = round.sprites[Mathf.Min(message.roundMessage - 1, 2)];
            round.subText.SetTextWithText(subString);
        }
        else if (uiRoot[type] is ChoiceHudUI choice)
        {
            choice.mainText.SetTextWithText(mainString);
            choice.subText.SetTextWithText(subString);
        }
        else if (uiRoot[type] is DiceHudUI dice)
        {
            dice.mainText.SetTextWithText(mainString);
            dice.subText.SetTextWithText(subString);
            dice.enemyImage.sprite = dice.enemySprites[message.stageMessage];

            // The winner's side goes to full alpha and the other side is dimmed to 0.6. A winner
            // that is neither MPlayer nor MEnemy, null included, dims both sides.
            if (message.winnerMessage as MPlayer != null)
            {
                dice.playerGroup.alpha = 1;
                dice.enemyGroup.alpha = 0.6f;
            }
            else if (message.winnerMessage as MEnemy != null)
            {
                dice.playerGroup.alpha = 0.6f;
                dice.enemyGroup.alpha = 1;
            }
            else
            {
                dice.playerGroup.alpha = 0.6f;
                dice.enemyGroup.alpha = 0.6f;
            }
        }
    }

    IEnumerator OpenHudUI()
    {
        isShowMessage = true;
        var qData = hudMessageQ.Dequeue();

        // Every panel is hidden first so that only the chosen one is visible.
        foreach (var item in uiRoot.Values)
        {
            item.root.gameObject.SetActive(false);
        }

        uiType = qData.Item1;

        SetHudUIData(uiType, qData.Item2);
        uiRoot[uiType].root.SetActive(true);

        // Alpha rises by scaledDeltaTime times fadeSpeed each frame. With fadeSpeed 2 at 60 frames
        // per second, a full fade takes about 30 frames, or half a second.
        while (uiRoot[uiType].group.alpha < 1)
        {
            uiRoot[uiType].group.alpha += MTimeSystem.scaledDeltaTime * fadeSpeed;
            yield return null;
        }

        // The panel stays fully visible for the message's time in seconds, measured in Unity's
        // scaled time.
        yield return new WaitForSeconds(qData.Item2.time);

        while (uiRoot[uiType].group.alpha > 0)
        {
            uiRoot[uiType].group.alpha -= MTimeSystem.scaledDeltaTime * fadeSpeed;
            yield return null;
        }

        // The flag is cleared only after the fade-out, which lets the next waiting EnQueueMessage
        // proceed.
        isShowMessage = false;
    }
}
