/*
 * A scene button driven by raycast observers. Hover, UnHover, Push and UnPush set the shader
 * floats _Value and _PValue to 1 or 0 on every Image, MLocalText and Renderer material under it,
 * then invoke the matching UnityEvent. Hover, Push and Click first check the game's current phase:
 * a phase listed in disablePhases suppresses them. The first enablePhases entry for that phase
 * replaces the default event when it has persistent listeners. Awake gives each child graphic its
 * own material copy so the float changes affect only this button. Options are read by index from
 * the list under currentOptionKey.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MVirtualButton : MonoBehaviour
{
    /// <summary>
    /// Default events, used unless an enablePhases entry overrides them. The Set/Add/Remove/Clear
    /// methods below change only these defaults.
    /// </summary>
    [SerializeField] [Header("DefaultEvent")]
    private UnityEvent _hoverEvent;
    [SerializeField]
    private UnityEvent _unHoverEvent;
    [SerializeField]
    private UnityEvent _clickEvent;
    [SerializeField]
    private UnityEvent _pushEvent;
    [SerializeField]
    private UnityEvent _unPushEvent;

    /// <summary>
    /// Per-phase replacement events, matched against MMainGameLogic.currentPhase.
    /// </summary>
    [System.Serializable]
    public struct EPhaseData
    {
        public EPhase currentPhase;
        public UnityEvent _hoverEvent;
        public UnityEvent _unHoverEvent;
        public UnityEvent _clickEvent;
        public UnityEvent _pushEvent;
        public UnityEvent _unPushEvent;
    }

    [System.Serializable]
    public struct OptionData
    {
        public string option;
        public UnityEvent action;
    }

    [System.Serializable]
    public struct OptionDataDictionary
    {
        public string key;
        public List<OptionData> value;
    }

    [SerializeField]
    private List<OptionDataDictionary> optionDictionary;

    [SerializeField]
    private string currentOptionKey;
    /// <summary>
    /// Returned unchanged by OptionPivot and not used elsewhere here.
    /// </summary>
    [SerializeField]
    private float optionPivot;
    [SerializeField]
    private List<EPhase> disablePhases;
    [SerializeField]
    private List<EPhaseData> enablePhases;

    /// <summary>
    /// Cached lazily and stays null when the object has no Collider.
    /// </summary>
    protected Collider _collider;
    public virtual void Awake()
    {
        this._collider     = GetComponent<Collider>();

        // Each Image, Renderer and TMP text gets a new Material built from its current one, so
        // SetFloat here does not change other objects sharing the material. All is used only to
        // run the assignment for each element, and it keeps going because every new Material
        // converts to true.
        GetComponentsInChildren<Image>().ToList().All(x => x.material               = new Material(x.material));
        GetComponentsInChildren<Renderer>().ToList().All(x => x.material            = new Material(x.material));
        GetComponentsInChildren<TMPro.TextMeshProUGUI>().ToList().All(x => x.fontMaterial = new Material(x.fontMaterial));

    }
    public virtual void SetColliderAble(bool isAble)
    {
        // The collider is fetched again here if it is not cached yet, for example when this is
        // called before Awake.
        this._collider         = this._collider != null? this._collider : GetComponent<Collider>();
        this._collider.enabled = isAble;
    }

    /// <summary>
    /// Returns null when there is no Collider, which is why callers compare the result with ==
    /// true.
    /// </summary>
    public bool? GetColliderAble()
    {
        this._collider         = this._collider != null? this._collider : GetComponent<Collider>();
        
        return this._collider?.enabled;
    }

    public virtual void SetActionKey(string key)
    {
        this.currentOptionKey = key;
    }
    
    public virtual void Hover() 
    { 
        UnityEvent action = _hoverEvent;

        // Only the first matching entry is used. GetPersistentEventCount counts only
        // Inspector-assigned listeners, so an entry with only runtime listeners keeps the default
        // event.
        var enableObjects = enablePhases.FindAll(x => x.currentPhase == MMainGameLogic.currentPhase);

        if (enableObjects.Count > 0)
        {
            action = enableObjects[0]._hoverEvent.GetPersistentEventCount() == 0? action : enableObjects[0]._hoverEvent;
        }

        // A disabled phase returns before any material change or event, even though the override
        // lookup has already run.
        if (disablePhases.Contains(MMainGameLogic.currentPhase))
        {
            return;
        }

        foreach(var obj in GetComponentsInChildren<Transform>(true))
        {
            if (obj.TryGetComponent(out Image img))
            {
                // HasFloat skips materials without the property; ?? false treats a null material
                // as having none.
                if (img.material?.HasFloat("_Value") ?? false)
                {
                    img.material?.SetFloat("_Value", 1);
                }
            }
            if (obj.TryGetComponent(out MLocalText text))
            {
                if (text.fontMaterial?.HasFloat("_Value") ?? false)
                {
                    text.fontMaterial?.SetFloat("_Value", 1);
                }
            }
            if (obj.TryGetComponent(out Renderer renderer))
            {
                // A renderer is updated only when its first material has _Value. After that, every
                // material on it that has the property is set.
                if (renderer.material?.HasFloat("_Value") ?? false)
                {
                    foreach (var mat in renderer.materials)
                    {
                        if (mat.HasFloat("_Value"))
                        {
                            mat.SetFloat("_Value", 1);
                        }
                    }
                }
            }
        }
        action?.Invoke();
    }

    /// <summary>
    /// Ignores phase rules: it always resets _Value and fires _unHoverEvent, so a button can be
    /// un-hovered in any phase.
    /// </summary>
    public virtual void UnHover() 
    {

        foreach(var obj in GetComponentsInChildren<Transform>(true))
        {
            if (obj.TryGetComponent(out Image img))
            {
                if (img.material?.HasFloat("_Value") ?? false)
                {
                    img.material?.SetFloat("_Value", 0);
                }
            }
            if (obj.TryGetComponent(out MLocalText text))
            {
                if (text.fontMaterial?.HasFloat("_Value") ?? false)
                {
                    text.fontMaterial?.SetFloat("_Value", 0);
                }
            }
            
            if (obj.TryGetComponent(out Renderer renderer))
            {
                foreach (var mat in renderer.materials)
                {
                    if (mat.HasFloat("_Value"))
                    {
                        mat.SetFloat("_Value", 0);
                    }
                }
            }
        }
        _unHoverEvent?.Invoke(); 
    }

    /// <summary>
    /// Follows the same phase rules as Hover but drives _PValue.
    /// </summary>
    public virtual void Push() 
    { 
        UnityEvent action = _pushEvent;

        var enableObjects = enablePhases.FindAll(x => x.currentPhase == MMainGameLogic.currentPhase);

        if (enableObjects.Count > 0)
        {
            action = enableObjects[0]._pushEvent.GetPersistentEventCount() == 0? action : enableObjects[0]._pushEvent;
        }

        if (disablePhases.Contains(MMainGameLogic.currentPhase))
        {
            return;
        }


        foreach(var obj in GetComponentsInChildren<Transform>(true))
        {
            if (obj.TryGetComponent(out Image img))
            {
                if (img.material?.HasFloat("_PValue") ?? false)
                {
                    img.material?.SetFloat("_PValue", 1);
                }
            }
            if (obj.TryGetComponent(out MLocalText text))
            {
                if (text.fontMaterial?.HasFloat("_PValue") ?? false)
                {
                    text.fontMaterial?.SetFloat("_PValue", 1);
                }
            }
            
            if (obj.TryGetComponent(out Renderer renderer))
            {
                foreach (var mat in renderer.materials)
                {
                    if (mat.HasFloat("_PValue"))
                    {
                        mat.SetFloat("_PValue", 1);
                    }
                }
            }
        }
        action?.Invoke();
    }

    /// <summary>
    /// Mirrors UnHover for _PValue, again without phase checks.
    /// </summary>
    public virtual void UnPush() 
    {

        foreach(var obj in GetComponentsInChildren<Transform>(true))
        {
            if (obj.TryGetComponent(out Image img))
            {
                if (img.material?.HasFloat("_PValue") ?? false)
                {
                    img.material?.SetFloat("_PValue", 0);
                }
            }
            if (obj.TryGetComponent(out MLocalText text))
            {
                if (text.fontMaterial?.HasFloat("_PValue") ?? false)
                {
                    text.fontMaterial?.SetFloat("_PValue", 0);
                }
            }
            
            if (obj.TryGetComponent(out Renderer renderer))
            {
                foreach (var mat in renderer.materials)
                {
                    if (mat.HasFloat("_PValue"))
                    {
                        mat.SetFloat("_PValue", 0);
                    }
                }
            }
        }
        _unPushEvent?.Invoke(); 
    }

    /// <summary>
    /// Changes no materials and only invokes the event chosen for the current phase.
    /// </summary>
    public virtual void Click() 
    { 
        UnityEvent action = _clickEvent;

        var enableObjects = enablePhases.FindAll(x => x.currentPhase == MMainGameLogic.currentPhase);

        if (enableObjects.Count > 0)
        {
            action = enableObjects[0]._clickEvent.GetPersistentEventCount() == 0? action : enableObjects[0]._clickEvent;
        }

        if (disablePhases.Contains(MMainGameLogic.currentPhase))
        {
            return;
        }

        action.Invoke(); 
    }

    /// <summary>
    /// RemoveAllListeners clears only runtime listeners; Inspector-assigned ones stay. Passing null
    /// just clears.
    /// </summary>
    public virtual void SetHoverAction(UnityAction hoverEvent)
    {
        _hoverEvent.RemoveAllListeners();
        if (hoverEvent != null)
            _hoverEvent.AddListener(hoverEvent);
    }

    public virtual void AddHoverAction(UnityAction hoverEvent)
    {
        if (hoverEvent != null)
            _hoverEvent.AddListener(hoverEvent);
    }

    public virtual void RemoveHoverAction(UnityAction hoverEvent)
    {
        if (hoverEvent == null)
            return;

        _hoverEvent.RemoveListener(hoverEvent);
    }

    public virtual void ClearHoverAction() => _hoverEvent.RemoveAllListeners();

    public virtual void SetUnHoverAction(UnityAction unhoverEvent)
    {
        _unHoverEvent.RemoveAllListeners();
        if (unhoverEvent != null)
            _unHoverEvent.AddListener(unhoverEvent);
    }

    public virtual void AddUnHoverAction(UnityAction unhoverEvent)
    {
        if (unhoverEvent != null)
            _unHoverEvent.AddListener(unhoverEvent);
    }

    public virtual void RemoveUnHoverAction(UnityAction unhoverEvent)
    {
        if (unhoverEvent == null)
            return;

        _unHoverEvent.RemoveListener(unhoverEvent);
    }

    public virtual void ClearUnHoverAction() => _unHoverEvent.RemoveAllListeners();

    public virtual void SetPushAction(UnityAction pushAction)
    {
        _pushEvent.RemoveAllListeners();
        if (pushAction != null)
            _pushEvent.AddListener(pushAction);
    }

    public virtual void AddPushAction(UnityAction pushAction)
    {
        if (pushAction != null)
            _pushEvent.AddListener(pushAction);
    }

    public virtual void RemovePushAction(UnityAction pushAction)
    {
        if (pushAction == null)
            return;

        _pushEvent.RemoveListener(pushAction);
    }

    public virtual void ClearPushAction() => _pushEvent.RemoveAllListeners();

    public virtual void SetUnPushAction(UnityAction unpushAction)
    {
        _unPushEvent.RemoveAllListeners();
        if (unpushAction != null)
            _unPushEvent.AddListener(unpushAction);
    }

    public virtual void AddUnPushAction(UnityAction unpushAction)
    {
        if (unpushAction != null)
            _unPushEvent.AddListener(unpushAction);
    }

    public virtual void RemoveUnPushAction(UnityAction unpushAction)
    {
        if (unpushAction == null)
            return;

        _unPushEvent.RemoveListener(unpushAction);
    }
    public virtual void ClearUnPushAction() => _unPushEvent.RemoveAllListeners();

    public virtual void SetClickAction(UnityAction clickEvent)
    {
        _clickEvent.RemoveAllListeners();
        if (clickEvent != null)
            _clickEvent.AddListener(clickEvent);
    }

    public virtual void AddClickAction(UnityAction clickEvent)
    {
        if (clickEvent != null)
            _clickEvent.AddListener(clickEvent);
    }

    public virtual void RemoveClickAction(UnityAction clickEvent)
    {
        if (clickEvent == null)
            return;

        _clickEvent.RemoveListener(clickEvent);
    }

    public virtual void ClearClickAction() => _clickEvent.RemoveAllListeners();

    /// <summary>
    /// Clears only the five default events; per-phase events in enablePhases are untouched.
    /// </summary>
    public virtual void ClearAll()
    {
        _hoverEvent.RemoveAllListeners();
        _unPushEvent.RemoveAllListeners();
        _unHoverEvent.RemoveAllListeners();
        _pushEvent.RemoveAllListeners();
        _clickEvent.RemoveAllListeners();
    }

    public float OptionPivot() => optionPivot;

    /// <summary>
    /// Options 0, 1 and 2 index into the list for currentOptionKey. A missing key or index yields
    /// an empty OptionData, whose null action makes this a no-op and whose name is null.
    /// </summary>
    public virtual void FirstOption()
    {
        GetOption(currentOptionKey, 0).action?.Invoke();
    }

    public virtual void SecondOption()
    {
        GetOption(currentOptionKey, 1).action?.Invoke();
    }

    public virtual void ThirdOption()
    {
        GetOption(currentOptionKey, 2).action?.Invoke();
    }

    public virtual string FirstOptionName()
    {
        return GetOption(currentOptionKey, 0).option;
    }

    public virtual string SecondOptionName()
    {
        return GetOption(currentOptionKey, 1).option;
    }

    public virtual string ThirdOptionName()
    {
        return GetOption(currentOptionKey, 2).option;
    }


    /// <summary>
    /// For example, if key "a" holds 2 options, idx 2 fails the Count check (2 &gt;= 2) and an
    /// empty OptionData is returned.
    /// </summary>
    private OptionData GetOption(string key, int idx)
    {
        if (optionDictionary.FindIndex(x => x.key == key) == -1)
        {
            Debug.Log($"?");
            return new OptionData();
        }

        if (idx >= optionDictionary.Find(x => x.key == key).value.Count)
        {
            Debug.Log($"??");
            return new OptionData();
        }

        return optionDictionary.Find(x => x.key == key).value[idx];
    }
}
