/*
 * Keeps a list of event getters with no null or duplicate entries, and passes each message to
 * every getter in the order they were added.
 */
using System.Collections.Generic;
using UnityEngine;

public class MPublisher : MonoBehaviour
{
    #region 01_EventGetters
    protected List<IEventGetter> eventGetters = new List<IEventGetter>();
    public void AddEventGetter(IEventGetter getter)
    {
        if (getter == null)
            return;

        if (eventGetters.Contains(getter))
            return;

        eventGetters.Add(getter);
    }

    public void RemoveEventGetter(IEventGetter getter)
    {
        if (!eventGetters.Contains(getter))
            return;

        eventGetters.Remove(getter);
    }
    #endregion 01_EventGetters

    public void CallEvent(string _message)
    {
        // A string is wrapped in a new CustomMessage for each getter. A getter must not add or
        // remove getters while handling a message, or the foreach throws.
        foreach (var getter in eventGetters)
            getter.Call(new CustomMessage(_message));
    }
    public void CallEvent(CustomMessage _message)
    {
        foreach (var getter in eventGetters)
            getter.Call(_message);
    }
}
