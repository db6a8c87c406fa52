/*
 * Declares camera animation targets, from opening and closing shots to each card slot, and camera
 * shake modes.
 */
using UnityEngine;

public enum ECameraAnimType
{
    Opening,
    Closing,
    Enemy,
    Table,
    PhyDice,
    PlayerTable,
    EnemyTable,
    LeftField,
    RightField,
    PlayerLeftCard,
    PlayerRightCard,
    EnemyLeftCard,
    EnemyRightCard,
    Idle
}
public enum ECameraShakeType
{
    Quick,
    Middle,
    Long,
    On,
    Off
}
