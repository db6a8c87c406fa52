/*
 * Runs coroutines one after another in a separate queue for each runner key, so work submitted for
 * the same MonoBehaviour runs in sequence while different runners proceed side by side.
 * SetCoroutineQueue adds work to the runner's queue and starts a CoroutineQueue loop when none is
 * active. The loop clears its own entry once the queue empties. StopCoroutineQueue halts the loop
 * and the current coroutine and drops any pending ones.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MIngameCoroutineManager : MonoBehaviour
{
    public static MIngameCoroutineManager instance;
    
    /// <summary>
    /// The runner is only a key; the coroutines are started on this manager, so their lifetime
    /// follows the manager rather than the runner.
    /// </summary>
    Dictionary<MonoBehaviour, Queue<IEnumerator>> coroutineQueue = new Dictionary<MonoBehaviour, Queue<IEnumerator>>();
    Dictionary<MonoBehaviour, Coroutine> queueLoop = new Dictionary<MonoBehaviour, Coroutine>();
    Dictionary<MonoBehaviour, Coroutine> runningCoroutine = new Dictionary<MonoBehaviour, Coroutine>();
    void Awake()
    {
        instance = this;
    }

    public void StopCoroutineQueue(MonoBehaviour runner)
    {
        // A runner with no active loop has nothing to stop, so the call does nothing.
        if (queueLoop.ContainsKey(runner) && queueLoop[runner] != null)
        {
            StopCoroutine(queueLoop[runner]);

            if (runningCoroutine[runner] != null)
            {
                StopCoroutine(runningCoroutine[runner]);
            }

            runningCoroutine[runner] = null;
            queueLoop[runner] = null;
            coroutineQueue[runner].Clear();
        }
    }

    public void SetCoroutineQueue(MonoBehaviour runner, IEnumerator coroutine)
    {
        if(!coroutineQueue.ContainsKey(runner))
        {
            coroutineQueue[runner] = new Queue<IEnumerator>();
        }

        coroutineQueue[runner].Enqueue(coroutine);
        if(!queueLoop.ContainsKey(runner) || queueLoop[runner] == null)
        {
            // Creates the runningCoroutine entry before the loop starts, so StopCoroutineQueue can
            // index it for any runner that has a loop.
            runningCoroutine[runner] = null;
            queueLoop[runner] = StartCoroutine(CoroutineQueue(runner));
        }
    }

    IEnumerator CoroutineQueue(MonoBehaviour runner)
    {
        while (coroutineQueue[runner].Count > 0)
        {
            runningCoroutine[runner] = StartCoroutine(coroutineQueue[runner].Dequeue());
            // Yielding on the started coroutine waits for it to finish, which keeps the queue
            // sequential; items enqueued in the meantime are picked up by this same loop.
            yield return runningCoroutine[runner];
            runningCoroutine[runner] = null;
        }

        // Marks the loop as ended so that the next SetCoroutineQueue call starts a new one.
        queueLoop[runner] = null;
    }
}
