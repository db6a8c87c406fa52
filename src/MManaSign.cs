/*
 * Drives the mana-eye toggle. Opening starts a timed view with an extra camera, a fading sight
 * overlay and switched music; the view closes itself when its time runs out and then waits out a
 * cooldown. Update does all the timing with MTimeSystem.scaledDeltaTime and hides the control in
 * the earliest rounds. GetSight reports whether the overlay is still visible.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MManaSign : MonoBehaviour
{
	[SerializeField] Sprite openSprite;
	[SerializeField] Sprite closeSprite;
	[SerializeField] float viewTime;
	[SerializeField] float coolTime;
	[SerializeField] CanvasGroup manaSight;
	[SerializeField] MMainGameLogic mainGameLogic;
	[SerializeField] Collider col;
	[SerializeField] Image eyeImageUppder;
	[SerializeField] Image eyeImage;
	[SerializeField] GameObject key;
	[SerializeField] GameObject manaCamera;

	private bool viewMana;
	private float time;
	private bool dead;
	private bool firstFrame;

	void Start()
	{
		eyeImage = GetComponent<Image>();
		// time counts down while viewing and up otherwise; starting it at viewTime makes the first
		// opening last viewTime seconds.
		time = viewTime;
		if ((mainGameLogic.CurrentRound < 2 && mainGameLogic.enemy.StageNum == 1) || mainGameLogic.enemy.StageNum < 1)
		{
			manaSight.alpha = 0;
			eyeImage.enabled = false;
			eyeImageUppder.enabled = false;
			key.SetActive(false);
			col.enabled = false;
		}
        eyeImageUppder.enabled = false;
    }

	private void SetManaEye(bool view, Sprite eyeSprite)
    {
		this.viewMana = view;
        if (view)
		{
			mainGameLogic.SeeMana();
			
		}
		eyeImage.sprite = eyeSprite;
		eyeImageUppder.sprite = eyeSprite;
		if (view)
		{
			eyeImageUppder.enabled = true;
			// firstFrame keeps the overlay alpha still for this one frame. Without it, Update
			// would switch off the camera just enabled here while alpha is still 0.
			firstFrame = true;
			manaCamera.SetActive(true);
			MSoundManager.Instance.PlayBGM2("Mana", false);
			MSoundManager.Instance.PlayBGM(null, true);
		}
        if (!view)
		{
			eyeImageUppder.enabled = false;
			MSoundManager.Instance.playBeforeBGM();
		}
	}

	public void SetEyeOff()
    {
		if (viewMana)
		{
			OnManaEffect();
		}
    }

	/// <summary>
	/// Closing by hand here restores the earlier music but does not set dead, unlike the timeout in
	/// Update.
	/// </summary>
	public void OnManaEffect()
	{
		if (dead) return;
		if (!viewMana)
		{
            SetManaEye(true, openSprite);
		}
		else
		{
			MSoundManager.Instance.playBeforeBGM();
			viewMana = false;
			eyeImage.sprite = closeSprite;
			eyeImageUppder.sprite = closeSprite;
		}
	}

    private void Update()
    {
        // The filled part is time over coolTime: time 2.5 with coolTime 10 shows a quarter.
        eyeImageUppder.fillAmount = time / coolTime;
		if ((mainGameLogic.CurrentRound < 2 && mainGameLogic.enemy.StageNum == 1) || mainGameLogic.enemy.StageNum < 1)
		{
            manaSight.alpha = 0;
            eyeImage.enabled = false;
            eyeImageUppder.enabled = false;
            key.SetActive(false);
            col.enabled = false;
        }
		else
		{
            eyeImage.enabled = true;
            key.SetActive(true);
            col.enabled = true;
        }
        if (!viewMana)
		{
			manaSight.alpha -= MTimeSystem.scaledDeltaTime;
			time += MTimeSystem.scaledDeltaTime;
            eyeImageUppder.enabled = false;
        }
        if (viewMana && !firstFrame) manaSight.alpha += MTimeSystem.scaledDeltaTime;
        if (viewMana) time -= MTimeSystem.scaledDeltaTime;
        if (manaSight.alpha <= 0f && !firstFrame) manaCamera.SetActive(false);
        if (firstFrame) firstFrame = false;
        // Once time climbs to coolTime while closed, it goes back to viewTime and the lockout from
        // a timeout ends.
        if (time >= coolTime)
        {
            time = viewTime;
            dead = false;
        }
        if (viewMana && time < 0)
		{
            // Running out of time sets dead, which blocks OnManaEffect until the reset above.
            dead = true;
            SetManaEye(false, closeSprite);
        }
        if (dead || eyeImageUppder.fillAmount < 1) eyeImage.color = Color.gray;
        else eyeImage.color = Color.white;
    }

    public bool GetSight()
    {
		// True for any positive overlay alpha, so it stays true during the fade-out after closing.
		return manaSight.alpha >= float.Epsilon;
    }
}
