/*
 * Shows a toast menu option that sizes itself to its localized text. After a camera renders, it
 * reads the text's measured size, offsets itself against xPivot and fits its collider to the text.
 * It then shows the text and enables clicking on the next Update.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class MSubUIToastButton : MVirtualButton
{
    [SerializeField]
    private MLocalText text;
    [SerializeField]
    private BoxCollider box;
    private float xPivot = 60f;
    /// <summary>
    /// Layout state: 0 is waiting for a render, 1 is measured, 2 is shown and clickable.
    /// </summary>
    private int Dirty = 0;

    private void OnEnable()
    {
        RenderPipelineManager.endCameraRendering += Rendering;

        this.Dirty = 0;

        var color = this.text.color;
        color.a = 0;
        this.text.color = color;

        this.box.enabled = false;
    }

    private void OnDisable()
    {
        RenderPipelineManager.endCameraRendering -= Rendering;
    }

    private void Rendering(ScriptableRenderContext context, Camera camera)
    {
        // endCameraRendering fires for every camera, so this check limits the measurement to one
        // pass.
        if(this.Dirty < 1)
        {
            var textSize = this.text.rectTransform.sizeDelta;
            var rect = this.GetComponent<RectTransform>().anchoredPosition;
            // For example, xPivot 60 with a text width of 100 gives x = -(60 - 100) / 2 = 20.
            rect.x = -(this.xPivot - textSize.x) / 2;
            this.GetComponent<RectTransform>().anchoredPosition = rect;
            this.box.size = new Vector3(textSize.x, textSize.y, this.box.size.z);
            this.Dirty++;
        }
    }

    public void SetText(string key, float pivot = 60f)
    {
        this.text.SetTextWithKey(key);
        this.xPivot = pivot;
        // A new key resets the state so the next render measures the new text.
        this.Dirty = 0;
    }

    public void Update()
    {
        if(this.Dirty == 0)
        {
            var color = this.text.color;
            color.a = 0;
            this.text.color = color;
        }
        else if(this.Dirty == 1)
        {
            var color = this.text.color;
            color.a = 1;
            this.text.color = color;
            box.enabled = true;
            ++this.Dirty;
        }
    }
}
