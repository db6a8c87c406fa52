/*
 * Plays camera moves on an Animator by enum. Awake maps each animation kind and shake kind to a
 * state name and sets the current kind to Idle. OnAnimation cross-fades layer 0 to the mapped
 * state and records that kind, and OnAnimationShake restarts a shake state on layer 1. A kind
 * missing from the maps makes the dictionary lookup throw.
 */
using System.Collections.Generic;
using UnityEngine;

public class MCameraAnimation : MonoBehaviour
{
    public ECameraAnimType CurrentCameraAnimType => currentCameraAnimType;
    
    [SerializeField]
    private Animator animator;
    private Dictionary<ECameraAnimType, string> cameraAnimationDictionary = new Dictionary<ECameraAnimType, string>();
    private Dictionary<ECameraShakeType, string> cameraShakeDictionary = new Dictionary<ECameraShakeType, string>();

    private ECameraAnimType currentCameraAnimType;

    private void Awake()
    {
        cameraAnimationDictionary[ECameraAnimType.Opening] = "Opening";
        cameraAnimationDictionary[ECameraAnimType.Closing] = "Closing";

        cameraAnimationDictionary[ECameraAnimType.Enemy] = "EnemyZoom";
        cameraAnimationDictionary[ECameraAnimType.Table] = "TableZoom";
        cameraAnimationDictionary[ECameraAnimType.PhyDice] = "PhyDiceZoom";

        cameraAnimationDictionary[ECameraAnimType.PlayerTable] = "PlayerTableZoom";
        cameraAnimationDictionary[ECameraAnimType.EnemyTable] = "EnemyTableZoom";

        cameraAnimationDictionary[ECameraAnimType.LeftField] = "LeftFieldZoom";
        cameraAnimationDictionary[ECameraAnimType.RightField] = "RightFieldZoom";

        cameraAnimationDictionary[ECameraAnimType.PlayerLeftCard] = "PlayerLeftCardZoom";
        cameraAnimationDictionary[ECameraAnimType.PlayerRightCard] = "PlayerRightCardZoom";

        cameraAnimationDictionary[ECameraAnimType.EnemyLeftCard] = "EnemyLeftCardZoom";
        cameraAnimationDictionary[ECameraAnimType.EnemyRightCard] = "EnemyRightCardZoom";

        cameraAnimationDictionary[ECameraAnimType.Idle] = "IdleZoom";

        cameraShakeDictionary[ECameraShakeType.Quick] = "QuickShake";
        cameraShakeDictionary[ECameraShakeType.Middle] = "MiddleShake";
        cameraShakeDictionary[ECameraShakeType.Long] = "LongShake";
        cameraShakeDictionary[ECameraShakeType.On] = "OnShake";
        cameraShakeDictionary[ECameraShakeType.Off] = "OffShake";

        currentCameraAnimType = ECameraAnimType.Idle;
    }

    public void OnAnimation(ECameraAnimType clipType, float fadeTime = 0.6f)
    {
        string animationName = cameraAnimationDictionary[clipType];
        var clipInfo = animator.GetCurrentAnimatorClipInfo(0);
        if (clipInfo!=null && clipInfo.Length > 0 && clipInfo[0].clip != null && clipInfo[0].clip.length > 0)
        {
            // CrossFade takes the transition length as a fraction of the current clip, so the
            // seconds are divided by that clip's length: 0.6 s over a 2 s clip gives 0.3. With no
            // clip info, the value passes through unchanged.
            fadeTime /= clipInfo[0].clip.length;
        }
        
        currentCameraAnimType = clipType;
        
        animator.CrossFade(animationName, fadeTime);
        // Update(0) applies the start of the transition now rather than on the next frame.
        animator.Update(0);
    }

    public void OnAnimationShake(ECameraShakeType clipType)
    {
        string animationName = cameraShakeDictionary[clipType];

        // Normalized time 0 restarts the shake even if it is already playing.
        animator.Play(animationName, 1, 0);
        animator.Update(0);
    }
}
