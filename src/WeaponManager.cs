/*
 * Keeps an NPC's weapon instance and moves it between a holster anchor and a hand anchor in step
 * with animation. Init must succeed first: it finds the WeaponPosition and HolsterPosition
 * children and spawns the prefab on the holster. EquipWeapon and UnequipWeapon only choose a
 * state, and the owning controller must call MyUpdate each frame. MyUpdate fires the trigger,
 * waits until layer 1 is in the matching state and reparents the weapon partway through. It
 * returns to Idle when the clip ends or the state is left.
 */
using UnityEngine;

public class WeaponManager : MonoBehaviour
{
    public Weapon weaponPrefab;

    public Transform WeaponPositionInHand
    {
        get;
        private set; 
    }

    public Transform WeaponHolster
    {
        get;
        private set; 
    }

    private enum WeaponManagerState
    {
        Idle, Equipping, Unequipping
    }

    private WeaponManagerState currentState;
    /// <summary>
    /// animationStarted marks that the trigger for the current request has been fired;
    /// correctAnimationPlaying marks that layer 1 has since entered the matching state.
    /// </summary>
    private bool animationStarted;
    private bool correctAnimationPlaying;

    /// <summary>
    /// Decided by the weapon's parent. Each read also snaps the weapon to that anchor's pose, so
    /// reading it moves the weapon. It needs a weapon, so Init must have succeeded.
    /// </summary>
    public bool WeaponEquipped
    {
        get
        {
            if (Weapon.transform.parent == WeaponPositionInHand)
            {
                Weapon.transform.position = WeaponPositionInHand.position;
                Weapon.transform.rotation = WeaponPositionInHand.rotation;

                return true;
            }

            Weapon.transform.position = WeaponHolster.position;
            Weapon.transform.rotation = WeaponHolster.rotation;
            return false;
        }
    }

    public bool HasWeapon
    {
        get
        {
            return Weapon != null;
        }
    }

    public void Init()
    {
        // The prefab and both anchors are required; otherwise Init returns early, Weapon stays
        // null and HasWeapon is false.
        if (weaponPrefab && GetComponentInChildren<WeaponPosition>() && GetComponentInChildren<HolsterPosition>())
        {
            WeaponPositionInHand = GetComponentInChildren<WeaponPosition>().transform;
            WeaponHolster = GetComponentInChildren<HolsterPosition>().transform;
        }

        if (!weaponPrefab || !WeaponPositionInHand || !WeaponHolster)
        {
            return;
        }

        Weapon = Instantiate(weaponPrefab).GetComponent<Weapon>();
        // The pose is set before parenting, and parenting keeps the world pose, so the weapon
        // starts exactly on the holster.
        Weapon.transform.position = WeaponHolster.position;
        Weapon.transform.rotation = WeaponHolster.rotation;
        Weapon.transform.parent = WeaponHolster;
    }

    public void MyUpdate(BaseNpcController controller)
    {
        switch(currentState)
        {
            case WeaponManagerState.Idle:
            {
                animationStarted = false;
                break;
            }
            case WeaponManagerState.Equipping:
            {
                Equipping(controller);
                break;
            }
            case WeaponManagerState.Unequipping:
            {
                Unequipping(controller);
                break;
            }
        }
    }

    private void Equipping(BaseNpcController controller)
    {
        // Layer index 1 is where the code expects the holster and unholster states, named as in
        // AnimationInfo.
        AnimatorStateInfo stateInfo = controller.Animator.GetCurrentAnimatorStateInfo(1);

        if (!animationStarted)
        {
            controller.Animator.SetTrigger(AnimationInfo.UNHOLSTER);
            animationStarted = true;
            correctAnimationPlaying = false;
        }
        else
        {
            if (!correctAnimationPlaying)
            {
                // The trigger may take frames to cause a transition, so progress is only judged
                // once the layer actually reports the unholster state.
                correctAnimationPlaying = stateInfo.shortNameHash == AnimationInfo.UNHOLSTER;
            }
            else
            {
                // At 60% of the clip, e.g. 0.6 s into a 1 s clip, the weapon moves to the hand;
                // the WeaponEquipped check lets this happen once.
                if (stateInfo.normalizedTime >= 0.6f && stateInfo.shortNameHash == AnimationInfo.UNHOLSTER && !WeaponEquipped)
                {
                    Weapon.transform.position = WeaponPositionInHand.position;
                    Weapon.transform.rotation = WeaponPositionInHand.rotation;
                    Weapon.transform.parent = WeaponPositionInHand;
                    controller.Animator.SetBool(AnimationInfo.BOOL_WEAPON_EQUIPPED, true);
                }

                // Waits for the clip's end, but if the layer has already left the state, the code
                // falls through and finishes at once.
                if (stateInfo.normalizedTime < 1f && stateInfo.shortNameHash == AnimationInfo.UNHOLSTER)
                {
                    return;
                }

                // Repeats the move so the weapon ends in the hand even if no frame was seen at or
                // past 60% of the clip.
                Weapon.transform.position = WeaponPositionInHand.position;
                Weapon.transform.rotation = WeaponPositionInHand.rotation;
                Weapon.transform.parent = WeaponPositionInHand;
                controller.Animator.SetBool(AnimationInfo.BOOL_WEAPON_EQUIPPED, true);
                animationStarted = false;
                this.currentState = WeaponManagerState.Idle;
            }
        }
    }

    private void Unequipping(BaseNpcController controller)
    {
        AnimatorStateInfo stateInfo = controller.Animator.GetCurrentAnimatorStateInfo(1);

        if (!animationStarted)
        {
            controller.Animator.SetTrigger(AnimationInfo.HOLSTER);
            animationStarted = true;
            correctAnimationPlaying = false;
        }
        else
        {
            if (!correctAnimationPlaying)
            {
                correctAnimationPlaying = stateInfo.shortNameHash == AnimationInfo.HOLSTER;
            }
            else
            {
                if (stateInfo.normalizedTime >= 0.6f && stateInfo.shortNameHash == AnimationInfo.HOLSTER && WeaponEquipped)
                {
                    Weapon.transform.position = WeaponHolster.position;
                    Weapon.transform.rotation = WeaponHolster.rotation;
                    Weapon.transform.parent = WeaponHolster;
                    controller.Animator.SetBool(AnimationInfo.BOOL_WEAPON_EQUIPPED, false);
                }

                if (stateInfo.normalizedTime < 1f && stateInfo.shortNameHash == AnimationInfo.HOLSTER)
                {
                    return;
                }

                Weapon.transform.position = WeaponHolster.position;
                Weapon.transform.rotation = WeaponHolster.rotation;
                Weapon.transform.parent = WeaponHolster;
                controller.Animator.SetBool(AnimationInfo.BOOL_WEAPON_EQUIPPED, false);
                animationStarted = false;
                this.currentState = WeaponManagerState.Idle;
            }
        }
    }

    public void EquipWeapon()
    {
        // When the weapon is already in hand there is nothing to do; otherwise the state change
        // takes effect at the next MyUpdate.
        if (WeaponEquipped)
        {
            return;
        }

        currentState = WeaponManagerState.Equipping;
    }

    public void UnequipWeapon()
    {
        if (!WeaponEquipped)
        {
            return;
        }

        currentState = WeaponManagerState.Unequipping;
    }

    public Weapon Weapon
    {
        get;
        private set;
    }
}
