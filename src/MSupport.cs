/*
 * Generic helpers for picking a random list item, shuffling a list in place or as a copy, and
 * running a callback after a delay as a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public static class MSupport
{
    public static T GetRandomObjectByList<T>(this List<T> list)
    {
        // Integer Random.Range excludes its upper bound, so index falls in 0 to Count - 1.
        int index = UnityEngine.Random.Range(0, list.Count);

        return list[index];
    }

    public static List<T> ShuffleList<T>(this List<T> list, int swapCount = 20, bool copy = true)
    {
        if (copy)
        {
            list = new List<T>(list);
        }

        for (int i = 0; i < swapCount; i++)
        {
            int index1 = UnityEngine.Random.Range(0, list.Count);
            // The offset of 1 to Count - 1 makes index2 differ from index1; with Count 5, index1 3
            // and offset 4, index2 is 2.
            int index2 = (index1 + UnityEngine.Random.Range(1, list.Count)) % list.Count;
            (list[index1], list[index2]) = (list[index2], list[index1]);
        }

        return list;
    }

    public static IEnumerator InvokeDelay(UnityAction action, float time)
    {
        // WaitForSeconds counts scaled time, and the enumerator must be run with StartCoroutine.
        yield return new WaitForSeconds(time);
        action?.Invoke();
    }
}
