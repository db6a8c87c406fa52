/*
 * Holds a character's dice. _dices is the live list, and _basicDices is a pool in which dice of
 * type Null are free. Insert takes the first free pool die, gives it the type and adds it. Renew
 * empties the live list and frees the whole pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class MPocket : MonoBehaviour
{
    [SerializeField]
    private List<MDice> _dices;
    [SerializeField]
    private List<MDice> _basicDices;
    public void Insert(MDice.EDiceType diceType)
    {
        // Needs a free die; Find gives null once every pool die has a type.
        MDice dice = _basicDices.Find(x => x.Type == MDice.EDiceType.Null);
        dice.SetType(diceType);
        _dices.Add(dice);

    }
    
    public void Renew()
    {
        _dices.Clear();
        foreach (var dice in _basicDices)
        {
            dice.SetType(MDice.EDiceType.Null);
        }
    }
    
    public List<MDice> GetSpecialDices()
    {
        return _dices.FindAll(x => x.Type != MDice.EDiceType.Null && x.Type != MDice.EDiceType.Basic);
    }

    public List<MDice> GetNormalDices()
    {
        return _dices.FindAll(x => x.Type == MDice.EDiceType.Basic);
    }

    public List<MDice> GetAllDices()
    {
        return _dices;
    }

    public int GetDiceCount()
    {
        // Dice of type Null are not counted.
        return GetSpecialDices().Count + GetNormalDices().Count;
    }

    public bool IsFull()
    {
        // Full at exactly 10 entries in the live list, whatever their types.
        return _dices.Count == 10;
    }

    public void AddDice(MDice dice)
    {
        if (dice == null)
        {
            return;
        }

       
            _dices.Add(dice);
        
    }

    public bool Remove(MDice dice)
    {
        if (!_dices.Contains(dice))
        {
            return false;
        }

        _dices.Remove(dice);
        return true;
    }
}
