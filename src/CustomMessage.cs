/*
 * Message payloads passed to event getters: the base carries an optional raw string, and the
 * subclasses add a pair of integers or a field slot with a character. The enums name conversation
 * triggers, HUD kinds, match phases and staff items.
 */
using UnityEngine;

public class CustomMessage
{
    private string _rawMessage;
    public string RawMessage
    {
        get
        {
            return _rawMessage;
        }
    }

    public CustomMessage(string rawMessage)
    {
        _rawMessage = rawMessage;
    }
}

public class IntVersusMessage : CustomMessage
{
    private int _mine;
    private int _enemy;

    public int Mine
    {
        get
        {
            return _mine;
        }
    }

    public int Enemy
    {
        get
        {
            return _enemy;
        }
    }

    /// <summary>
    /// No raw string is kept; the two values are read only through Mine and Enemy.
    /// </summary>
    public IntVersusMessage(int mine, int enemy) : base(null)
    {
        _mine = mine;
        _enemy = enemy;
    }
}

public class FieldSlotMessage : CustomMessage
{
    private MFieldSlot _slot;
    private MCharacter _character;

    public MFieldSlot Slot
    {
        get
        {
            return _slot;
        }
    }

    public MCharacter Character
    {
        get
        {
            return _character;
        }
    }
    public FieldSlotMessage(MFieldSlot slot, MCharacter character, string message) : base(message)
    {
        _slot = slot;
        _character = character;
    }

}
/// <summary>
/// Members up to Round3SecondLose take the implicit values 0 to 49, and later ones are explicit:
/// 100, 200, 300, then 400 to 415. Unity stores serialized enum fields as their number, so
/// inserting a member early renumbers the implicit ones and changes what saved fields refer to.
/// </summary>
[System.Serializable]
public enum EConvType
{
    StartConv,
    GameWin,
    GameLose,
    Round1Win,
    Round2Win,
    Round3Win,
    Round1Lose,
    Round2Lose,
    Round3Lose,
    SeeTheMana,
    Round1_8,
    Round1_2,
    Round1_1,
    Round2_8,
    Round2_2,
    Round2_1,
    Round3_8,
    Round3_2,
    Round3_1,
    SetWin1,
    SetWin2,
    SetWin3,
    AfterRound1,
    AfterRound2,
    AfterRound3,
    GameOver1,
    GameOver2,
    GameOver3,
    RealizeSkill,
    RealizeSkill2,
    Set3Over,
    WhyReverse,
    OnlyMonkey1,
    OnlyMonkey2,
    CardDiffCheck,
    KnowBut,
    Expose,
    DiceCrowTaken,
    DiceCrowTakenRealized,
    UseSkill,
    EndConv,
    SelectSameCard,
    WhySix,
    OneWinSix,
    Round1WinBridge,
    Round2WinBridge,
    Round3WinBridge,
    Round1SecondLose,
    Round2SecondLose,
    Round3SecondLose,
    TouchMask=100,
    TouchEnemy=200,
    TouchSculpture=300,
    TouchFrame=400,
    FreeTalk=401,
    ReasoningLose=402,
    Set1ReasoningLose=403,
    Detection=404,
    UseGlove=405,
    Deprecated=406,
    AfterSet2=407,
    AfterSet4=408,
    AfterSet6=409,
    AfterSet8=410,
    CheckErase=411,
    GoodEnd=412,
    BadEnd=413,
    Surrender=414,
    End=415
}

public enum EHUDType
{
    Wave,
    Round,
    Choice,
    Dice
}
[System.Serializable]
public enum EPhase
{
    /// <summary>
    /// Values follow declaration order from 0, so reordering changes serialized values.
    /// </summary>
    RoundStanby,
    SetStanby,
    CardSelect,
    StartCardSelect,
    EndCardSelect,
    CardChange,
    Open1stCard,
    Open2ndCard,
    SetOver,
    RoundOver,
    GameOver
}

public enum EStaff
{
    /// <summary>
    /// None is the last member, with value 6.
    /// </summary>
    Clock,Compass,Glass,Poster,Ring,Glove,None
}
