/*
 * Holds serializable groups of UI references for the wave, round, choice and dice HUD panels, each
 * built on a root object and CanvasGroup. It also defines a message object whose three
 * constructors each fill a different set of fields.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
class HudUI
{
    public GameObject root;
    public CanvasGroup group;
}

[Serializable]
class WaveHudUI : HudUI
{
    public MLocalText mainText;
    public MLocalText subText;
}

[Serializable]
class RoundHudUI : HudUI
{
    public Sprite[] sprites;
    public Image roundImage;
    public MLocalText subText;
}

[Serializable]
class ChoiceHudUI : HudUI
{
    public MLocalText mainText;
    public MLocalText subText;
}

[Serializable]
class DiceHudUI : HudUI
{
    public MLocalText mainText;
    public MLocalText subText;
    public CanvasGroup playerGroup;
    public CanvasGroup enemyGroup;
    public Image enemyImage;
    public Sprite[] enemySprites;
}

public class HudUIMessageData
{
    public string mainMessage { get; set; }
    public string subMessage { get; set; }
    public int roundMessage { get; set; }
    public int stageMessage { get; set; }
    public MCharacter winnerMessage { get; set; }
    /// <summary>
    /// Each constructor defaults this display time to 2.3 seconds.
    /// </summary>
    public float time { get; set; }

    public HudUIMessageData(string mainMessage = "", string subMessage = "", float time = 2.3f)
    {
        this.mainMessage = mainMessage;
        this.subMessage = subMessage;
        this.time = time;
    }

    /// <summary>
    /// The winner form always sets subMessage to the fixed key "DiceRoll_Sub_Result" and leaves
    /// roundMessage at 0.
    /// </summary>
    public HudUIMessageData(MCharacter winnerMessage, string mainMessage = "", int stageMessage = 0, float time = 2.3f)
    {
        this.winnerMessage = winnerMessage;
        this.mainMessage = mainMessage;
        this.subMessage = "DiceRoll_Sub_Result";
        this.stageMessage = stageMessage;
        this.time = time;
    }

    /// <summary>
    /// The round form leaves mainMessage null rather than "", unlike the first constructor.
    /// </summary>
    public HudUIMessageData(int roundMessage, string subMessage = "", float time = 2.3f)
    {
        this.roundMessage = roundMessage;
        this.subMessage = subMessage;
        this.time = time;
    }
}
