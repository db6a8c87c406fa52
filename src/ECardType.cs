/*
 * Three card kinds numbered 0 to 2, with Unknown fixed apart at 999.
 */
using UnityEngine;

public enum ECardType
{
    Plant,
    Herbivore,
    Carnivore,
    Unknown=999
}
