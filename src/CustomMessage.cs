using UnityEngine;

/// <summary>
/// Base payload sent from the publisher to its listeners; RawMessage may be null.
/// </summary>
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

/// <summary>
/// Carries a pair of integers for the player and the enemy; the raw message is always null.
/// </summary>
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

    public IntVersusMessage(int mine, int enemy) : base(null)
    {
        _mine = mine;
        _enemy = enemy;
    }
}

/// <summary>
/// Carries the field slot and character that an event concerns, together with a text message.
/// </summary>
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
