/*
 * Runs the chapter select screen, where six chapters sit on a ring and the camera turns 60 degrees
 * per chapter. Start picks the chapter to show from saved keys. The arrows rotate the ring in
 * coroutines that disable all four colliders until the turn ends. Every chapter change goes
 * through SetStage, which also saves the chapter as the temporary stage. Entering or resetting a
 * chapter clears saved keys through MSaver, and the fades then load the chapter scene or scene 0.
 * The same code serves a second chapter set when the scene is build index 8, using other keys,
 * chapter numbers and scene indexes.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MSelectSceneManager : MonoBehaviour
{
	[SerializeField]
	private MLocalText text;

	[SerializeField]
	private Light light;

	[SerializeField]
	private Collider frontWallcollider;

	[SerializeField]
	private Image fadeImage;

	[SerializeField]
	private AnimationCurve animationCurve;

	[SerializeField]
	private Transform cameraT;

	[SerializeField]
	private Collider Enter;

	[SerializeField]
	private Collider Reset;

	[SerializeField]
	private Collider Left;

	[SerializeField]
	private Collider Right;

	[SerializeField]
	private Renderer cube;

	[SerializeField]
	private Material[] materials;

	/// <summary>
	/// True in the second chapter set (build index 8); it switches every saved key, chapter offset
	/// and scene index below.
	/// </summary>
	private bool part2;

	/// <summary>
	/// Chapter shown, 1 to 6; it indexes materials, so that array needs six entries.
	/// </summary>
	private int stage;

	private void Awake()
	{
		stage = 1;
		// Sets both flags true on every load of this scene.
		MSaver.SaveBool("SpecialDice1", value: true);
		MSaver.SaveBool("SpecialDice2", value: true);
		StartCoroutine(FadeIn());
	}

	private void Start()
	{
		part2 = SceneManager.GetActiveScene().buildIndex == 8;
		if (part2)
		{
			// A saved -1 or a missing key gives 0, which the next check turns into 1; a saved 2
			// gives chapter 3.
			stage = MSaver.GetInt("RecentStagePart2", -1) + 1;
		}
		else
		{
			stage = MSaver.GetInt("RecentStage", -1) + 1;
		}
		if (stage == 0)
		{
			stage = 1;
		}
		int tempStage;
		if (part2)
		{
			tempStage = MSaver.GetInt("TempStagePart2", -1);
		}
		else
		{
			tempStage = MSaver.GetInt("TempStage", -1);
		}
		// A temporary stage left by SetStage takes precedence over the recent stage and is reset
		// to -1; SetStage below records the shown chapter again.
		if (tempStage != -1)
		{
			stage = tempStage + 1;
			if (part2)
			{
				MSaver.SaveInt("TempStagePart2", -1);
			}
			else
			{
				MSaver.SaveInt("TempStage", -1);
			}
		}
		// Jumps the Animator to the end of Default and evaluates it now, so the pose is set before
		// the first frame draws.
		GetComponent<Animator>().Play("Default", 0, 1f);
		GetComponent<Animator>().Update(0f);
		SetStage(stage);
		// Chapter 3 gives a yaw of 120 degrees.
		cameraT.localEulerAngles = Vector3.up * (stage - 1) * 60;
		bool lastChapterOpen = ((!part2) ? MSaver.GetBool("ClearedStageNum4", defaultValue: false) : MSaver.GetBool("ClearedStageNum10", defaultValue: false));
		// Left from chapter 1 wraps to chapter 6, so it shows there only once ClearedStageNum4
		// (ClearedStageNum10 in part2) is set.
		if (lastChapterOpen || stage > 1)
		{
			Left.gameObject.SetActive(value: true);
		}
		else
		{
			Left.gameObject.SetActive(value: false);
		}
		// In part2, chapter s needs ClearedStageNum{s+5} (chapter 2 needs ClearedStageNum7), and
		// chapter 6 always shows Right because it wraps to 1; in the first set only chapters 5 and
		// 6 need ClearedStageNum4.
		if (part2)
		{
			if (MSaver.GetBool($"ClearedStageNum{stage + 5}", defaultValue: false) || stage == 6)
			{
				Right.gameObject.SetActive(value: true);
			}
			else
			{
				Right.gameObject.SetActive(value: false);
			}
		}
		else if (MSaver.GetBool("ClearedStageNum4", defaultValue: false) || stage < 5)
		{
			Right.gameObject.SetActive(value: true);
		}
		else
		{
			Right.gameObject.SetActive(value: false);
		}
		cube.material = materials[stage - 1];
		Enter.enabled = true;
		Reset.enabled = true;
		Left.enabled = true;
		Right.enabled = true;
	}

	public void MoveRight()
	{
		StartCoroutine(MovingRight());
	}

	public void MoveLeft()
	{
		StartCoroutine(MovingLeft());
	}

	private IEnumerator MovingRight()
	{
		Enter.enabled = false;
		Reset.enabled = false;
		Left.enabled = false;
		Right.enabled = false;
		Animator animator = GetComponent<Animator>();
		animator.Play("Move", 0, 0f);
		animator.Update(0f);
		// First half of Move: the yaw leaves the current chapter's angle by 60 times the curve
		// value.
		while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.5f)
		{
			yield return null;
			cameraT.localEulerAngles = Vector3.up * ((stage - 1) * 60 + 60f * animationCurve.Evaluate(animator.GetCurrentAnimatorStateInfo(0).normalizedTime));
		}
		// The chapter changes at the halfway point; 6 % 6 + 1 wraps chapter 6 to 1.
		SetStage(stage % 6 + 1);
		cube.material = materials[stage - 1];
		bool lastChapterOpen = ((!part2) ? MSaver.GetBool("ClearedStageNum4", defaultValue: false) : MSaver.GetBool("ClearedStageNum10", defaultValue: false));
		if (lastChapterOpen || stage > 1)
		{
			Left.gameObject.SetActive(value: true);
		}
		else
		{
			Left.gameObject.SetActive(value: false);
		}
		if (part2)
		{
			if (MSaver.GetBool($"ClearedStageNum{stage + 5}", defaultValue: false) || stage == 6)
			{
				Right.gameObject.SetActive(value: true);
			}
			else
			{
				Right.gameObject.SetActive(value: false);
			}
		}
		else if (MSaver.GetBool("ClearedStageNum4", defaultValue: false) || stage < 5)
		{
			Right.gameObject.SetActive(value: true);
		}
		else
		{
			Right.gameObject.SetActive(value: false);
		}
		while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
		{
			yield return null;
			// stage has already gone up by one, so stage - 2 keeps the same base; going from 6 to
			// 1 the base moves from 300 to -60, which is the same heading.
			cameraT.localEulerAngles = Vector3.up * ((stage - 2) * 60 + 60f * animationCurve.Evaluate(animator.GetCurrentAnimatorStateInfo(0).normalizedTime));
		}
		// Snaps to the exact angle of the new chapter once the animation ends.
		cameraT.localEulerAngles = Vector3.up * (stage - 1) * 60;
		Enter.enabled = true;
		Reset.enabled = true;
		Left.enabled = true;
		Right.enabled = true;
	}

	private IEnumerator MovingLeft()
	{
		Enter.enabled = false;
		Reset.enabled = false;
		Left.enabled = false;
		Right.enabled = false;
		Animator animator = GetComponent<Animator>();
		animator.Play("Move", 0, 0f);
		animator.Update(0f);
		// Holds the old chapter's angle index, taken before SetStage changes stage.
		int target = stage - 1;
		while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.5f)
		{
			yield return null;
			cameraT.localEulerAngles = Vector3.up * (target * 60 - 60f * animationCurve.Evaluate(animator.GetCurrentAnimatorStateInfo(0).normalizedTime));
		}
		// (stage + 4) % 6 + 1 steps back one with wrap: 3 gives 2, and 1 gives 6.
		SetStage((stage + 4) % 6 + 1);
		cube.material = materials[stage - 1];
		bool lastChapterOpen = ((!part2) ? MSaver.GetBool("ClearedStageNum4", defaultValue: false) : MSaver.GetBool("ClearedStageNum10", defaultValue: false));
		if (lastChapterOpen || stage > 1)
		{
			Left.gameObject.SetActive(value: true);
		}
		else
		{
			Left.gameObject.SetActive(value: false);
		}
		if (part2)
		{
			if (MSaver.GetBool($"ClearedStageNum{stage + 5}", defaultValue: false) || stage == 6)
			{
				Right.gameObject.SetActive(value: true);
			}
			else
			{
				Right.gameObject.SetActive(value: false);
			}
		}
		else if (MSaver.GetBool("ClearedStageNum4", defaultValue: false) || stage < 5)
		{
			Right.gameObject.SetActive(value: true);
		}
		else
		{
			Right.gameObject.SetActive(value: false);
		}
		while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
		{
			yield return null;
			cameraT.localEulerAngles = Vector3.up * (target * 60 - 60f * animationCurve.Evaluate(animator.GetCurrentAnimatorStateInfo(0).normalizedTime));
		}
		// From chapter 1, target is 0 and the end yaw is -60, the same heading as chapter 6 at
		// 300.
		cameraT.localEulerAngles = Vector3.up * (target - 1) * 60;
		Enter.enabled = true;
		Reset.enabled = true;
		Left.enabled = true;
		Right.enabled = true;
	}

	/// <summary>
	/// Stores i - 1 so that the +1 in Start brings back the same chapter the next time the scene
	/// loads.
	/// </summary>
	public void SetStage(int i)
	{
		if (part2)
		{
			MSaver.SaveInt("TempStagePart2", i - 1);
			stage = i;
			text.SetText("EX Chapter " + stage);
		}
		else
		{
			MSaver.SaveInt("TempStage", i - 1);
			stage = i;
			text.SetText("Chapter " + stage);
		}
	}

	public void BlackFade()
	{
		frontWallcollider.enabled = true;
		StartCoroutine(BlackFadeOut());
	}

	public void SceneMove()
	{
		frontWallcollider.enabled = true;
		MSoundManager.Instance.PlaySFX("Start_2", 1f);
		// In part2, chapter s clears chapter s + 5 keys and loads scene s + 8; the first set uses
		// chapter s - 1 and scene s + 1, so chapter 1 loads scene 2.
		if (part2)
		{
			MSaver.SaveInt("RecentStagePart2", stage - 1);
			MSaver.ResetChapterWithoutPage(stage + 5);
			StartCoroutine(WhiteFadeOut(stage + 8));
		}
		else
		{
			MSaver.SaveInt("RecentStage", stage - 1);
			// Clears the chapter's run keys but keeps its pages, mana and lose count.
			MSaver.ResetChapterWithoutPage(stage - 1);
			StartCoroutine(WhiteFadeOut(stage + 1));
		}
	}

	public void ResetStage()
	{
		if (part2)
		{
			// Clears the recent stage only if it points at this chapter, so the next load starts
			// at chapter 1.
			if (MSaver.GetInt("RecentStagePart2", -1) == stage - 1)
			{
				MSaver.SaveInt("RecentStagePart2", -1);
			}
			// Removes all of the chapter's keys, pages included.
			MSaver.ResetChapter(stage + 5);
		}
		else
		{
			if (MSaver.GetInt("RecentStage", -1) == stage - 1)
			{
				MSaver.SaveInt("RecentStage", -1);
			}
			MSaver.ResetChapter(stage - 1);
		}
	}

	private IEnumerator FadeIn()
	{
		fadeImage.color = new Color(0f, 0f, 0f, 1f);
		while (fadeImage.color.a > 0f)
		{
			// Alpha drops by one per second, so the fade lasts about a second before the front
			// wall collider is switched off.
			fadeImage.color -= Color.black * Time.deltaTime;
			yield return null;
		}
		frontWallcollider.enabled = false;
		MSettingApplier.OpenUp();
	}

	private IEnumerator BlackFadeOut()
	{
		MSettingApplier.ShutDown();
		fadeImage.color = new Color(0f, 0f, 0f, 0f);
		while (fadeImage.color.a < 1f)
		{
			fadeImage.color += Color.black * Time.deltaTime;
			// Light dims from 3000 to 0 as the image becomes opaque.
			light.intensity = 3000f - fadeImage.color.a * 3000f;
			yield return null;
		}
		SceneManager.LoadScene(0);
	}

	private IEnumerator WhiteFadeOut(int sceneIndex)
	{
		MSettingApplier.ShutDown();
		fadeImage.color = new Color(0f, 0f, 0f, 0f);
		while (fadeImage.color.a < 1f)
		{
			fadeImage.color += Color.black * Time.deltaTime;
			// Light rises from 3000 to 33000 as the image becomes opaque.
			light.intensity = 3000f + fadeImage.color.a * 30000f;
			yield return null;
		}
		SceneManager.LoadScene(sceneIndex);
	}
}
