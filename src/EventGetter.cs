/*
 * Base component that registers itself with the assigned MPublisher in Awake and unregisters in
 * OnDestroy; Call does nothing unless a subclass overrides it. Without a publisher it logs an
 * error and skips that step.
 */
using UnityEngine;

public abstract class EventGetter : MonoBehaviour, IEventGetter
{
    [SerializeField]
    protected MPublisher publisher;

    public void Awake()
    {
        if (publisher == null)
        {
            Debug.LogError("publisher is not found");
            return;
        }
        publisher.AddEventGetter(this);
    }

    public virtual void Call(CustomMessage message) { }

    public void OnDestroy()
    {
        if (publisher == null)
        {
            Debug.LogError("publisher is not found");
            return;
        }
        publisher.RemoveEventGetter(this);
    }
}
