/*
 * Shows a staff icon whose sprite reflects a cooldown count and opens the staff page when clicked;
 * clicks are allowed only at cooldown 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class MManaStaff : MonoBehaviour
{
    [SerializeField] Sprite[] sprites;
    [SerializeField] Image image;
    [SerializeField] MStaffPage staffPage;

    MVirtualButton button;

    public void Awake()
    {
        button = GetComponent<MVirtualButton>();
        button.SetClickAction(OpenSkill);
        image.sprite = sprites[0];
    }

    public void MakeCooltime(int cool)
    {
        // Counts above 3 all use sprites[3], so the array needs at least four entries.
        if (cool > 3) image.sprite = sprites[3];
        else image.sprite = sprites[cool];
        if (button != null)
        {
            if (cool == 0) button.SetColliderAble(true);
            else button.SetColliderAble(false);
        }
    }

    public void OpenSkill()
    {
        MSettingApplier.timeScale = 0;
        staffPage.gameObject.SetActive(true);
    }
}
