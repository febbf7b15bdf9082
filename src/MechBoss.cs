/*
 * Runs the boss's behaviour state machine once Activate has been called, stepping the grab arm
 * each active frame. Patrol rotation with IK aiming leads to a chase on sighting, and the chase
 * ends after 5 unseen seconds. A fade-out then returns to rotation. The field t is shared by every
 * state as its blend clock and is reset to 0 on each transition. BossDefeated stops all of this
 * and blacks out the lights.
 */
#pragma warning disable IDE0044
#pragma warning disable IDE0051
using UnityEngine;
using UnityEngine.Playables;
using RootMotion.FinalIK;

public class MechBoss : MonoBehaviour {

    public MechBossState CurrentState { get; set; }

    [Header("IK Aim assist transform")]
    public Transform aimAssistTransform;

    [Header("Rotating parts and settings")]
    [SerializeField] private Transform[] rotatingParts = default;
    [SerializeField] private float rotationSpeed = default;
	[SerializeField] private GameObject techHeadStuff = default;

    [Header("Colors")]
    [SerializeField] private Color searchColor = default;
    [SerializeField] private Color chaseColor = default;
    [SerializeField] private Color scanFriendlyColor = default;

    private CCDIK ccdik;
    private MechBossSight mechBossSight;
    private PlayableDirector playableDirector;
    private EnemyDialogueManager enemyDialogueManager;
    private MechBossColorManager mechBossColorManager;
    private MechBossGatlingGun mechBossGatlingGun;
    private MechBossGrab mechBossGrab;

    private float timeSinceLastPlayerSighting;
    private bool activated;
    private float t;

    private void Start()
    {
        ccdik = GetComponentInChildren<CCDIK>();
        playableDirector = GetComponent<PlayableDirector>();
        enemyDialogueManager = GetComponent<EnemyDialogueManager>();
        mechBossSight = GetComponentInChildren<MechBossSight>();
        mechBossColorManager = GetComponent<MechBossColorManager>();
        mechBossGatlingGun = GetComponent<MechBossGatlingGun>();
        mechBossGrab = GetComponentInChildren<MechBossGrab>();

        CurrentState = MechBossState.RotateAround;
    }

    /// <summary>
    /// Starts the attached timeline; activation itself happens only through Activate.
    /// </summary>
    public void BossTriggerEntered()
    {
        playableDirector.Play();
    }

    public void BossDefeated()
    {
        activated = false;
		mechBossColorManager.CurrentColor = Color.black;
		techHeadStuff.SetActive(false);
    }

    public void Activate()
    {
        activated = true;
        enemyDialogueManager.PlayAudioClipForEvent("Search", true);
        mechBossColorManager.CurrentColor = searchColor;
    }

    void Update()
    {
        if (!activated)
            return;
        mechBossGrab.MyUpdate();
        switch (CurrentState)
        {
            case MechBossState.RotateAround: RotateAround(); break;
            // This state does nothing each frame.
            case MechBossState.ScanGuard: break;
            case MechBossState.ChasePlayer: ChasePlayer(); break;
            case MechBossState.StopChase: StopChase(); break;
        }
    }

    private void RotateAround()
    {
        // Rotate defaults to local space, so the part spins around its own forward axis.
        rotatingParts[0].Rotate(Vector3.forward * rotationSpeed * Time.deltaTime);
        ccdik.enabled = true;
        ccdik.solver.target = aimAssistTransform;
        t += Time.deltaTime;
        // Lerp clamps t, so the IK weight reaches full after 1 s and stays there while t keeps
        // growing.
        ccdik.solver.IKPositionWeight = Mathf.Lerp(0f, 1f, t);

        if (!mechBossSight.PlayerInSight)
            return;

        timeSinceLastPlayerSighting = 0f;
        CurrentState = MechBossState.ChasePlayer;
        enemyDialogueManager.PlayAudioClipForEvent("Detected", true);
        AIDirector.instance.AlarmSystem.Detected();
        t = 0f;
    }

    private void ChasePlayer()
    {
        enemyDialogueManager.PlayAudioClipForEvent("Detected", false);
        // Dividing by 5 stretches the IK and colour blends over 5 s; since leaving the chase needs
        // more than 5 unseen seconds, both are full by then.
        t += Time.deltaTime / 5f;
        ccdik.solver.IKPositionWeight = Mathf.Lerp(0f, 1f, t);
        mechBossColorManager.CurrentColor = Color.Lerp(searchColor, chaseColor, t);
        ccdik.solver.target = Player.instance.centerOfBodyTransform;
        ccdik.enabled = true;
        // This is called every frame, but StartFiringSequence ignores calls while a sequence is
        // running, so bursts follow one after another.
        mechBossGatlingGun.StartFiringSequence(5f);

        // The unseen timer starts over at each sighting during the chase.
        if (!mechBossSight.PlayerInSight)
            timeSinceLastPlayerSighting += Time.deltaTime;
        else
            timeSinceLastPlayerSighting = 0f;
        if (timeSinceLastPlayerSighting > 5f)
        {
            t = 0f;
            timeSinceLastPlayerSighting = 0f;
            CurrentState = MechBossState.StopChase;
        }
    }

    private void StopChase()
    {
        enemyDialogueManager.PlayAudioClipForEvent("StopChase", false);
        // Fades colour back to search over 5 s, while the IK solver is switched off from the first
        // frame.
        t += Time.deltaTime / 5f;
        ccdik.solver.IKPositionWeight = Mathf.Lerp(1f, 0f, t);
        mechBossColorManager.CurrentColor = Color.Lerp(chaseColor, searchColor, t);
        ccdik.solver.target = null;
        ccdik.enabled = false;

        if (t > 1f)
        {
            t = 0f;
            CurrentState = MechBossState.RotateAround;
        }
    }
}
