/*
 * Keeps a global multiplier applied on top of Unity's frame time, and a coroutine that waits until
 * enough of that multiplied time has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class MTimeSystem
{
    public static bool LoadMode = false;
    public static float _forceTimescale = 1;
    /// <summary>
    /// Time.deltaTime already includes Time.timeScale, so this value carries both factors.
    /// </summary>
    public static float DoublescaledDeltaTime => Time.deltaTime * _forceTimescale;
    public static float scaledDeltaTime => Time.deltaTime;

    // 타임스케일에 곱해질 값을 세팅합니다.
    public static void SetForceTimeScale(float value)
    {
        _forceTimescale = value;
    }
    
    // 타임스케일 무력화된 시간 기다리기
    public static IEnumerator WaitForScaleTime(float second)
    {
        float currentTime = 0;

        while (currentTime < second)
        {
            currentTime += DoublescaledDeltaTime;
            yield return null;
        }
    }
}
