/*
 * A book page with a bookmark hover marker. The marker toggles with the page, and unhover hides it
 * only while the page is inactive.
 */
using UnityEngine;

public class Page : MonoBehaviour
{
    [SerializeField]
    private int pageIdx;

    [SerializeField]
    private GameObject hoverObj;
    public void HoverBookMark()
    {
        hoverObj.SetActive(true);
    }

    public void UnhoverBookMark()
    {
        if (gameObject.activeSelf)
            return;

        hoverObj.SetActive(false);
    }

    public void SetActivePage(bool active)
    {
        this.gameObject.SetActive(active);
        this.hoverObj.SetActive(active);
    }

    public int GetPageIdx()
    {
        return pageIdx;
    }
}
