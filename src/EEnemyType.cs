/*
 * Lists enemy kinds for this assembly alone; Monkey is its only member.
 */
using UnityEngine;
internal enum EEnemyType
{
    Monkey
}
