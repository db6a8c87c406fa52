/*
 * Lets the player pick a language from this object's children. Hovering shows an arrow over a
 * child, and clicking saves its index and refreshes every MLocalText. An underline marks the saved
 * choice, and clicking outside locks the menu and plays ZoomOut.
 */
using UnityEngine;

public class TitleLanguage : MonoBehaviour
{
    [SerializeField] private GameObject underline;
    [SerializeField] private GameObject arrow;
    [SerializeField] private Animator anim;

    private const string Korean = "Korean";
    private const string Japanese = "Japanese";
    private const string English = "English";
    private const string CN_gan = "CN_gan";
    private const string CN_bun = "CN_bun";
    private bool _mouseMode = true;
    private bool _lock = true;

    public void SetUnderline()
    {
        // Child order must match the language indices, since the same index is saved and cast to
        // MLocalText.ELocal.
        underline.transform.position = transform.GetChild(MSaver.GetInt("Language")).transform.position;
        underline.gameObject.SetActive(true);
    }
    void OnEnable()
    {
        _lock = false;
        SetUnderline();
    }

    /// <summary>
    /// Toggling each frame runs OnDisable and OnEnable, so the underline is reset every frame;
    /// _lock is kept across the toggle, so the zoom-out lock holds.
    /// </summary>
    public void Update()
    {
        bool locked = _lock;
        gameObject.SetActive(false);
        gameObject.SetActive(true);
        _lock = locked;
    }
    void Start()
    {
        underline.transform.position = transform.GetChild(MSaver.GetInt("Language", 0)).transform.position;
    }

    void OnDisable()
    {
        underline.gameObject.SetActive(false);
    }

    public void HoverButton(int index)
    {
        if (_lock) return;
        // The arrow uses the same child order as the underline.
        arrow.transform.position = transform.GetChild(index).transform.position;
        arrow.gameObject.SetActive(true);
    }

    public void UnHoverButton()
    {
        if (_lock) return;
        arrow.gameObject.SetActive(false);
    }

    public void ClickButton(int index)
    {
        if (_lock) return;
        MSaver.SaveInt("Language", index);
        MLocalText.currentLocation = (MLocalText.ELocal)index;
        // Inactive texts are included, so hidden screens also switch language.
        MLocalText[] mlts = FindObjectsByType<MLocalText>(FindObjectsInactive.Include, FindObjectsSortMode.None);
        foreach (var mlt in mlts)
        {
            mlt.Initialize();
        }

        underline.transform.position = transform.GetChild(index).transform.position;
    }

    public void ClickOutside()
    {
        if (_lock) return;
        // Locking first means further outside clicks cannot replay ZoomOut, and hovers and clicks
        // are ignored while the lock holds.
        _lock = true;
        anim.Play("ZoomOut");
    }
}
