/*
 * A gadget that spends one ammo to slow time. Fire locks player actions and plays the fire
 * animation. After 0.7 s, StopTime sets time scale to 0.01 for stopTimeDuration seconds of real
 * time and shrinks the physics step by the same factor. LateUpdate counts that down on unscaled
 * time, then restores time and the physics step, fades post-processing back, and re-equips the
 * gadget or switches to weapon 0 when out of ammo. OnDisable undoes all of it if the gadget is put
 * away mid-effect.
 */
using System.Collections;
using UnityEngine;

public class Stopwatch : Gadget
{
    [Header("Gadget Settings")]
    [SerializeField] private float stopTimeDuration;
    [SerializeField] private GameObject[] viewmodelMeshes;

    private bool stopTime;

    /// <summary>
    /// This is a 1/60 s physics step. Scaled by 0.01 it becomes about 0.000167 s, so physics still
    /// steps about 60 times per real second while time runs at 1%.
    /// </summary>
    private const float DefaultFixedTimestep = 0.01666667f;
    private const float StopTimeScale = 0.01f;

    private float timer;

    private IEnumerator Start()
    {
        yield return null;
        yield return null;
        yield return null;
        // Waits three frames, then mirrors the object on X.
        transform.localScale = new Vector3(-1, 1, 1);
    }

    public override void Fire()
    {
        // The base Fire runs before the ammo check, whatever ammo is left.
        base.Fire();
        if (weapon.ammo > 0)
        {
            Player.LockPlayerActions(true);
            weapon.ammo -= 1;
            animator.SetTrigger("Fire");
            StartCoroutine(WaitAnim("Fire"));
            PlayerWeaponSystem.instance.StartWaitAnim("Equip", null);
            // StopTime is scheduled with Invoke, which counts scaled time. Time is still at normal
            // speed here.
            Invoke(nameof(StopTime), 0.7f);
            DialogueManager.instance.PlayOneLiner(DialogueManager.instance.GetOneLiner("Audrey", "UsingStopwatch"));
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

    private void StopTime()
    {
        stopTime = true;
        timer = stopTimeDuration;
        Time.fixedDeltaTime = DefaultFixedTimestep * StopTimeScale;

        if (!PostProcessingManager.instance)
            return;
        
        PostProcessingManager.instance.FadeToNewVolume(0.5f, PostProcessStyle.Stopwatch);
    }

    public void LateUpdate()
    {
        if (GameManager.instance.IsPaused)
            return;
        
        // Counting down on unscaled time keeps the 1% time scale from stretching the effect.
        // Outside the effect the timer just keeps going further below zero.
        timer -= Time.unscaledDeltaTime;
        if (timer <= 0)
        {
            if (stopTime)
            {
                ReEquip();
                if (PostProcessingManager.instance)
                {
                    PostProcessingManager.instance.FadeToNewVolume(0.5f, Player.instance.isShrunken ? PostProcessStyle.Shrunken : PostProcessStyle.Normal);
                }
                Time.fixedDeltaTime = DefaultFixedTimestep;
            }
            stopTime = false;
        }
        // This is set on every unpaused LateUpdate, so while the component runs it holds time
        // scale at 1 outside the effect. The pause check above leaves time scale alone while
        // paused.
        Time.timeScale = stopTime ? StopTimeScale : 1f;
    }

    private void OnEnable()
    {
        // Only the first mesh is checked, as a sign of whether all of them are showing.
        if (viewmodelMeshes[0].activeSelf)
            return;
        
        foreach (GameObject g in viewmodelMeshes)
        {
            g.SetActive(true);
        }
    }

    private void OnDisable()
    {
        timer = 0;
        stopTime = false;
        Time.fixedDeltaTime = DefaultFixedTimestep;
        Time.timeScale = 1f;
        Player.LockPlayerActions(false);
        if (PostProcessingManager.instance)
            PostProcessingManager.instance.FadeToNewVolume(0.5f, Player.instance.isShrunken ? PostProcessStyle.Shrunken : PostProcessStyle.Normal);
    }
    
    public override void FireRelease()
    {
    }

    public override void FireAlternative()
    {
    }

    public override void Holster()
    {
    }

    private void ReEquip()
    {
        Player.LockPlayerActions(false);
        if (weapon.ammo <= 0)
        {
            // With no ammo left, the player is switched to weapon slot 0 instead of playing the
            // re-equip animation.
            PlayerWeaponSystem.instance.SetWeapon(0);
            return;
        }
        foreach (GameObject g in viewmodelMeshes)
        {
            g.SetActive(true);
        }
        animator.SetTrigger("Equip");
    }

    private IEnumerator WaitAnim(string animToWait)
    {
        // Waits one frame so the Fire trigger can take effect. It then waits for the named state
        // to start, and then for it to leave or reach normalizedTime 1, before hiding the
        // viewmodel meshes.
        yield return null;
        bool animPlaying = false;
        int animHash = Animator.StringToHash(animToWait);

        for (;;)
        {
            AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
            if (!animPlaying)
                animPlaying = info.shortNameHash == animHash;
            else
            {
                if (info.shortNameHash != animHash || info.normalizedTime >= 1)
                    break;
            }
            yield return null;
        }
        
        foreach (GameObject g in viewmodelMeshes)
        {
            g.SetActive(false);
        }
    }
}
