/*
 * Randomizes a crowd figure's outfit on Awake and drives its animator with a trigger chosen from
 * its DiscoType, which is set from outside before SetAnimation runs, either at once or after a
 * delay through StartAnimation.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class DiscoPeople : MonoBehaviour
{
    public DiscoType Type { get; set; }

    [Range(0, 1)] public float discoHatChance = 0.25f;
    [Range(0, 1)] public float accessoriesChance = 0.5f;
    public GameObject discoHat;
    public GameObject[] accessories;

    private Animator animator;

    private void Awake()
    {
        animator = GetComponent<Animator>();

        // At most one accessory is shown: with accessoriesChance 0.5, about half the figures get
        // one, picked uniformly by index.
        if (accessories.Length > 0)
            if (Random.value < accessoriesChance)
                accessories[Random.Range(0, accessories.Length)].SetActive(true);

        if (discoHat)
            discoHat.SetActive(Random.value < discoHatChance);
    }

    public void StartAnimation(float delay)
    {
        Invoke("SetAnimation", delay);
    }

    public void SetAnimation()
    {
        // Skips figures that were disabled while the delayed Invoke was pending.
        if (!gameObject.activeInHierarchy) return;

        var animationCode = 0;

        switch (Type)
        {
            case DiscoType.Idle:
                animationCode = AnimationInfo.IDLE;
                break;
            case DiscoType.DJ:
                animationCode = AnimationInfo.DJ;
                break;
            case DiscoType.DJFrogHead:
                animationCode = AnimationInfo.DJFROGHEAD;
                break;
            case DiscoType.Dancing:
                animationCode = AnimationInfo.DANCING;
                break;
            case DiscoType.IdleSitEdgySofa:
                animationCode = AnimationInfo.IDLESITEDGYSOFA;
                break;
            case DiscoType.IdleSitEdgySofaHalfLean:
                animationCode = AnimationInfo.IDLESITEDGYSOFAHALFLEAN;
                break;
            case DiscoType.IdleSitRound:
                animationCode = AnimationInfo.IDLESITROUNDSOFA;
                break;
            case DiscoType.IdleSitArmChair:
                animationCode = AnimationInfo.IDLESITARMCHAIR;
                break;
            default:
                // A DiscoType with no mapping throws, so each new enum member needs a case here.
                throw new ArgumentOutOfRangeException();
        }

        if (animator) animator.SetTrigger(animationCode);
    }
}
