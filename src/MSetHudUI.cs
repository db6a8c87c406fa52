/*
 * Shows the active set's sprite on the HUD and fades its group in and out.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MSetHudUI : MonoBehaviour
{
	[Serializable]
	private class HudSetUI : HudUI
	{
		public Sprite[] sprites;

		public Image setImage;
	}

	[SerializeField]
	private HudSetUI hudSetRoot;

	[SerializeField]
	private float fadeSpeed;

	private int _currentSet;

	public void ChangeSet(int set)
	{
		// Set 1 shows at once; other sets start SpinArrow and keep the old sprite until
		// ChangeImage runs.
		_currentSet = set;
		if (set == 1)
		{
			ChangeImage();
			return;
		}
		GetComponent<Animator>().Play("SpinArrow", 0, 0f);
	}

	public void ChangeImage()
	{
		// Sets are 1-based, so set 2 takes sprites[1].
		hudSetRoot.setImage.sprite = hudSetRoot.sprites[_currentSet - 1];
	}

	public IEnumerator OpenHudSetUI()
	{
		while (hudSetRoot.group.alpha < 1f)
		{
			yield return null;
			hudSetRoot.group.alpha += MTimeSystem.scaledDeltaTime * fadeSpeed;
		}
		// Clamped because the last step can overshoot 1.
		hudSetRoot.group.alpha = 1f;
	}

	public IEnumerator CloseHudSetUI()
	{
		while (hudSetRoot.group.alpha > 0f)
		{
			yield return null;
			hudSetRoot.group.alpha -= MTimeSystem.scaledDeltaTime * fadeSpeed;
		}
		hudSetRoot.group.alpha = 0f;
	}
}
