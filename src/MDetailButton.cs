/*
 * Sizes a box collider to its rect every frame, hanging below the pivot, and returns a memo key
 * set from outside.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MDetailButton : MMapButton
{
    RectTransform rectTransform;
    BoxCollider box;
    private string memoKey;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        box = GetComponent<BoxCollider>();
    }

    private void OnEnable()
    {
        Update();
    }

    public void Update()
    {
        box.size = new Vector3(rectTransform.rect.width, rectTransform.rect.height, 1);
        // A 200×50 rect gives center (0,-25,0), so the box spans from the pivot down to -50.
        box.center = new Vector3(0, -rectTransform.rect.height / 2, 0);
    }

    public void SetDetailData(string newKey)
    {
        memoKey = newKey;
    }

    public override string GetMemoData()
    {
        return memoKey;
    }
}
