/*
 * Drives a level-select screen: the camera yaw faces level × 60 degrees, and the left and right
 * buttons are switched off at level 0 and level 5. Increaselevel and Decreaselevel change the
 * level and reset _lerpTime, and Update then eases the camera toward the new angle. Mouse hover
 * and clicks reach buttons only after UnLock, because _lock starts true.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[System.Serializable]
public class SelectScene : MonoBehaviour
{
    int level = 0;

    [SerializeField] Animator animator;
    [SerializeField] Camera mainCamera;

    [SerializeField] Sprite[] diceSprites;
    [SerializeField] Image diceImage;

    [SerializeField] CustomButton[] buttons;
    [SerializeField] CustomButton leftButton;
    [SerializeField] CustomButton rightButton;

    private CustomButton _lastselected;

    bool _lock = true;
    bool _mouseMode = true;

    void Start()
    {        
        // Snaps straight to the starting angle; easing only follows level changes.
        mainCamera.transform.localEulerAngles = new Vector3(0, level * 60);

        if (level >= 5)
        {
            rightButton.SetInteractable(false);
        }

        if (level <= 0)
        {
            leftButton.SetInteractable(false);
        }
    }

    float _lerpTime = 1.0f;
    void Update()
    {
        // Rises by 2 per scaled second, so a change reaches 1 after half a second (0 → 0.5s → 1).
        _lerpTime += 2.0f * MTimeSystem.scaledDeltaTime;
        if (_lerpTime >= 1) _lerpTime = 1;
        // Lerps from the current yaw rather than a fixed start, so each frame closes part of the
        // remaining gap and the turn slows as it ends.
        float angle = Mathf.Lerp(mainCamera.transform.localEulerAngles.y, level * 60,_lerpTime);
        mainCamera.transform.localEulerAngles = new Vector3(0, angle);

        if (_mouseMode) UpdateMouseMode();
        else UpdatePadMode();
    }

    private void UpdatePadMode()
    {
    }

    private void UpdateMouseMode()
    {
        // Clears every hover first so only the button under the cursor this frame stays
        // highlighted.
        foreach(var item in buttons)
        {
            item.SetHover(false);
        }

        Vector3 mousePosition = Input.mousePosition;

        // Looks only at colliders on the "Button" layer within 100 units; on a miss hit.collider
        // stays null.
        Physics.Raycast(Camera.main.ScreenPointToRay(mousePosition), out var hit, 100.0f, LayerMask.GetMask("Button"));

        if (hit.collider != null && !_lock)
        {
            var button = hit.collider.GetComponent<CustomButton>();
            
            _lastselected = button;

            button?.SetHover(true);

            if (Input.GetMouseButtonDown(0)) button?.Pressed();
        }
    }

    #region//游戏暂时搁置不开发的接口
    public void SetDisableCustomButton(CustomButton button)
    {
        button.SetInteractable(false);
    }
    
    public void SetEnableCustomButton(CustomButton button)
    {
        button.SetInteractable(true);
    }

    public void Lock()
    {
        _lock = true;
    }
    
    public void UnLock()
    {       
        _lock = false;
    }
    #endregion

    #region //骰子的界面的几个部置
    public void Increaselevel()
    {
        level++;
        leftButton.SetInteractable(true);

        if (level >= 5)
        {
            rightButton.SetInteractable(false);
        }

        _lerpTime = 0;
        
    }

    public void Decreaselevel()
    {
        level--;
        rightButton.SetInteractable(true);

        if (level <= 0)
        {
            leftButton.SetInteractable(false);
        }

        _lerpTime = 0;
    }

    public void PlayAnimation(string animationstr)
    {
        animator.Play(animationstr);
    }

    public void LoadScene(int sceneNum)
    {
        SceneManager.LoadScene(sceneNum);
    }
    #endregion

}
