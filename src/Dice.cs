/*
 * Rolls a six-sided die; int Random.Range excludes 7, giving 1 to 6.
 */
using UnityEngine;

public class Dice : MonoBehaviour
{
    public int Roll()
    {
        return Random.Range(1, 7);
    }
}
