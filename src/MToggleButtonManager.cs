/*
 * Keeps one selected toggle among childrenToggles and highlights it. Start restores the selection
 * from the index saved under key, or falls back to the default and saves its index. SelectNext and
 * SelectPrev move the selection and click it. Update first sets the shader float _SValue to 0 on
 * every child of every toggle and then to 1 on the selected toggle's children, so only the
 * selection stays highlighted.
 */
using UnityEngine;

public class MToggleButtonManager : MonoBehaviour
{
    [HideInInspector]public MToggleButton Selected;
    [SerializeField] MToggleButton defaultToggleButton;
    [SerializeField] MToggleButton[] childrenToggles;
    [SerializeField] string key;
    public void SelectNext()
    {
        // FindIndex returns -1 when Selected is not in the array, which makes SelectNext land on
        // index 0. Past the last entry it wraps: with 3 toggles, index 2 becomes 3 and then 0.
        int index = System.Array.FindIndex(childrenToggles, x => x == Selected);
        index++;
        index = index > childrenToggles.Length - 1 ? 0 : index;
        Selected = childrenToggles[index];
        Selected.Click();
    }
    public void SelectPrev()
    {
        int index = System.Array.FindIndex(childrenToggles, x => x == Selected);
        index--;
        // SelectPrev does not wrap: from index 0 it stays on the first toggle.
        index = index < 0 ? 0 : index;
        Selected = childrenToggles[index];
        Selected.Click();
    }
    public void Start()
    {
        Selected = defaultToggleButton;
        // -1 means nothing is saved; a saved value is used directly as an array index, so it must
        // be below childrenToggles.Length.
        int savedSelectedIndex = MSaver.GetInt(key, -1);
        if(savedSelectedIndex != -1)
        {
            Selected = childrenToggles[savedSelectedIndex];
            Selected.ClickWithoutSound();
            return;
        }
        Selected.ClickWithoutSound();
        // If the default toggle is not in childrenToggles, no index is saved and Start repeats
        // this path next time.
        for (int i = 0; i < childrenToggles.Length; i++)
        {
            if (childrenToggles[i] == Selected)
            {
                MSaver.SaveInt(key, i);
            }
        }
    }
    public void Resetting()
    {
        // Unlike Start, Resetting neither clicks the toggle nor saves anything.
        Selected = defaultToggleButton;
        int savedSelectedIndex = MSaver.GetInt(key, -1);
        if (savedSelectedIndex != -1)
        {
            Selected = childrenToggles[savedSelectedIndex];
        }
    }
    public void Update()
    {
        foreach (var toggle in childrenToggles)
        {
            foreach (var c in toggle.transform.GetComponentsInChildren<Transform>(true))
            {
                if (c.TryGetComponent<UnityEngine.UI.Image>(out var image))
                {
                    // HasFloat guards each write, so only materials whose shader exposes _SValue
                    // are changed.
                    if (image.material?.HasFloat("_SValue") == true)
                        image.material?.SetFloat("_SValue", 0);
                }
                if (c.TryGetComponent<MLocalText>(out var text))
                {
                    if (text.fontMaterial?.HasFloat("_SValue") == true)
                        text.fontMaterial?.SetFloat("_SValue", 0);
                }
                if (c.TryGetComponent<Renderer>(out var rend))
                {
                    if (rend.material?.HasFloat("_SValue") == true)
                        rend.material?.SetFloat("_SValue", 0);
                }
            }
        }
        foreach (var c in Selected.transform.GetComponentsInChildren<Transform>(true))
        {
            if(c.TryGetComponent<UnityEngine.UI.Image>(out var image))
            {
                if (image.material?.HasFloat("_SValue") == true)
                    image.material?.SetFloat("_SValue",1);
            }
            if(c.TryGetComponent<MLocalText>(out var text))
            {
                if (text.fontMaterial?.HasFloat("_SValue") == true)
                    text.fontMaterial?.SetFloat("_SValue", 1);
            }
            
            if(c.TryGetComponent<Renderer>(out var rend))
            {
                if (rend.material?.HasFloat("_SValue") == true)
                    rend.material?.SetFloat("_SValue",1);
            }
        }
    }
}
