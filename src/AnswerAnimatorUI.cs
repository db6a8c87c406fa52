/*
 * Plays answer feedback animations on layer 0. Play and PlayHP are coroutines that start a state
 * from its beginning, wait until its normalized time reaches 1, and then return the animator to
 * Answer_Normal. OneShot plays a clip from audioSource by index, at half volume for index 2.
 */
using System.Collections;
using UnityEngine;

public class AnswerAnimatorUI : MonoBehaviour
{
    [SerializeField] Animator animator;
    [SerializeField] AudioClip[] audioSource;
    public IEnumerator Play(bool correct)
    {
        string stateName = correct ? "Answer_SuccessStart" : "Answer_FailedStart";
        animator.Play(stateName, 0, 0f); // 처음부터 재생
        animator.Update(0); // 즉시 상태 반영
        // Normalized time passes 1 at the end of the first full pass, so the coroutine resumes
        // after one playthrough.
        yield return new WaitUntil(() => animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);
        animator.Play("Answer_Normal", 0, 0f);
        animator.Update(0);
    }
    public void OneShot(int index) => GetComponent<AudioSource>().PlayOneShot(audioSource[index], index == 2 ? 0.5f : 1f);
    public IEnumerator PlayHP(bool end)
    {
        string stateName = end ? "Answer2" : "Answer1";
        animator.Play(stateName, 0, 0f); // 처음부터 재생
        animator.Update(0); // 즉시 상태 반영
        yield return new WaitUntil(() => animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);
        animator.Play("Answer_Normal", 0, 0f);
        animator.Update(0);
    }
}
