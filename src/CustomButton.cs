/*
 * Tracks hover and interactable state for a button driven by outside calls to SetHover and
 * Pressed, firing the matching UnityEvent; while not interactable, hover reads false and no event
 * fires.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CustomButton : MonoBehaviour
{
    private bool _hover = false;
    [SerializeField] private bool _interactable = true;

    public UnityEvent actionClick = null;
    public UnityEvent actionHover = null;
    public UnityEvent actionUnHover = null;

    public void SetHover(bool hover)
    {
        if (!_interactable)
        {
            // Clears hover so that re-enabling doesn't bring back a stale hover.
            _hover = false;
            return;
        }

        _hover = hover;
        if (hover)
        {
            actionHover?.Invoke();
        }
        else
        {
            actionUnHover?.Invoke();
        }
    }

    public bool GetHover()
    {
        if (!_interactable)
        {
            return false;
        }
        return _hover;
    }

    public bool Pressed()
    {
        if (!_interactable)
        {
            return false;
        }
        actionClick?.Invoke();
        return true;
    }

    public void SetInteractable(bool isInteractable)
    {
        // Doesn't reset _hover, so GetHover masks it while disabled.
        _interactable = isInteractable;
    }

    public bool GetInteractable()
    {
        return _interactable;
    }
}
