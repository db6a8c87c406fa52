/*
 * Acts as a singleton hub for the sub-interface. It opens and closes the info book and the memo
 * panel, and shows a toast menu of up to three options next to a clicked world object. Messages
 * received through Call become coroutines started by method name on this object. Opening the info
 * book sets MSettingApplier.timeScale to 0, and CloseUI sets it back to 1, hides the toast and may
 * start a talker conversation.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

public class MSubUI : EventGetter
{
    [SerializeField]
    private GameObject buttonRoot;
    [SerializeField]
    private RectTransform memoRoot;
    [SerializeField]
    private MBook infoUI;
    [SerializeField]
    private MBook2 infoUI2;
    [SerializeField]
    private MMemoButton memoUI;
    [SerializeField]
    private MTalker talker;
    /// <summary>
    /// Canvas world camera, used both to project the clicked object to the screen and to map that
    /// point into buttonRootParent.
    /// </summary>
    private Camera uiCamera;
    private RectTransform buttonRootParent;



    [SerializeField]
    private MSubUIToastButton firstButton;
    [SerializeField]
    private MSubUIToastButton secondButton;
    [SerializeField]
    private MSubUIToastButton thirdButton;

    public static MSubUI Instance;

    public void Awake()
    {
        // A new instance destroys the earlier MSubUI component, not its GameObject, and takes over
        // Instance.
        if (Instance != null)
        {
            Destroy(Instance);
        }

        Instance = this;
        base.Awake();
        this.buttonRootParent = this.buttonRoot.transform.parent.GetComponent<RectTransform>();
        uiCamera = GetComponent<Canvas>().worldCamera;
    }

    public override void Call(CustomMessage message)
    {
        FieldSlotMessage convertedMessage = message as FieldSlotMessage;
        // Every incoming message first hides the toast menu.
        this.buttonRoot.SetActive(false);

        // A FieldSlotMessage starts its coroutine with a (Slot, Character) tuple as the single
        // argument.
        if (convertedMessage?.RawMessage != null)
        {
            StartCoroutine(convertedMessage.RawMessage, (convertedMessage.Slot, convertedMessage.Character));
            return;
        }

        if (message == null || message.RawMessage == null)
        {
            return;
        }
        // Only non-public instance methods of MSubUI pass this check; unknown or public names are
        // ignored rather than passed to StartCoroutine.
        if (typeof(MSubUI).GetMethod(message.RawMessage, BindingFlags.Instance | BindingFlags.NonPublic) is null)
        {
            return;
        }
        StartCoroutine(message.RawMessage);
    }

    public void OpenInfoUI()
    {
        MSettingApplier.timeScale = 0f;
        // infoUI takes priority; infoUI2 is used only when infoUI is not assigned.
        if (infoUI != null)
        {
            infoUI.gameObject.SetActive(true);
        }
        else
        {
            infoUI2.gameObject.SetActive(true);
        }

        MSoundManager.Instance.PlaySFX("Page", 1f);
    }

    public void CloseUI()
    {
        MSettingApplier.timeScale = 1f;
        if (infoUI != null)
        {
            infoUI.gameObject.SetActive(false);
        }
        else
        {
            infoUI2.gameObject.SetActive(false);
        }
        CloseToastUI();
        MSoundManager.Instance.PlaySFX("Page", 1f);
        // The CheckErase talk runs as a coroutine on the talker's object, and the flag is cleared
        // first so it plays once.
        if (memoUI.Checkminus && talker != null)
        {
            memoUI.Checkminus = false;
            talker.StartCoroutine(talker.Talk(EConvType.CheckErase));
        }
    }

    public void OpenMemo(MMapButton button)
    {
        MSoundManager.Instance.PlaySFX("View_2", 1f);
        memoUI.SetColliderAble(true);
        memoUI.MemoEnable(button);
    }

    public string GetMemo(MMapButton button)
    {
        return this.memoUI.GetMemo(button);
    }

    public void CloseMemo()
    {
        memoUI.MemoDisable();
    }

    public void OpenToastUI(MVirtualButton clickableObj)
    {
        MSoundManager.Instance.PlaySFX("Click", 1f);
        // An option counts as present only when its name is non-empty; a missing option leaves its
        // button hidden.
        bool hasKeyFirst = !string.IsNullOrEmpty(clickableObj.FirstOptionName());
        bool hasKeySecond = !string.IsNullOrEmpty(clickableObj.SecondOptionName());
        bool hasKeyThird = !string.IsNullOrEmpty(clickableObj.ThirdOptionName());

        if (hasKeyFirst)
        {
            // SetClickAction replaces any handler left by an earlier object, then closing and the
            // click sound are appended, so the option runs before the menu hides.
            this.firstButton.SetClickAction(clickableObj.FirstOption);
            this.firstButton.AddClickAction(this.CloseToastUI);
            this.firstButton.AddClickAction(() => { MSoundManager.Instance.PlaySFX("Click", 1f); });
            this.firstButton.SetText(clickableObj.FirstOptionName(),clickableObj.OptionPivot());
        }

        if (hasKeySecond)
        {
            this.secondButton.SetClickAction(clickableObj.SecondOption);
            this.secondButton.AddClickAction(this.CloseToastUI);
            this.secondButton.AddClickAction(() => { MSoundManager.Instance.PlaySFX("Click", 1f); });
            this.secondButton.SetText(clickableObj.SecondOptionName(),clickableObj.OptionPivot());
        }

        if (hasKeyThird)
        {
            this.thirdButton.SetClickAction(clickableObj.ThirdOption);
            this.thirdButton.AddClickAction(this.CloseToastUI);
            this.thirdButton.AddClickAction(() => { MSoundManager.Instance.PlaySFX("Click", 1f); });
            this.thirdButton.SetText(clickableObj.ThirdOptionName(),clickableObj.OptionPivot());
        }

        this.firstButton.gameObject.SetActive(hasKeyFirst);
        this.secondButton.gameObject.SetActive(hasKeySecond);
        this.thirdButton.gameObject.SetActive(hasKeyThird);

        // The clicked object's world position goes to screen space and then into
        // buttonRootParent's local space, which places the menu over the object.
        var screenPos = uiCamera.WorldToScreenPoint(clickableObj.transform.position);

        RectTransformUtility.ScreenPointToLocalPointInRectangle(this.buttonRootParent, screenPos, uiCamera, out var localPos);

        this.buttonRoot.transform.localPosition =  localPos;
        this.buttonRoot.SetActive(true);

        // The off-and-on toggle reruns each toast button's OnEnable, which hides its text and
        // resets its layout pass.
        this.buttonRoot.SetActive(false);
        this.buttonRoot.SetActive(true);

    }

    private void CloseToastUI()
    {
        this.buttonRoot.SetActive(false);
    }
}
