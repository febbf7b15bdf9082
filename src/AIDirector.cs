/*
 * Turns the scene's NpcSpawn markers into NPC instances and tracks them, and runs the AlarmSystem
 * each frame. Each spawned controller is wrapped in an NpcGroup that pairs its normal form with an
 * optional shrunken twin. The group is then filed in a per-type list or single field, which later
 * decides what ActivateNpcs turns on and where the shrink and unshrink lookups search. Initialize
 * must run first, optionally with save data that filters, places and restores NPCs. Update does
 * nothing before it. Shrinking and unshrinking swap which form of a group is live, behind a
 * ShrinkEffect and a coroutine delay.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AIDirector : MonoBehaviour
{
    /// <summary>
    /// Set in Initialize, so it stays null until the first director has been initialized.
    /// </summary>
    public static AIDirector instance;
    
    /// <summary>
    /// SpawnPuppet searches this array for the first entry whose npcType and npcId both match.
    /// </summary>
    public Puppet[] puppets;
    
    /// <summary>
    /// Each array is indexed by NpcSpawn.forceNpcId, or by a random index when that id is -1.
    /// </summary>
    public GameObject[] npcAgentPrefabs;
    public GameObject[] npcScientistPrefabs;
    public GameObject[] npcConductorPrefabs;
    public GameObject[] npcStasiPrefabs;
    public GameObject npcHeadScientistPrefab;
    public GameObject npcOfficeManagerPrefab;
    public GameObject npcTrainGeneralPrefab;
    public GameObject npcTrainHeadScientistPrefab;
    public GameObject npcTestoPrefab;
    public GameObject npcHackerPrefab;
    /// <summary>
    /// Instantiated for every shrink and unshrink; the instance must carry a ShrinkEffect
    /// component.
    /// </summary>
    [Header("Prefabs")]
    public Transform shrinkEffect;
    
    // NPCs
    private NpcGroup npcOfficeManager;
    /// <summary>
    /// Each single-NPC field holds only the group spawned last for its type. A second spawn of that
    /// type overwrites it, and ActivateNpcs then activates only the later one.
    /// </summary>
    private NpcGroup npcHeadScientist;
    private NpcGroup npcHeadScientistTrain;
    private NpcGroup npcGeneralFatTrain;
    private NpcGroup npcTesto;
    private NpcGroup npcHackerGroup;
    public ItemFinder ItemFinder { get; private set; }
    public AlarmSystem AlarmSystem { get; private set; }
    public EnemyNavigationHelper EnemyNavigationHelper { get; private set; }
    public Player Player { get; private set; }

    /// <summary>
    /// Holds agent and Stasi groups whose spawn had activateInstantly set, plus any added through
    /// AddNpcToActiveList. Activation, the shrink lookups and both agent queries all read it.
    /// </summary>
    private List<NpcGroup> activeNpcAgents = new();
    public List<NpcGroup> ActiveNpcAgents => activeNpcAgents;
    private List<NpcGroup> npcScientists = new();
    private List<NpcGroup> npcConductors = new();

    /// <summary>
    /// Every spawned controller in its normal form, including late spawns and NPCs restored as
    /// shrunken.
    /// </summary>
    public List<BaseNpcController> npcs = new();

    /// <summary>
    /// Keeps Update idle until Initialize has completed.
    /// </summary>
    private bool initialized;

    /// <summary>
    /// The sibling components are fetched and the static instance set before spawning. ItemFinder
    /// and AlarmSystem are initialized only after all NPCs exist. The same save data restores both
    /// the NPCs and the alarm state.
    /// </summary>
    public void Initialize(Save.SaveData saveData = null)
    {
        ItemFinder = GetComponent<ItemFinder>();
        AlarmSystem = GetComponent<AlarmSystem>();
        EnemyNavigationHelper = GetComponent<EnemyNavigationHelper>();
        instance = this;
        // Player.instance may not exist yet at this point, so Update keeps retrying while it is
        // null.
        Player = Player.instance;
        InitNpcSpawns(saveData);
        ItemFinder.Init(this);
        AlarmSystem.Init(this, saveData);
        initialized = true;
    }

    private void Update()
    {
        if (!initialized)
        {
            return;
        }

        // Picks up a Player created after Initialize.
        if (Player == null)
        {
            Player = Player.instance;
        }

        AlarmSystem.MyUpdate();
    }

    public void AddNpcToActiveList(NpcGroup group)
    {
        // No duplicate check: a group added twice is activated twice by ActivateNpcs, and
        // List.Remove takes out only its first occurrence.
        ActiveNpcAgents.Add(group);
    }
    
    public void RemoveNpcFromActiveList(NpcGroup group)
    {
        ActiveNpcAgents.Remove(group);
    }

    #region Spawn Npc

    /// <summary>
    /// Spawns the NPC of a spawn point turned on after the level start, and activates it.
    /// </summary>
    public void SpawnLateNpc(NpcSpawn npcSpawn)
    {
        // Null save data makes the spawn fresh, and passing the spawn explicitly skips the
        // scene-wide search.
        InitNpcSpawns(null, npcSpawn);
        ActivateNpcGroup(npcSpawn.LinkedNpcGroup);
    }

    private void InitNpcSpawns(Save.SaveData saveData = null, params NpcSpawn[] npcSpawns)
    {
        // With no spawns passed, every NpcSpawn in the scene is used. FindObjectsOfType returns
        // only active objects by default, so the check below matters mostly for explicitly passed
        // spawns.
        if (npcSpawns.Length == 0) npcSpawns = FindObjectsOfType<NpcSpawn>();
        foreach (var npcSpawn in npcSpawns)
        {
            if (!npcSpawn.gameObject.activeInHierarchy)
            {
                continue;
            }
            
            // A save that has NPC records acts as a whitelist: a spawn without a matching record,
            // or whose record has shouldSpawn false, is skipped. With null save data or an empty
            // list, every active spawn spawns.
            if (saveData != null && saveData.npcs.Count > 0)
            {
                // If several records share an id, the first one wins.
                var npcData = saveData.npcs.Where(x => x.spawnId == npcSpawn.IdForSave).FirstOrDefault();
                if (npcData == null || !npcData.shouldSpawn)
                {
                    continue;
                }
            }
            BaseNpcController npc = null;
            switch (npcSpawn.npcType)
            {
                case NpcType.Agent:
                    npc = SpawnAgents(npcSpawn);
                    break;
                case NpcType.Stasi:
                    npc = SpawnStasi(npcSpawn);
                    break;
                case NpcType.Scientist:
                    npc = SpawnScientists(npcSpawn);
                    break;
                case NpcType.OfficeManager:
                    npc = SpawnOfficeManager(npcSpawn);
                    break;
                case NpcType.HeadScientist:
                    npc = SpawnHeadScientist(npcSpawn);
                    break;
                case NpcType.Conductor:
                    npc = SpawnConductors(npcSpawn);
                    break;
                case NpcType.TrainGeneral:
                    npc = SpawnTrainGeneral(npcSpawn);
                    break;
                case NpcType.TrainHeadScientist:
                    npc = SpawnTrainHeadScientist(npcSpawn);
                    break;
                case NpcType.Testo:
                    npc = SpawnTesto(npcSpawn);
                    break;
                case NpcType.Hacker:
                    npc = SpawnHacker(npcSpawn);
                    break;
                default:
                    // An unhandled type throws out of the loop, so no spawn after it is processed.
                    throw new System.ArgumentOutOfRangeException();
            }

            // This id is also the key for the save lookup below.
            npc.spawnHash = npcSpawn.IdForSave;
            if (npcSpawn.isTutorial)
            {
                npc.isTutorial = true;
            }
            // Reassigned for every type; the agent and Stasi spawners have already set the same
            // group.
            npcSpawn.LinkedNpcGroup = npc.group;

            if (saveData != null && saveData.npcs.Count > 0)
            {
                // First cannot fail here, because spawnHash equals IdForSave and the filter above
                // already found a record for it.
                var npcData = saveData.npcs.Where(x => x.spawnId == npc.spawnHash).First();
                npc.transform.position = npcData.position;
                npc.transform.rotation = npcData.rotation;
                // The saved state is stored as a type name and rebuilt with its parameterless
                // constructor; a name that no longer resolves to a State type leaves the NPC
                // without a state, so activating it enters its starting state.
                var stateType = System.Type.GetType(npcData.state);
                npc.currentState = stateType == null ? null : System.Activator.CreateInstance(stateType) as State;
                // With no saved previous state, previousState keeps whatever the controller's Init
                // left.
                if (npcData.previousState != null)
                {
                    var previousStateType = System.Type.GetType(npcData.previousState);
                    npc.previousState = previousStateType == null ? null : System.Activator.CreateInstance(previousStateType) as State;
                }

                npc.patrolIndex = npcData.patrolIndex;
                npc.group.isHeld = npcData.isHeld;
                npc.group.shouldSpawn = npcData.shouldSpawn;
                // The NPC is shrunk immediately, before ActivateNpcs runs. Its group is already in
                // the per-type list the spawner filled, so SetShrinkThisNpc's lookups find it.
                if (npcData.isShrunken)
                {
                    SetShrinkThisNpc(npc);
                }
            }


            // The normal-form controller is stored even when it was restored as shrunken.
            npcs.Add(npc);
        }
    }

    private BaseNpcController SpawnAgents(NpcSpawn npcSpawn)
    {
        // Random.Range with int bounds excludes the maximum, so 3 prefabs give index 0, 1 or 2.
        // Any forced id other than -1 is used directly and must be within the array.
        var normalNpc = Instantiate(npcAgentPrefabs[
            npcSpawn.forceNpcId == -1 ? Random.Range(0, npcAgentPrefabs.Length) : npcSpawn.forceNpcId],
            npcSpawn.transform.position, npcSpawn.transform.rotation).GetComponentInChildren<NpcAgent>();

        // Unity's object-to-bool test; without a route the prefab keeps its own value.
        if (npcSpawn.patrolRoute)
        {
            normalNpc.patrolRoute = npcSpawn.patrolRoute;
        }
        normalNpc.DefaultState = npcSpawn.defaultState;
        normalNpc.StartingState = npcSpawn.startingState;
        if (npcSpawn.isTutorial)
        {
            normalNpc.isTutorial = true;
        }
        
        var npcGroup = CreateAndInitNpcGroup(normalNpc);
        // Agents without activateInstantly enter no list here, so ActivateNpcs never turns them
        // on. They remain reachable through the spawn's LinkedNpcGroup.
        if (npcSpawn.activateInstantly)
        {
            ActiveNpcAgents.Add(npcGroup);
        }
        npcSpawn.LinkedNpcGroup = npcGroup;

        return normalNpc;
    }
    /// <summary>
    /// Built like an agent, with the same NpcAgent component, but also registered with
    /// QuaternionManager when one exists.
    /// </summary>
    private BaseNpcController SpawnStasi(NpcSpawn npcSpawn)
    {
        var normalNpc = Instantiate(npcStasiPrefabs[
            npcSpawn.forceNpcId == -1 ? Random.Range(0, npcStasiPrefabs.Length) : npcSpawn.forceNpcId],
            npcSpawn.transform.position, npcSpawn.transform.rotation).GetComponentInChildren<NpcAgent>();

        if (npcSpawn.patrolRoute)
        {
            normalNpc.patrolRoute = npcSpawn.patrolRoute;
        }
        normalNpc.DefaultState = npcSpawn.defaultState;
        normalNpc.StartingState = npcSpawn.startingState;
        if (npcSpawn.isTutorial)
        {
            normalNpc.isTutorial = true;
        }
        
        var npcGroup = CreateAndInitNpcGroup(normalNpc);
        if (npcSpawn.activateInstantly)
        {
            ActiveNpcAgents.Add(npcGroup);
            // Instantly active Stasi go to normalGuards and the rest to ddrGuards.
            if (QuaternionManager.instance)
            {
                QuaternionManager.instance.normalGuards.Add(normalNpc);
            }
        }
        else
        {
            if (QuaternionManager.instance)
            {
                QuaternionManager.instance.ddrGuards.Add(normalNpc);
            }
        }

        npcSpawn.LinkedNpcGroup = npcGroup;

        return normalNpc;
    }

    private BaseNpcController SpawnScientists(NpcSpawn npcSpawn)
    {
        var normalNpc = Instantiate(npcScientistPrefabs[
            npcSpawn.forceNpcId == -1 ? Random.Range(0, npcScientistPrefabs.Length) : npcSpawn.forceNpcId],
            npcSpawn.transform.position,
            npcSpawn.transform.rotation).GetComponentInChildren<NpcScientist>();

        if (npcSpawn.workingRoute)
        {
            normalNpc.workingRoute = npcSpawn.workingRoute;
        }
        normalNpc.DefaultState = npcSpawn.defaultState;
        normalNpc.StartingState = npcSpawn.startingState;
        
        // Scientists are always listed, and therefore always activated by ActivateNpcs.
        npcScientists.Add(CreateAndInitNpcGroup(normalNpc));
        return normalNpc;
    }

    /// <summary>
    /// Single-prefab spawners from here on ignore forceNpcId.
    /// </summary>
    private BaseNpcController SpawnHeadScientist(NpcSpawn npcSpawn)
    {
        var normalNpc = Instantiate(npcHeadScientistPrefab,
                npcSpawn.transform.position,
                npcSpawn.transform.rotation)
            .GetComponentInChildren<NpcHeadScientist>();
        
        if (npcSpawn.workingRoute)
        {
            normalNpc.workingRoute = npcSpawn.workingRoute;
        }
        normalNpc.DefaultState = npcSpawn.defaultState;
        normalNpc.StartingState = npcSpawn.startingState;
        npcHeadScientist = CreateAndInitNpcGroup(normalNpc);
        return normalNpc;
    }
    
    private BaseNpcController SpawnOfficeManager(NpcSpawn npcSpawn)
    {
        var normalNpc = Instantiate(npcOfficeManagerPrefab,
                npcSpawn.transform.position,
                npcSpawn.transform.rotation)
            .GetComponentInChildren<NpcOfficeManager>();

        if (npcSpawn.patrolRoute)
        {
            normalNpc.patrolRoute = npcSpawn.patrolRoute;
        }
        normalNpc.DefaultState = npcSpawn.defaultState;
        normalNpc.StartingState = npcSpawn.startingState;
        npcOfficeManager = CreateAndInitNpcGroup(normalNpc);
        return normalNpc;
    }

    private BaseNpcController SpawnConductors(NpcSpawn npcSpawn)
    {
        var normalNpc = Instantiate(npcConductorPrefabs[
            npcSpawn.forceNpcId == -1 ? Random.Range(0, npcConductorPrefabs.Length) : npcSpawn.forceNpcId],
            npcSpawn.transform.position,
            npcSpawn.transform.rotation).GetComponentInChildren<NpcConductor>();

        if (npcSpawn.patrolRoute)
        {
            normalNpc.patrolRoute = npcSpawn.patrolRoute;
        }
        normalNpc.DefaultState = npcSpawn.defaultState;
        normalNpc.StartingState = npcSpawn.startingState;
        npcConductors.Add(CreateAndInitNpcGroup(normalNpc));

        return normalNpc;
    }

    /// <summary>
    /// Train NPCs get no route from the spawn.
    /// </summary>
    private BaseNpcController SpawnTrainGeneral(NpcSpawn npcSpawn)
    {
        var normalNpc = Instantiate(npcTrainGeneralPrefab,
                npcSpawn.transform.position,
                npcSpawn.transform.rotation)
            .GetComponentInChildren<NpcTrain>();

        normalNpc.DefaultState = npcSpawn.defaultState;
        normalNpc.StartingState = npcSpawn.startingState;
        npcGeneralFatTrain = CreateAndInitNpcGroup(normalNpc);

        return normalNpc;
    }

    private BaseNpcController SpawnTrainHeadScientist(NpcSpawn npcSpawn)
    {
        var normalNpc = Instantiate(npcTrainHeadScientistPrefab,
                npcSpawn.transform.position,
                npcSpawn.transform.rotation)
            .GetComponentInChildren<NpcTrain>();

        normalNpc.DefaultState = npcSpawn.defaultState;
        normalNpc.StartingState = npcSpawn.startingState;
        npcHeadScientistTrain = CreateAndInitNpcGroup(normalNpc);

        return normalNpc;
    }
    
    private BaseNpcController SpawnTesto(NpcSpawn npcSpawn)
    {
        var normalNpc = Instantiate(npcTestoPrefab,
                npcSpawn.transform.position,
                npcSpawn.transform.rotation)
            .GetComponentInChildren<NpcTesto>();

        if (npcSpawn.patrolRoute)
        {
            normalNpc.patrolRoute = npcSpawn.patrolRoute;
        }
        normalNpc.DefaultState = npcSpawn.defaultState;
        normalNpc.StartingState = npcSpawn.startingState;
        npcTesto = CreateAndInitNpcGroup(normalNpc);
        return normalNpc;
    }
    
    private BaseNpcController SpawnHacker(NpcSpawn npcSpawn)
    {
        var normalNpc = Instantiate(npcHackerPrefab,
                npcSpawn.transform.position,
                npcSpawn.transform.rotation)
            .GetComponentInChildren<NpcHacker>();

        normalNpc.DefaultState = npcSpawn.defaultState;
        normalNpc.StartingState = npcSpawn.startingState;
        npcHackerGroup = CreateAndInitNpcGroup(normalNpc);
        return normalNpc;
    }

    #endregion Spawn Npc

    /// <summary>
    /// The whole root hierarchy is disabled, because the controller may sit on a child object. The
    /// normal controller's group is assigned after its Init, the shrunken twin's before its Init.
    /// The twin is created at the normal form's pose and disabled too.
    /// </summary>
    private NpcGroup CreateAndInitNpcGroup(BaseNpcController normalNpc)
    {
        var npcGroup = new NpcGroup();
        npcGroup.normalNpc = normalNpc;
        normalNpc.Init();
        normalNpc.transform.root.gameObject.SetActive(false);
        normalNpc.group = npcGroup;
        if (normalNpc.shrunkenVersion != null)
        {
            var shrunkenNpc = Instantiate(normalNpc.shrunkenVersion, normalNpc.transform.position, normalNpc.transform.rotation).GetComponentInChildren<BaseNpcController>();
            npcGroup.shrunkenNpc = shrunkenNpc;
            shrunkenNpc.group = npcGroup;
            shrunkenNpc.Init();
            shrunkenNpc.transform.root.gameObject.SetActive(false);
        }
        return npcGroup;
    }

    /// <summary>
    /// Order: instant agents, scientists, conductors, then the single NPCs.
    /// </summary>
    public void ActivateNpcs()
    {
        foreach (var npcGroup in ActiveNpcAgents)
        {
            ActivateNpcGroup(npcGroup);
        }

        foreach (var npcGroup in npcScientists)
        {
            ActivateNpcGroup(npcGroup);
        }
        
        foreach (var npcGroup in npcConductors)
        {
            ActivateNpcGroup(npcGroup);
        }

        // The single NPCs that can be shrunk (the office manager, the head scientist and the
        // hacker) are activated in the form their group is in; the others in their normal form.
        if (npcOfficeManager != null)
        {
            ActivateNpcGroup(npcOfficeManager);
        }
        if (npcHeadScientist != null)
        {
            ActivateNpcGroup(npcHeadScientist);
        }
        if (npcGeneralFatTrain != null)
        {
            npcGeneralFatTrain.normalNpc.Activate();
        }

        if (npcHeadScientistTrain != null)
        {
            npcHeadScientistTrain.normalNpc.Activate();
        }
        
        if (npcTesto != null)
        {
            npcTesto.normalNpc.Activate();
        }
        
        if (npcHackerGroup != null)
        {
            ActivateNpcGroup(npcHackerGroup);
        }
    }

    public void ActivateNpcGroup(NpcGroup npcGroup)
    {
        // The group's isShrunken flag picks which of its two forms is activated.
        if (npcGroup.isShrunken)
        {
            npcGroup.shrunkenNpc.Activate();
        }
        else
        {
            npcGroup.normalNpc.Activate();
        }
    }

    /// <summary>
    /// The controller's own group is taken (the lists searched below hold the same groups); a group
    /// without a shrunken version leads to a null reference below.
    /// </summary>
    public void ShrinkThisNpc(BaseNpcController npcController, Vector3 pos)
    {
        // The normal form is switched off at once, while the shrunken twin appears only after the
        // effect's duration. Later matches in the searches below override earlier ones.
        npcController.Deactivate();
        NpcGroup npcGroup = npcController.group;
        foreach (var npc in ActiveNpcAgents)
        {
            if (npc.normalNpc == npcController)
            {
                npcGroup = npc;
                break;
            }
        }

        foreach (var npc in npcScientists)
        {
            if (npc.normalNpc == npcController)
            {
                npcGroup = npc;
                break;
            }
        }
        
        if (npcHeadScientist != null && npcHeadScientist.normalNpc == npcController)
        {
            npcGroup = npcHeadScientist;
        }
        
        if (npcHackerGroup != null && npcHackerGroup.normalNpc == npcController)
        {
            npcGroup = npcHackerGroup;
        }
        
        // The flag is set before the twin is active, so an ActivateNpcGroup call during the delay
        // would activate it early.
        npcGroup.isShrunken = true;

        var effect = Instantiate(shrinkEffect, pos,
            npcController.transform.rotation).GetComponent<ShrinkEffect>();
        effect.Shrink();

        // The coroutine runs on the director and stops if the director's GameObject is disabled or
        // destroyed.
        StartCoroutine(ActivateShrunkenVersion(npcGroup.shrunkenNpc, effect));
    }
    
    /// <summary>
    /// Immediate shrink used when restoring a save: no effect or delay.
    /// </summary>
    public void SetShrinkThisNpc(BaseNpcController npcController)
    {
        npcController.Deactivate();
        NpcGroup npcGroup = npcController.group;
        foreach (var npc in ActiveNpcAgents)
        {
            if (npc.normalNpc == npcController)
            {
                npcGroup = npc;
                break;
            }
        }

        foreach (var npc in npcScientists)
        {
            if (npc.normalNpc == npcController)
            {
                npcGroup = npc;
                break;
            }
        }
        
        if (npcHeadScientist != null && npcHeadScientist.normalNpc == npcController)
        {
            npcGroup = npcHeadScientist;
        }
        
        npcGroup.isShrunken = true;
        // Only the position is copied from the normal form; the twin keeps the rotation it was
        // created with.
        npcGroup.shrunkenNpc.Activate();
        npcGroup.shrunkenNpc.transform.position = npcGroup.normalNpc.transform.position;
    }

    /// <summary>
    /// The puppet is chosen by the npcId on the shrunken prefab's ShrunkenNpcPickup. Clearing
    /// shouldSpawn on the group makes a save taken afterwards skip this spawn on reload. Both
    /// ReservedToilet and shrunkenVersion must be set.
    /// </summary>
    public void ToiletShrink(BaseNpcController npcController)
    {
        if (SteamworksManager.Instance)
        {
            SteamworksManager.Instance.UnlockAchievement("SHRINK_GUARD_TOILET");
        }
        SpawnPuppet(npcController.npcType, npcController.shrunkenVersion.root.GetComponentInChildren<ShrunkenNpcPickup>().npcId, npcController.ReservedToilet);
        npcController.ReservedToilet.Reserver = null;
        npcController.group.shouldSpawn = false;
        npcController.Deactivate();
    }

    public void SpawnPuppet(NpcType type, int id, Toilet toilet)
    {
        Debug.Log("Type: " + type + ", id: " + id + ", toilet: " + toilet);
        // Only the first matching puppet is spawned; with no match nothing happens.
        foreach (var puppet in puppets)
        {
            if (puppet.npcType == type && puppet.npcId == id) 
            {
                var spawnedPuppet = Instantiate(puppet, toilet.PuppetSpawnPosition, Quaternion.identity);
                spawnedPuppet.Fall();
                break;
            }
        }
    }

    private IEnumerator ActivateShrunkenVersion(BaseNpcController shrunkenVersion, ShrinkEffect shrinkEffect)
    {
        // The pose is read before the wait, from the spawned effect instance.
        var correctPos = shrinkEffect.transform.position;
        var correctRot = shrinkEffect.transform.rotation;
        yield return new WaitForSeconds(shrinkEffect.effectDuration);
        shrunkenVersion.transform.position = correctPos;
        shrunkenVersion.transform.rotation = correctRot;
        shrunkenVersion.Activate();
    }

    public void UnshrinkThisNpc(BaseNpcController npcController)
    {
        // Searches by shrunkenNpc, the reverse of the shrink lookup. isShrunken is cleared at
        // once, although the normal form returns only after the delay.
        npcController.Deactivate();
        NpcGroup npcGroup = npcController.group;
        foreach (var npc in ActiveNpcAgents)
        {
            if(npc.shrunkenNpc == npcController)
            {
                npcGroup = npc;
                break;
            }
        }

        foreach (var npc in npcScientists)
        {
            if(npc.shrunkenNpc == npcController)
            {
                npcGroup = npc;
                break;
            }
        }
        
        if (npcHeadScientist != null && npcHeadScientist.shrunkenNpc == npcController)
        {
            npcGroup = npcHeadScientist;
        }

        var effect = Instantiate(shrinkEffect, npcController.transform.position,
            npcController.transform.rotation).GetComponent<ShrinkEffect>();
        
        effect.Unshrink();
        npcGroup.isShrunken = false;
        StartCoroutine(ActivateNormalVersion(npcGroup.normalNpc, effect));
    }

    private IEnumerator ActivateNormalVersion(BaseNpcController normalVersion, ShrinkEffect shrinkEffect)
    {
        var correctPos = shrinkEffect.transform.position;
        var correctRot = shrinkEffect.transform.rotation;
        yield return new WaitForSeconds(shrinkEffect.effectDuration);
        normalVersion.transform.position = correctPos;
        normalVersion.transform.rotation = correctRot;
        // The pathfinding component is also teleported, so that movement resumes from the restored
        // spot and not from where the normal form was deactivated.
        normalVersion.AiPath.Teleport(correctPos, true);
        normalVersion.Activate();
    }

    public NpcAgent GetClosestAvailableAgent(BaseNpcController npc, Vector3 myPosition)
    {
        // The caller is excluded. Squared distance gives the same order as distance without a
        // square root.
        var closestAvailableAgent = ActiveNpcAgents.Where(x => x.normalNpc != npc && x.normalNpc.IsAvailable)
            .OrderBy(x => Vector3.SqrMagnitude(x.normalNpc.transform.position - myPosition))
            .FirstOrDefault();

        if (closestAvailableAgent != null)
        {
            // The cast throws InvalidCastException if the closest group's controller is not an
            // NpcAgent, which groups added through AddNpcToActiveList need not be.
            return (NpcAgent) closestAvailableAgent.normalNpc;
        }

        return null;
    }

    public void Suspicion(Vector3 targetPos, bool approach)
    {
        // Only agents strictly within the range count. For example, with agents 3 and 10 units
        // away, false (4) reaches only the first and true (30) reaches both. Either way only the
        // single closest agent is notified.
        float maxDistance = approach ? 30 : 4f;
        var closestAvailableAgent = ActiveNpcAgents
            .Where(x => x.normalNpc.IsAvailable && Vector3.Distance(x.normalNpc.transform.position, targetPos) < maxDistance)
            .OrderBy(x=> Vector3.SqrMagnitude(x.normalNpc.transform.position - targetPos))
            .FirstOrDefault();

        if (closestAvailableAgent != null)
        {
            closestAvailableAgent.normalNpc.Suspicion(targetPos, approach);
        }
    }
}
