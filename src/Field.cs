/*
 * ShowIcons forwards visibility to the first two slots only, so slot needs at least two entries.
 */
using UnityEngine;

public class Field : MonoBehaviour
{
    [SerializeField] FieldSlot[] slot;
    [SerializeField] IngameHand hand;
    [SerializeField] Material mat;
    [HideInInspector]public FieldSlot pressed;
    public void ShowIcons(bool isVisible)
    {
        slot[0].ShowIcon(isVisible);
        slot[1].ShowIcon(isVisible);
    }
}
