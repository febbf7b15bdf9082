/*
 * Drives an armed NPC in a fire fight. Each update it repositions around the last known player
 * position and runs an aim, shoot and reload cycle, while the late update turns the body and the
 * aim IK target toward the player. The aim IK weight is blended in over ikLerpDuration before
 * firing and blended out before reloading; both blends share ikLerpProgress and ikLerpFinished and
 * reset them. The state hands over to ChaseState when the player is more than 20 units away or
 * their location is unknown, and to the default state once the alarm is off.
 */
using RootMotion.FinalIK;
using UnityEngine;

public class CombatState : State
{
    public enum CombatSubState
    {
        Aim,
        Shoot,
        Reload,
    }
    
    public CombatSubState currentSubState;

    private bool animationStarted;

    private float aimDuration;
    private float elapsedAimDuration;
    
    /// <summary>
    /// Seconds for a full IK weight blend. At 60 frames per second each frame adds about 0.0167 /
    /// 0.25 = 0.067 progress, so a blend takes about 15 frames.
    /// </summary>
    private float ikLerpDuration = 0.25f;
    private bool ikLerpFinished;
    private float ikLerpProgress;

    /// <summary>
    /// hasPosition is true while targetNode holds a node to walk to; GetToPosition clears both
    /// together after the NPC has stood there for stayInPositionDuration.
    /// </summary>
    private bool hasPosition;
    private Pathfinding.GraphNode targetNode;
    
    private float stayInPositionDuration = 2f;
    private float timeElapsedInPosition;
    
    public override void StateStart(BaseNpcController controller)
    {
        currentSubState = CombatSubState.Aim;
        controller.Animator.SetBool(AnimationInfo.BOOL_AIMING, true);

        animationStarted = false;
        elapsedAimDuration = 0.0f;

        ikLerpFinished = false;
        ikLerpProgress = 0f;
        controller.AimIk.solver.SetIKPositionWeight(0f);

        hasPosition = false;
        timeElapsedInPosition = 0f;
        targetNode = null;
        controller.ResumeMovement();
    }

    public override void StateTransition(BaseNpcController controller)
    {
        if (!AIDirector.instance.AlarmSystem.AlarmActive)
        {
            controller.ChangeToDefaultState();
            return;
        }
        
        // You run too far away
        if (controller.DistanceToPlayer > 20f || !AIDirector.instance.AlarmSystem.PlayerLocationKnown)
        {
            controller.ChangeState<ChaseState>();
        }
    }

    public override void StateEnd(BaseNpcController controller)
    {
        controller.Animator.SetBool(AnimationInfo.BOOL_AIMING, false);
        controller.AimIk.solver.SetIKPositionWeight(0f);
        
        controller.SetDynamicGridObstacle(false);
        controller.combatCollider.SetActive(false);
    }
    
    public override void StateUpdate(BaseNpcController controller)
    {
        // Without a weapon the NPC neither moves nor fights here; only the checks in
        // StateTransition can end this state.
        if (!controller.WeaponManager.WeaponEquipped)
        {
            return; 
        }

        controller.EnemyDialogueManager.PlayAudioClipForEvent("Combat", false);
        
        GetToPosition(controller);
        
        switch (currentSubState)
        {
            case CombatSubState.Aim:
                Aim(controller);
                break;
            
            case CombatSubState.Shoot:
                Shoot(controller);
                break;

            case CombatSubState.Reload:
                Reload(controller);
                break;
        }
    }

    public override void StateLateUpdate(BaseNpcController controller)
    {
        // We can snap our body towards the player.
        if (AIDirector.instance.AlarmSystem.PlayerDistanceToLatestPlayerPosition < 3f)
        {
            // When the player is within 3 units of the last known position, the NPC faces and aims
            // at the player's body itself; otherwise it uses the stored position and its effect
            // transform.
            controller.SnapRotationToPosition(Player.instance.centerOfBodyTransform.position);
            controller.AimIk.solver.target = Player.instance.centerOfBodyTransform;
        }
        else
        {
            controller.SnapRotationToPosition(AIDirector.instance.AlarmSystem.latestPlayerPosition);
            controller.AimIk.solver.target = AIDirector.instance.AlarmSystem.latestPlayerPositionEffect;
        }
    }

    private void GetToPosition(BaseNpcController controller)
    {
        if (!hasPosition)
        {
            // A null result leaves hasPosition false, so the node request repeats on the next
            // update.
            targetNode = AIDirector.instance.EnemyNavigationHelper.GetRandomNodeInRadiusWithLineOfSight(AIDirector.instance.AlarmSystem.latestPlayerPosition, controller.shootingDistance, 2f);

            if (targetNode != null)
            {
                hasPosition = true;
            }
        }
        else
        {
            // MoveToPosition returns true once the NPC is within 0.25 of the node, and only then
            // does time in position accumulate. For example, after more than 2 seconds standing
            // there, a new node is chosen.
            if(controller.MoveToPosition((Vector3) targetNode.position, 0.25f, MovementType.Walking))
            {
                timeElapsedInPosition += Time.deltaTime;

                if (timeElapsedInPosition > stayInPositionDuration)
                {
                    targetNode = null;
                    hasPosition = false;
                    timeElapsedInPosition = 0f;
                }
            }
        }
    }
    
    private void Aim(BaseNpcController controller)
    {
        // An empty weapon goes to Reload, and the blend progress is reset so Reload can blend the
        // IK weight down from 1 to 0.
        if (controller.WeaponManager.Weapon.IsEmpty)
        {
            currentSubState = CombatSubState.Reload;

            ikLerpFinished = false;
            ikLerpProgress = 0f;
            return;
        }
        
        if (!ikLerpFinished)
        {
            ikLerpProgress += Time.deltaTime / ikLerpDuration;
            controller.AimIk.solver.SetIKPositionWeight(Mathf.Lerp(0f, 1f, ikLerpProgress));

            if (ikLerpProgress >= 1f)
            {
                ikLerpFinished = true;
            }
        }
        else
        {
            elapsedAimDuration += Time.deltaTime;

            // Once the IK is fully blended, fireFreq seconds must pass in Aim before each shot;
            // the timer resets when Shoot starts.
            if (elapsedAimDuration > controller.WeaponManager.Weapon.fireFreq)
            {
                currentSubState = CombatSubState.Shoot;
                elapsedAimDuration = 0.0f;
            }
        }
    }

    private void Shoot(BaseNpcController controller)
    {
        controller.AimIk.solver.SetIKPositionWeight(1f);
        
        if (!animationStarted)
        {
            controller.Animator.SetTrigger(AnimationInfo.SHOOT);
            // The weapon fires once, when the trigger is set. animationStarted then blocks further
            // shots until layer 1 reports the SHOOT state at least 90 percent done, which returns
            // to Aim.
            controller.WeaponManager.Weapon.Shoot();
            
            animationStarted = true;
        }
        else
        {
            AnimatorStateInfo stateInfo = controller.Animator.GetCurrentAnimatorStateInfo(1);

            if (stateInfo.normalizedTime >= 0.9f && stateInfo.shortNameHash == AnimationInfo.SHOOT)
            {
                animationStarted = false;
                currentSubState = CombatSubState.Aim;
            }
        }
    }

    private void Reload(BaseNpcController controller)
    {
        if (!ikLerpFinished)
        {
            ikLerpProgress += Time.deltaTime / ikLerpDuration;
            // Blends the weight from 1 to 0, reusing the progress that Aim reset, before the
            // reload animation may start.
            controller.AimIk.solver.SetIKPositionWeight(Mathf.Lerp(1f, 0f, ikLerpProgress));

            if (ikLerpProgress >= 1f)
            {
                ikLerpFinished = true;
            }
        }
        else
        {
            if (!animationStarted)
            {
                controller.Animator.SetTrigger(AnimationInfo.RELOAD);
                controller.WeaponManager.Weapon.PlayReloadAudio();

                animationStarted = true;
            }
            else
            {
                AnimatorStateInfo stateInfo = controller.Animator.GetCurrentAnimatorStateInfo(1);
            
                if (stateInfo.normalizedTime >= 0.9f && stateInfo.shortNameHash == AnimationInfo.RELOAD)
                {
                    // Ammo is refilled only after layer 1 shows RELOAD at least 90 percent
                    // through. The blend fields are then reset so Aim blends the weight up again.
                    controller.WeaponManager.Weapon.Reload();
                    
                    animationStarted = false;
                    currentSubState = CombatSubState.Aim;

                    ikLerpProgress = 0f;
                    ikLerpFinished = false;
                }
            }
        }
    }
}
