/*
 * Drives one NPC: Init finds the NPC's components anywhere under its transform root, initialises
 * each subsystem it finds, and copies tuning values from enemySettings. Each frame Update ticks
 * Status. When the NPC is not ragdolled, it also updates sight, proximity, face and weapon. It
 * then runs the current state's update and transition and feeds CharacterController velocity into
 * the Animator. Behaviour is a state machine of cached State instances: ChangeState<T> ends the
 * current state, records it as previous unless it is an interrupting state, then starts the new
 * one. Movement goes through AIPath, which only re-plans when the target changes. Init has to run
 * before anything reads the component properties, because only it fills them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using Pathfinding.RVO;
using RootMotion.Dynamics;
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Subclasses can override Activate, Update, LateUpdate, PlayerSpotted, ProximityAlert and
/// OnWasHitWithShrinkRay; the base PlayerSpotted and ProximityAlert do nothing.
/// </summary>
public class BaseNpcController : MonoBehaviour, IShrinkable
{
    #region Properties
    /// <summary>
    /// Every component property in this region is assigned only in InitComponents, found by
    /// searching the whole transform root, so each stays null until Init runs and stays null if the
    /// hierarchy has no such component.
    /// </summary>
    public PuppetMaster PuppetMaster { get; private set; }
    /// <summary>
    /// Looked up only when the WeaponManager reports a weapon; unarmed NPCs keep this null.
    /// </summary>
    public AimIK AimIk { get; private set; }
    public LookAtIK LookAtIk { get; private set; }

    /// <summary>
    /// Read unconditionally in InitComponents for shoot distance, both field-of-view and
    /// vision-distance pairs and both speeds, so it must be assigned before Init.
    /// </summary>
    [Header("Settings scriptable object")]
    public EnemySettingsSO enemySettings;

    public Status Status { get; private set; }
    public Animator Animator { get; private set; }
    public CharacterController CharacterController { get; private set; }
    public Seeker Seeker { get; private set; }
    public AIPath AiPath { get; private set; }
    public RVOController RvoController { get; private set; }
    public FaceManager FaceManager { get; private set; }
    public WeaponManager WeaponManager { get; private set; }
    public MagazineManager MagazineManager { get; private set; }
    public EnemySight Sight { get; private set; }
    public EnemyProximity Proximity { get; private set; }
    public EnemyHearing Hearing { get; private set; }
    public EnemySpotting Spotting { get; private set; }
    public EnemyDialogueManager EnemyDialogueManager { get; private set; }
    public FootStepManager FootStepManager { get; private set; }
    /// <summary>
    /// Holds the first SkinnedMeshRenderer found on a direct child of this transform, or null if no
    /// direct child has one.
    /// </summary>
    public Renderer MeshRenderer { get; private set; }

    [NonSerialized] public bool isTutorial;
    /// <summary>
    /// Written by RagdollWithForce just before entering RagdollState; nothing in this class clears
    /// it, so the last force stays stored after the ragdoll ends.
    /// </summary>
    public ExplosionForceToAdd ExplosionForce { get; set; }

    [Header("NpcType used for spawning, characterName used for dialogue")]
    public NpcType npcType;

    public string characterName;
    public int patrolIndex;
    public GameObject combatCollider;
    public NpcGroup group;

    [Header("Normal/Shrunken prefab")]
    public Transform shrunkenVersion;

    public Transform normalVersion;
    /// <summary>
    /// When true, UpdateMovement always plays the run blend, and a shrink-ray hit asks the director
    /// to unshrink instead of shrink.
    /// </summary>
    public bool isShrunkenVersion;

    /// <summary>
    /// These four values come from enemySettings; CurrentFov and CurrentVisionDistance choose the
    /// alerted or normal pair through IsAlerted.
    /// </summary>
    private float normalFov;
    private float normalVisionDistance;
    private float alertedFov;
    private float alertedVisionDistance;

    /// <summary>
    /// MoveToPosition copies these into AiPath.maxSpeed, and UpdateMovement compares maxSpeed
    /// against runningMovementSpeed to pick the animation branch.
    /// </summary>
    [NonSerialized] public float walkingMovementSpeed;
    [NonSerialized] public float runningMovementSpeed;

    [NonSerialized] public float shootingDistance;

    /// <summary>
    /// Last destination handed to AIPath; MoveToPosition re-plans only when a new target differs
    /// from it, and StopMovement resets it to Vector3.zero.
    /// </summary>
    private Vector3 currentTargetPosition;
    /// <summary>
    /// Both are resolved through ChangeToStateName, so a value of None leaves the current state
    /// untouched.
    /// </summary>
    public StateName DefaultState { get; set; }
    public StateName StartingState { get; set; }

    public State initialState;
    public State currentState;
    public State previousState;
    /// <summary>
    /// One instance per exact state type, created lazily by ChangeState and reused afterwards, so a
    /// state object keeps its fields between visits.
    /// </summary>
    protected List<State> states = new List<State>();

    public GameObject dynamicGridObstacle;
    public SpotStatusIndicator spotStatusIndicatorPrefab;
    [NonSerialized] public SpotStatusIndicator spotStatusIndicator;
    public EnemyStatusIndicator enemyStatusIndicator;
    public Toilet ReservedToilet { get; set; }
    /// <summary>
    /// With no current state the NPC counts as ragdolled, so Update skips senses and weapons,
    /// LateUpdate returns early and IsAvailable is false until a first state is set.
    /// </summary>
    public bool IsRagdoll
    {
        get
        {
            if(currentState == null){
                return true;
            }
            return this.currentState.GetType() == typeof(RagdollState) ||
                   this.currentState.GetType() == typeof(KnockedDownState);
        }
    }

    public bool IsActive { get; set; }
    public bool IsGrabbed { get; set; }
    public bool IsDead { get; set; }

    [NonSerialized] public float ragdollDuration;

    [NonSerialized] public Vector3 suspiciousTargetPosition;
    [NonSerialized] public bool approachSuspiciousTargetPosition;

    [NonSerialized] public NpcAgent closestAgent;

    /// <summary>
    /// All seven conditions must hold; for example an active NPC in KnockedDownState fails both the
    /// IsRagdoll and IsKnockedOut checks.
    /// </summary>
    public bool IsAvailable
    {
        get { return IsActive && gameObject.activeInHierarchy && enabled && !IsRagdoll && !IsGrabbed && !IsKnockedOut && !IsDead; }
    }

    public bool IsKnockedOut
    {
        get { return currentState != null && currentState.GetType() == typeof(KnockedDownState); }
    }

    /// <summary>
    /// Only an exact CombatState or TestoAttackState counts; subclasses of either do not, because
    /// GetType is compared for equality.
    /// </summary>
    public bool IsInCombat
    {
        get { return currentState != null && (currentState.GetType() == typeof(CombatState) || currentState.GetType() == typeof(TestoAttackState)); }
    }

    public bool IsInTakeDownAnimation
    {
        get
        {
            return this.currentState != null && this.currentState.GetType() == typeof(TakeDownState);
        }
    }

    public float DistanceToLatestPlayerPosition
    {
        get
        {
            return Vector3.Distance(transform.position, AIDirector.instance.AlarmSystem.latestPlayerPosition);
        }
    }

    /// <summary>
    /// Example: in PatrolState the NPC is standing and not alerted, so it can be taken down; in
    /// ChaseState it is standing but alerted, so it cannot.
    /// </summary>
    public bool IsTakedownable
    {
        get
        {
            return !IsAlerted && IsStanding;
        }
    }

    /// <summary>
    /// Like IsAlerted and IsChasing, this calls GetType on currentState without a null check, so
    /// callers need a current state to be set.
    /// </summary>
    public bool IsStanding
    {
        get
        {
            return currentState.GetType() == typeof(ChaseState)
                   || currentState.GetType() == typeof(PatrolState) ||
                   currentState.GetType() == typeof(CombatState) ||
                   currentState.GetType() == typeof(InitiateAlarmState) ||
                   currentState.GetType() == typeof(SearchState) ||
                   currentState.GetType() == typeof(TestoChaseState);
        }
    }

    /// <summary>
    /// TestoAttackState counts as alerted but not as standing, while PatrolState is standing but
    /// not alerted.
    /// </summary>
    public bool IsAlerted
    {
        get
        {
            return currentState.GetType() == typeof(ChaseState) ||
                   currentState.GetType() == typeof(InitiateAlarmState) ||
                   currentState.GetType() == typeof(CombatState) ||
                   currentState.GetType() == typeof(SearchState) ||
                   currentState.GetType() == typeof(TestoChaseState) ||
                   currentState.GetType() == typeof(TestoAttackState);
        }
    }

    public bool IsChasing
    {
        get { return currentState.GetType() == typeof(ChaseState); }
    }

    /// <summary>
    /// Returns 0 when no player exists, so a range check against this value passes while the player
    /// is missing.
    /// </summary>
    public float DistanceToPlayer
    {
        get
        {
            if (Player.instance != null)
            {
                return Vector3.Distance(transform.position, Player.instance.centerOfBodyTransform.position);
            }

            return 0;
        }
    }

    [NonSerialized] public PatrolRoute patrolRoute;
    [NonSerialized] public WorkingRoute workingRoute;
    public bool SittingOnToilet { get; set; }
    [NonSerialized] public int spawnHash;

    /// <summary>
    /// Example: an alerted distance of 20 gives 20, or 10 if the player is shrunken; with no player
    /// instance the halving step is skipped.
    /// </summary>
    public float CurrentVisionDistance
    {
        get
        {
            float currentVisionDist = IsAlerted ? alertedVisionDistance : normalVisionDistance;

            if (!Player.instance)
            {
                return currentVisionDist;
            }

            if (Player.instance.isShrunken)
            {
                currentVisionDist /= 2;
            }

            return currentVisionDist;
        }
    }

    public float CurrentFov
    {
        get { return IsAlerted ? alertedFov : normalFov; }
    }

    #endregion

    #region Built in

    public Transform humanoidHip;
    /// <summary>
    /// Used as the shrink spawn point instead of the root position when a shrink-ray hit lands
    /// during ragdoll, since the physical body may have moved away from the transform.
    /// </summary>
    [Header("For ragdoll position snapping")]
    public Rigidbody puppetMasterHip;
    [NonSerialized]public int bananaCounter;

    /// <summary>
    /// Invoked only on the plain shrink branch of OnWasHitWithShrinkRay, not on the toilet or
    /// unshrink branches.
    /// </summary>
    public UnityEvent wasShrink;
    

    /// <summary>
    /// Public entry point for setup; the component properties stay null until this runs.
    /// </summary>
    public void Init()
    {
        InitComponents();
    }

    private void InitComponents()
    {
        // The indicator spawns 2.3 units above the NPC and is parented to it, so it follows the
        // NPC afterwards.
        if (spotStatusIndicatorPrefab)
        {
            Vector3 pos = this.transform.position;
            pos.y += 2.3f;
            spotStatusIndicator = Instantiate(spotStatusIndicatorPrefab, pos, transform.rotation,transform);
        }

        // Searching from the root rather than this object finds components on sibling branches of
        // the prefab, such as the PuppetMaster rig.
        Transform root = this.transform.root;

        Animator = root.GetComponentInChildren<Animator>();
        LookAtIk = root.GetComponentInChildren<LookAtIK>();
        CharacterController = root.GetComponentInChildren<CharacterController>();
        Seeker = root.GetComponentInChildren<Seeker>();
        AiPath = root.GetComponentInChildren<AIPath>();
        RvoController = root.GetComponentInChildren<RVOController>();
        PuppetMaster = root.GetComponentInChildren<PuppetMaster>();
        WeaponManager = root.GetComponentInChildren<WeaponManager>();
        if (WeaponManager)
        {
            // WeaponManager is initialised before HasWeapon is read, because the weapon check
            // depends on that setup.
            WeaponManager.Init();
            if (WeaponManager.HasWeapon)
            {
                AimIk = this.transform.root.GetComponentInChildren<AimIK>();
                if (AimIk)
                {
                    // Aim IK starts at zero weight with its solver transform on the weapon muzzle,
                    // so aiming has no effect until something raises the weight.
                    AimIk.solver.SetIKPositionWeight(0);
                    AimIk.solver.transform = WeaponManager.Weapon.MuzzlePositionForAimIK;
                }
                else
                {
                    
                    Debug.LogWarning($"Can't find AimIK component!!!");
                }
            }
        }

        FaceManager = this.transform.root.GetComponentInChildren<FaceManager>();
        if (FaceManager)
        {
            FaceManager.Init();
        }

        Sight = this.transform.root.GetComponentInChildren<EnemySight>();
        if (Sight)
        {
            Sight.Init(this);
        }

        Proximity = this.transform.root.GetComponentInChildren<EnemyProximity>();
        if (Proximity)
        {
            Proximity.Init(this);
        }

        Hearing = this.transform.root.GetComponentInChildren<EnemyHearing>();
        if (Hearing)
        {
            Hearing.Init(this);
        }

        Spotting = this.transform.root.GetComponentInChildren<EnemySpotting>();
        if (Spotting)
        {
            Spotting.Init(this);
        }

        Status = this.transform.root.GetComponentInChildren<Status>();
        if (Status)
        {
            Status.Init();
        }

        MagazineManager = this.transform.root.GetComponentInChildren<MagazineManager>();
        if (MagazineManager)
        {
            MagazineManager.Init();
        }

        EnemyDialogueManager = this.transform.root.GetComponentInChildren<EnemyDialogueManager>();
        if (EnemyDialogueManager)
        {
            EnemyDialogueManager.Init(this, characterName);
        }

        FootStepManager = this.transform.root.GetComponentInChildren<FootStepManager>();

        // Settings are copied into fields once here, so later edits to the settings asset do not
        // reach an NPC that is already initialised.
        shootingDistance = this.enemySettings.shootDistance;
        normalFov = enemySettings.normalFieldOfView;
        normalVisionDistance = enemySettings.normalVisionDistance;
        alertedFov = enemySettings.alertedFieldOfView;
        alertedVisionDistance = enemySettings.alertedVisionDistance;
        walkingMovementSpeed = enemySettings.walkingSpeed;
        runningMovementSpeed = enemySettings.runningSpeed;
        
        // The loop variable named transform shadows the component property, and the loop visits
        // direct children only; each pass overwrites MeshRenderer, so a miss on every child leaves
        // it null.
        foreach (Transform transform in this.transform)
        {
            MeshRenderer = transform.GetComponent<SkinnedMeshRenderer>();
            if (MeshRenderer != null)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Sets the flag and activates the whole root hierarchy, not just this object, so every
    /// component found in Init becomes live together.
    /// </summary>
    public virtual void Activate()
    {
        IsActive = true;
        transform.root.gameObject.SetActive(true);
    }

    /// <summary>
    /// Clearing IsActive also makes Update and LateUpdate return early if the root is ever
    /// reactivated without Activate.
    /// </summary>
    public void Deactivate()
    {
        IsActive = false;
        transform.root.gameObject.SetActive(false);
    }

    /// <summary>
    /// Order per frame: Status runs even while ragdolled; senses, face and weapon run only while
    /// upright; then the state updates, transitions and movement is animated.
    /// </summary>
    protected virtual void Update()
    {
        if (!IsActive || !Player.instance)
        {
            return;
        }
        if (Status)
        {
            Status.MyUpdate();
        }
        if (!IsRagdoll)
        {
            if (Sight)
            {
                Sight.MyUpdate(IsAlerted);
            }

            if (Proximity)
            {
                Proximity.MyUpdate(IsAlerted);
            }

            if (FaceManager)
            {
                FaceManager.MyUpdate(this);
            }

            // The weapon follows alert state every frame: it is equipped while IsAlerted is true
            // and unequipped otherwise, so non-alert states cannot keep it drawn.
            if (this.WeaponManager && this.WeaponManager.HasWeapon)
            {
                this.WeaponManager.MyUpdate(this);

                if (IsAlerted)
                {
                    EquipWeapon();
                }
                else
                {
                    UnequipWeapon();
                }
            }
        }

        if (currentState == null)
        {
            return;
        }

        // StateTransition runs after StateUpdate in the same frame, and UpdateMovement runs last,
        // so the animator reflects velocity after any state change.
        currentState.StateUpdate(this);
        currentState.StateTransition(this);
        UpdateMovement();
    }

    protected virtual void LateUpdate()
    {
        // The IsRagdoll check also covers a null currentState, which keeps the StateLateUpdate
        // call below from dereferencing null.
        if (IsRagdoll || !IsActive || !Player.instance)
        {
            return;
        }

        currentState.StateLateUpdate(this);
    }

    #endregion

    #region Built in

    /// <summary>
    /// Turns only around the vertical axis at 180 degrees per second; for example, starting 90
    /// degrees off takes about 0.5 seconds before the result drops below a goodEnoughAngle of a few
    /// degrees.
    /// </summary>
    public bool RotateTowardsPlayer(float goodEnoughAngle)
    {
        Vector3 dir = Player.instance.centerOfBodyTransform.position - transform.position;
        dir.y = 0;
        dir = dir.normalized;

        Quaternion dirQ = Quaternion.LookRotation(dir);
        transform.rotation = Quaternion.RotateTowards(transform.rotation, dirQ, 180 * Time.deltaTime);
        return Quaternion.Angle(transform.rotation, dirQ) < goodEnoughAngle;
    }

    /// <summary>
    /// Sets the flattened facing in one step with no turn speed.
    /// </summary>
    public void SnapRotationToPlayer(float goodEnoughAngle)
    {
        Vector3 dir = Player.instance.centerOfBodyTransform.position - transform.position;
        dir.y = 0;
        dir = dir.normalized;

        Quaternion dirQ = Quaternion.LookRotation(dir);
        transform.rotation = dirQ;
    }
        
    /// <summary>
    /// Height difference is removed first, so the NPC only yaws toward pos.
    /// </summary>
    public void SnapRotationToPosition(Vector3 pos)
    {
        Vector3 dir = pos - transform.position;
        dir.y = 0;
        dir = dir.normalized;

        Quaternion dirQ = Quaternion.LookRotation(dir);
        transform.rotation = dirQ;
    }

    /// <summary>
    /// Full weight makes the head track the target completely; this needs LookAtIk to have been
    /// found in Init.
    /// </summary>
    public void HeadLookAtIk(Transform target)
    {
        LookAtIk.solver.IKPositionWeight = 1;
        LookAtIk.solver.target = target;
    }

    public void ResetHeadLookAtIk()
    {
        LookAtIk.solver.IKPositionWeight = 0;
        LookAtIk.solver.target = null;
    }

    /// <summary>
    /// Does nothing when no obstacle object is assigned.
    /// </summary>
    public void SetDynamicGridObstacle(bool on)
    {
        if (!dynamicGridObstacle)
        {
            return;
        }

        dynamicGridObstacle.SetActive(on);
    }

    /// <summary>
    /// Requires Animator and AiPath whenever a CharacterController exists, since both are used
    /// without null checks.
    /// </summary>
    public void UpdateMovement()
    {
        if (!CharacterController)
        {
            return;
        }

        var localVel = transform.InverseTransformDirection(CharacterController.velocity);
        // Local-space velocity above 0.05 counts as moving; standing still normalises to a zero
        // vector, so the walk blend receives (0, 0).
        var isMoving = localVel.magnitude > 0.05f;

        Animator.SetBool(AnimationInfo.BOOL_MOVE, isMoving);

        bool isRunning;

        // Example: with a running speed of 6, RunningPanic sets maxSpeed to 3, which is not
        // approximately 6, so panic movement uses the walk blend below instead of the fixed run
        // values.
        if (isShrunkenVersion || Mathf.Approximately(this.AiPath.maxSpeed, this.runningMovementSpeed))
        {
            this.Animator.SetFloat(AnimationInfo.FLOAT_VELY, 2);
            this.Animator.SetFloat(AnimationInfo.FLOAT_VELX, 0);
            isRunning = true;
        }
        else
        {
            // Normalised local velocity drives a directional blend from -1 to 1; strafing right at
            // any speed gives VELX 1 and VELY 0.
            var normVel = localVel.normalized;
            Animator.SetFloat(AnimationInfo.FLOAT_VELX, normVel.x);
            Animator.SetFloat(AnimationInfo.FLOAT_VELY, normVel.z);
            isRunning = false;
        }

        if (this.FootStepManager)
        {
            this.FootStepManager.MyUpdate(isMoving, isRunning);
        }
    }

    /// <summary>
    /// Speed is set only when the target changes, so calling again with the same target but a
    /// different movementType keeps the old speed; Unity's Vector3 inequality is approximate, so
    /// tiny target jitter does not re-plan.
    /// </summary>
    public bool MoveToPosition(Vector3 targetPosition, float stoppingDistance, MovementType movementType)
    {
        if (this.currentTargetPosition != targetPosition)
        {
            this.currentTargetPosition = targetPosition;

            this.AiPath.destination = this.currentTargetPosition;
            AiPath.SearchPath();
            switch (movementType)
            {
                case MovementType.Walking:
                    this.AiPath.maxSpeed = walkingMovementSpeed;
                    break;
                case MovementType.Running:
                    this.AiPath.maxSpeed = runningMovementSpeed;
                    break;
                case MovementType.RunningPanic:
                    this.AiPath.maxSpeed = runningMovementSpeed / 2;
                    break;
                case MovementType.Searching:
                    this.AiPath.maxSpeed = walkingMovementSpeed;
                    break;
            }
        }

        // Arrival needs both a remaining distance under stoppingDistance and no path request still
        // pending, so a stale short remaining distance from the previous path is not taken as
        // arrival while a new one is being computed.
        return this.AiPath.remainingDistance < stoppingDistance && !this.AiPath.pathPending;
    }

    /// <summary>
    /// Leaves AiPath stopped; MoveToPosition never clears isStopped, so movement only resumes after
    /// ResumeMovement.
    /// </summary>
    public void StopMovement()
    {
        if (!AiPath)
        {
            return;
        }

        this.AiPath.destination = transform.position;
        // Resetting the remembered target forces the next MoveToPosition to any other point to
        // issue a fresh path search.
        currentTargetPosition = Vector3.zero;
        
        AiPath.SearchPath();
        AiPath.isStopped = true;
    }

    /// <summary>
    /// Keeps destination and path intact, unlike StopMovement, so ResumeMovement continues toward
    /// the same point.
    /// </summary>
    public void PauseMovement()
    {
        if (AiPath)
        {
            this.AiPath.isStopped = true;
        }
    }

    public void ResumeMovement()
    {
        if (this.AiPath)
        {
            this.AiPath.isStopped = false;
        }
    }

    /// <summary>
    /// The suspicious position is kept unchanged while spotting or in combat, but the approach flag
    /// is always overwritten and SuspiciousState is always entered; Spotting must not be null.
    /// </summary>
    public void Suspicion(Vector3 targetPos, bool approach)
    {
        if (!Spotting.IsSpotting && !IsInCombat)
        {
            this.suspiciousTargetPosition = targetPos;
        }

        approachSuspiciousTargetPosition = approach;
        ChangeState<SuspiciousState>();
    }

    /// <summary>
    /// The radius of 3 and upward force of 1 are passed as fixed values; only the amount and
    /// position vary per mine.
    /// </summary>
    public void MineActivation(float forceAmount, Vector3 minePosition, float wakeUpDuration)
    {
        ragdollDuration = wakeUpDuration;

        RagdollWithForce(forceAmount, minePosition, 3, 1);
    }

    /// <summary>
    /// Ignored while already in RagdollState or KnockedDownState, since IsRagdoll covers both.
    /// </summary>
    public void BananaSlip(float wakeUpDuration)
    {
        if (IsRagdoll)
        {
            return;
        }

        ragdollDuration = wakeUpDuration;
        ChangeState<KnockedDownState>();
    }

    /// <summary>
    /// Only zeroes the duration; ending the ragdoll is left to whichever state reads
    /// ragdollDuration.
    /// </summary>
    public void StopRagdoll()
    {
        ragdollDuration = 0;
    }

    /// <summary>
    /// The force is stored even when already ragdolled, so a second hit replaces the stored force
    /// without restarting RagdollState.
    /// </summary>
    public void RagdollWithForce(float forceAmount, Vector3 forcePosition, float forceRadius, float upwardsForce)
    {
        ExplosionForce = new ExplosionForceToAdd
        {
            amount = forceAmount,
            position = forcePosition,
            radius = forceRadius,
            upwardsForce = upwardsForce
        };

        if (!IsRagdoll)
        {
            ChangeState<RagdollState>();
        }
    }

    /// <summary>
    /// Leaves any earlier ExplosionForce in place, and, unlike RagdollWithForce, re-enters
    /// RagdollState even if it is already the current state.
    /// </summary>
    public void RagdollWithoutForce()
    {
        ChangeState<RagdollState>();
    }

    public void TakeDown()
    {
        ChangeState<TakeDownState>();
    }

    /// <summary>
    /// The Animator is switched on before the state starts.
    /// </summary>
    public void Toilet()
    {
        Animator.enabled = true;
        ChangeState<FloatInToiletState>();
    }

    public virtual void PlayerSpotted()
    {
    }

    public void EquipWeapon()
    {
        if (this.WeaponManager && this.WeaponManager.HasWeapon)
        {
            this.WeaponManager.EquipWeapon();
        }
    }

    public void UnequipWeapon()
    {
        if (this.WeaponManager && this.WeaponManager.HasWeapon)
        {
            this.WeaponManager.UnequipWeapon();
        }
    }

    public virtual void ProximityAlert()
    {
    }

    /// <summary>
    /// Three outcomes: an NPC on a toilet hides that toilet's censor box and is handed to
    /// ToiletShrink; a shrunken NPC is unshrunk; otherwise a one-liner plays, the NPC is shrunk at
    /// its hip or root and wasShrink fires.
    /// </summary>
    public virtual void OnWasHitWithShrinkRay()
    {
        if (SittingOnToilet)
        {
            ReservedToilet.censorBox.SetActive(false);
            AIDirector.instance.ToiletShrink(this);
        }
        else if (this.isShrunkenVersion)
        {
            AIDirector.instance.UnshrinkThisNpc(this);
        }
        else
        {
            DialogueManager.instance.PlayOneLiner(DialogueManager.instance.GetOneLiner("Audrey", "UsingShrinkRayOnEnemy"));

            if (this.IsRagdoll)
            {
                AIDirector.instance.ShrinkThisNpc(this, puppetMasterHip.position);
            }
            else
            {
                AIDirector.instance.ShrinkThisNpc(this, transform.position);
            }

            wasShrink.Invoke();
        }

    }
    #endregion


    #region Behaviour management
    /// <summary>
    /// T is matched by exact type against the cache and created with Activator.CreateInstance if
    /// absent, so it needs a public parameterless constructor; changing to the current type ends
    /// and restarts the same instance and records it as previous.
    /// </summary>
    public void ChangeState<T>()
    {
        if (this.currentState != null)
        {
            this.currentState.StateEnd(this);
        }

        // Short, interrupting states are never stored as previous, so ChangeToPreviousState
        // returns to the behaviour that was running before a ragdoll, knockdown, takedown,
        // confusion or suspicion.
        if (this.currentState != null && this.currentState.GetType() != typeof(RagdollState) &&
            this.currentState.GetType() != typeof(GetUpFromRagdollState) &&
            this.currentState.GetType() != typeof(KnockedDownState) &&
            this.currentState.GetType() != typeof(TakeDownState) &&
            this.currentState.GetType() != typeof(ConfusedState) &&
            this.currentState.GetType() != typeof(SuspiciousState))
        {
            previousState = this.currentState;
        }

        // Cleared first so that the lookup below decides whether a new instance must be created.
        this.currentState = null;

        foreach (State state in this.states)
        {
            if (state.GetType() == typeof(T))
            {
                this.currentState = state;
                break;
            }
        }


        if (this.currentState == null)
        {
            T instantiatedState = (T)Activator.CreateInstance(typeof(T));
            this.states.Add(instantiatedState as State);
            this.currentState = instantiatedState as State;
        }


        // StateStart runs only after currentState points at the new instance, so the state can
        // read the controller in its new configuration.
        if (this.currentState != null)
        {
            this.currentState.StateStart(this);
        }
    }
    
    public void ChangeToStartingState()
    {
        ChangeToStateName(StartingState);
    }
    
    public void ChangeToDefaultState()
    {
        ChangeToStateName(DefaultState);
    }

    /// <summary>
    /// Swaps current and previous. Example: Patrol then Ragdoll keeps Patrol as previous; this call
    /// returns to Patrol and stores Ragdoll as previous, because here the interrupting-state filter
    /// of ChangeState does not apply.
    /// </summary>
    public void ChangeToPreviousState()
    {
        currentState.StateEnd(this);
        State endedState = currentState;
        
        // The previous type is looked up in the cache first; the fallback instance is not added to
        // states, and both currentState and previousState need to be set for StateStart below.
        currentState = states.FirstOrDefault(x => x.GetType() == previousState?.GetType()) ?? 
                       (previousState == null ? null : (State)Activator.CreateInstance(previousState.GetType()));

        previousState = endedState;
        
        currentState.StateStart(this);
    }

    /// <summary>
    /// Maps each enum value to its state type; None leaves the current state running, and any value
    /// missing from the switch throws ArgumentOutOfRangeException.
    /// </summary>
    public void ChangeToStateName(StateName stateName)
    {
        switch (stateName)
        {
            case StateName.AlertGuard:
                ChangeState<AlertGuardState>();

                break;
            case StateName.Chase:
                ChangeState<ChaseState>();

                break;
            case StateName.Coffee:
                ChangeState<CoffeeState>();

                break;
            case StateName.Combat:
                ChangeState<CombatState>();

                break;
            case StateName.Confused:
                ChangeState<ConfusedState>();

                break;
            case StateName.EatInTrain:
                ChangeState<EatInTrainState>();

                break;
            case StateName.FloatInToilet:
                ChangeState<FloatInToiletState>();

                break;
            case StateName.GetUpFromRagdoll:
                ChangeState<GetUpFromRagdollState>();

                break;
            case StateName.Grabbed:
                ChangeState<GrabbedState>();

                break;
            case StateName.HolsterWeapon:
                ChangeState<HolsterWeaponState>();

                break;
            case StateName.InitiateAlarm:
                ChangeState<InitiateAlarmState>();

                break;
            case StateName.KnockedDown:
                ChangeState<KnockedDownState>();

                break;
            case StateName.Patrol:
                ChangeState<PatrolState>();

                break;
            case StateName.RunAroundInPanic:
                ChangeState<RunAroundInPanicState>();

                break;
            case StateName.Search:
                ChangeState<SearchState>();

                break;
            case StateName.ShrinkPanic:
                ChangeState<ShrinkPanicState>();

                break;
            case StateName.Shrink:
                ChangeState<ShrinkState>();

                break;
            case StateName.Smoking:
                ChangeState<SmokingState>();

                break;
            case StateName.TakeDown:
                ChangeState<TakeDownState>();

                break;
            case StateName.Toilet:
                ChangeState<ToiletState>();

                break;
            case StateName.UnholsterWeapon:
                ChangeState<UnholsterWeaponState>();

                break;
            case StateName.Unshink:
                ChangeState<UnshrinkState>();

                break;
            case StateName.Work:
                ChangeState<WorkState>();

                break;
            case StateName.CivilianPanic:
                ChangeState<CivilianPanicState>();

                break;
            case StateName.None:
                break;
            case StateName.TestoChase:
                ChangeState<TestoChaseState>();
                break;
            case StateName.TestoSearch:
                ChangeState<TestoSearchState>();
                break;
            case StateName.TestoAttack:
                ChangeState<TestoAttackState>();
                break;
            case StateName.IdleSit:
                ChangeState<IdleSitState>();
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(stateName), stateName, null);
        }
    }

    #endregion

    /// <summary>
    /// Plain data describing one explosion; RagdollWithForce fills all four fields, and the ragdoll
    /// logic reads them from ExplosionForce.
    /// </summary>
    public class ExplosionForceToAdd
    {
        public float amount;
        public Vector3 position;
        public float radius;
        public float upwardsForce;
    }
    }
