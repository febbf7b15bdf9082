/*
 * One-shot see-through gadget. Fire is ignored while the effect runs. Otherwise it locks player
 * actions, spends ammo, triggers the Fire animation and starts the effect instance made in Awake.
 * UseSpytacles then waits for the Fire state to begin and end before unlocking actions and
 * switching to slot 0. OnDisable also unlocks, covering the case where disabling stops the
 * coroutine early.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Spytacles : Gadget
{
    [SerializeField] SpytaclesEffect spytaclesEffectPrefab;
    [SerializeField] float effectDistance;
    [SerializeField] float effectDuration;

    private SpytaclesEffect spytaclesEffect;

    public override void Awake()
    {
        base.Awake();
        spytaclesEffect = Instantiate(spytaclesEffectPrefab);
    }

    IEnumerator Start()
    {
        yield return null;
        yield return null;
        yield return null;

        // After three frames the model's X scale is set to -1, mirroring it.
        transform.localScale = new Vector3(-1, 1, 1);
    }

    public override void Fire()
    {
        if(spytaclesEffect.IsRunning)
        {
            return;
        }

        if(weapon.ammo > 0)
        {
            Player.LockPlayerActions(true);
            weapon.ammo--;
            animator.SetTrigger("Fire");
            StartCoroutine(UseSpytacles("Fire"));

            PlayerWeaponSystem.instance.StartWaitAnim("FireDone");

            spytaclesEffect.Initialize(effectDuration);
            DialogueManager.instance.PlayOneLiner(DialogueManager.instance.GetOneLiner("Audrey", "UsingSpytacles"));

            if (audioSource && fireSound)
            {
                audioSource.clip = fireSound;
                audioSource.Play();
            }
        }
        else
        {
            print("Out of ammo!");
        }
    }

    System.Collections.IEnumerator UseSpytacles(string animToWait)
    {
        // Skipping one frame gives the trigger set in Fire time to move the animator toward the
        // Fire state.
        yield return null;

        bool animPlaying = false;
        int animHash = Animator.StringToHash(animToWait);

        while (true)
        {
            AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);

            // Phase one waits until Fire is the current state. Phase two ends when that state is
            // left or its normalizedTime reaches 1, meaning one full play.
            if (!animPlaying)
            {
                animPlaying = info.shortNameHash == animHash;
            }
            else
            {
                if (info.shortNameHash != animHash || info.normalizedTime >= 1f)
                {
                    break;
                }
            }

            yield return null;
        }

        Player.LockPlayerActions(false);
        PlayerWeaponSystem.instance.SetWeapon(0);
    }

    private void OnDisable()
    {
        Player.LockPlayerActions(false);
    }

    public override void FireRelease() { }      
    public override void FireAlternative() { }      
    public override void Holster() { }  
}
