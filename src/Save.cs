/*
 * Writes and reads a per-scene JSON save in the persistent data folder, named after the active
 * scene plus "_save.json". Write collects a SaveData snapshot from the GameManager's player, the
 * ObjectiveSystem, the AI director's NPCs, picked items, open doors, the alarm system, the mission
 * report and the stored randoms. It then serializes that snapshot with Json.NET. Read deserializes
 * the same file into saveData and reports whether that worked. Vector3Ser and QuaternionSer carry
 * Unity vectors and rotations as plain float fields through implicit conversions.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.IO;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;

public class Save
{
    /// <summary>
    /// Supplies the player, AI director and randoms that Write reads; Read does not use it.
    /// </summary>
    private readonly GameManager game;
    /// <summary>
    /// Filled by a successful Read and left as it was when Read fails.
    /// </summary>
    public SaveData saveData;

    public Save(GameManager game)
    {
        this.game = game;
    }

    /// <summary>
    /// Every save file sits directly in this folder.
    /// </summary>
    static string path => Application.persistentDataPath;

    public static void Remove()
    {
        // Deletes only the active scene's save; File.Delete does not throw when that file is
        // absent.
        File.Delete(path + "/" + SceneManager.GetActiveScene().name + "_save.json");
    }

    public static bool SaveExistsForActiveScene => File.Exists(path + "/" + SceneManager.GetActiveScene().name + "_save.json");

    /// <summary>
    /// Deletes the save of each scene named here; a scene missing from this list keeps its file.
    /// </summary>
    public static void RemoveAll()
    {
        File.Delete(path + "/TrainScene_save.json");
        File.Delete(path + "/OfficeScene_save.json");
        File.Delete(path + "/OperationScene_save.json");
        File.Delete(path + "/LabsScene_save.json");
        File.Delete(path + "/ArchivesScene_save.json");
        File.Delete(path + "/ArchivesBossScene_save.json");
        File.Delete(path + "/LabsReduxScene_save.json");
        File.Delete(path + "/GeneralFatResidenceScene_save.json");
        File.Delete(path + "/LabsWarehouseScene_save.json");
        File.Delete(path + "/RocketScene_save.json");
        File.Delete(path + "/QuaternionScene_save.json");
    }

    public void Write()
    {
        // File.CreateText replaces any earlier save for this scene, and the using block closes the
        // file once Serialize returns.
        using (StreamWriter sw = File.CreateText(path + "/" + SceneManager.GetActiveScene().name + "_save.json"))
        {
            JsonSerializer serializer = new JsonSerializer();

            // Null objectives are dropped. Only PickableItems whose picked flag is set are saved,
            // keyed by saveID, so two such items with the same ID make ToDictionary throw. Open
            // doors are saved as the hash of their position.
            SaveData save = new SaveData
            {
                player = new SaveData.Player
                {
                    position = game.player.position,
                    rotation = game.player.rotation,
                    weapons = (from w in game.player.playerWeaponSystem.weapons select new SaveData.Player.Weapon { name = w.name, isEnabled = w.isEnabled, ammo = w.ammo }).ToList(),
                    currentWeapon = game.player.playerWeaponSystem.currentWeaponID,
                    health = game.player.playerHealthSystem.dataForSave,
                    shrunken = game.player.isShrunken || game.player.shrinkInProgress,
                    keycards = game.player.keycards,
                    floppies = game.player.floppies
                },
                completedObjectives = (from x in ObjectiveSystem.instance.completedObjectives where x != null select new SaveData.ObjectiveSaveData { id = x.id }).ToList(),
                failedObjectives = (from x in ObjectiveSystem.instance.failedObjectives where x != null select new SaveData.ObjectiveSaveData { id = x.id }).ToList(),
                currentObjectives = (from x in ObjectiveSystem.instance.currentObjectives where x != null select new SaveData.ObjectiveSaveData { id = x.id }).ToList(),
                objectivesToBeCompleted = (from x in ObjectiveSystem.instance.objectivesToBeCompleted where x != null select new SaveData.ObjectiveTBCSaveData { id = x.objectiveToComplete, next = x.nextObjectiveId }).ToList(),
                npcs = (from x in game.aiDirectorInstance.npcs 
                        select new SaveData.NpcSaveData() {
                                                            // state keeps only the type's full name, while
                                                            // previousState keeps the assembly-qualified name
                                                            // and is null when the NPC has no previous state.
                                                            position = x.transform.position,
                                                            rotation = x.transform.rotation,
                                                            npcType = x.npcType,
                                                            spawnId = x.spawnHash,
                                                            state = x.currentState.TypeForSave().FullName,
                                                            previousState = x.previousState?.TypeForSave().AssemblyQualifiedName,
                                                            isShrunken = x.@group.isShrunken,
                                                            patrolIndex = x.patrolIndex,
                                                            isHeld = x.@group.isHeld,
                                                            shouldSpawn = x.@group.shouldSpawn
                                                          }).ToList(),

                pickables = UnityEngine.Object.FindObjectsOfType<PickableItem>().Where(x => x.picked).ToDictionary(x => x.saveID, x => new SaveData.PickableSaveData { position = x.transform.position, rotation = x.transform.rotation, isHeld = x.isHeld}),

                openedDoors = UnityEngine.Object.FindObjectsOfType<ManualDoorAnim>().Where(x => x.isOn).Select(x => x.transform.position.GetHashCode()).ToList(),
                alarmData = new SaveData.AlarmData
                {
                    alarmActive = AIDirector.instance.AlarmSystem.AlarmActive,
                    alarmDuration = AIDirector.instance.AlarmSystem.alarmDuration,
                    elapsedAlarmDuration = AIDirector.instance.AlarmSystem.elapsedAlarmDuration,
                    latestPlayerPosition = AIDirector.instance.AlarmSystem.latestPlayerPosition,
                    playerLocationKnown = AIDirector.instance.AlarmSystem.PlayerLocationKnown,
                    elapsedSinceVerify = AIDirector.instance.AlarmSystem.elapsedTimeSinceLastVerify
                },

                missionReport = MissionReportTracker.instance.GetMissionReportData(),

				randoms = game.randoms,
                
                inventoryPickables = UnityEngine.Object.FindObjectsOfType<Ammo>().Select(x => x.saveID).ToList()
            };

            // Nested structs are written as objects of their public fields, so a position becomes
            // an object with x, y and z.
            serializer.Serialize(sw, save);
        }
    }

    /// <summary>
    /// Returns false on any exception, such as a missing file or malformed JSON.
    /// </summary>
    public bool Read()
    {
        try
        {
            using (StreamReader file = new StreamReader(path + "/" + SceneManager.GetActiveScene().name + "_save.json"))
            {
                JsonSerializer serializer = new JsonSerializer();

                using (JsonTextReader reader = new JsonTextReader(file))
                {
                    saveData = serializer.Deserialize<SaveData>(reader);

                }
            }

            return true;
        }
        catch
        {
            return false;
        }
    }
    
    /// <summary>
    /// Root of the JSON save; each field here is filled by Write.
    /// </summary>
    [System.Serializable]
    public class SaveData
    {
        public SaveData.Player player;
        public List<SaveData.ObjectiveSaveData> completedObjectives;
        public List<SaveData.ObjectiveSaveData> failedObjectives;
        public List<SaveData.ObjectiveSaveData> currentObjectives;
        public List<SaveData.ObjectiveTBCSaveData> objectivesToBeCompleted;
        public List<SaveData.NpcSaveData> npcs;
        public Dictionary<int, SaveData.PickableSaveData> pickables;
        public List<int> inventoryPickables;
        /// <summary>
        /// A door is identified only by its exact position.
        /// </summary>
        public List<int> openedDoors;
        public AlarmData alarmData;
        public MissionReportData missionReport;
        public List<int> randoms;
        
        /// <summary>
        /// One entry per NPC in the AI director's list; spawnId comes from the NPC's spawnHash.
        /// </summary>
        public class NpcSaveData
        {
            public Vector3Ser position;
            public QuaternionSer rotation;
            public NpcType npcType;
            public int spawnId;
            public bool dead;
            public string state;
            public string previousState;
            public bool isShrunken;
            public int patrolIndex;
            public bool isHeld;
            public bool shouldSpawn;
        }

        /// <summary>
        /// Alarm timers plus the last known player position.
        /// </summary>
        public struct AlarmData
        {
            public bool alarmActive;
            public float alarmDuration;
            public float elapsedAlarmDuration;

            public Vector3Ser latestPlayerPosition;

            public bool playerLocationKnown;
            public float elapsedSinceVerify;
        }

        public struct InventoryPickableSaveData
        {
            public int saveID;
        }

        public struct ObjectiveSaveData
        {
            public string id;
        }

        /// <summary>
        /// Pairs an objective to complete with the id of the objective that follows it.
        /// </summary>
        public struct ObjectiveTBCSaveData
        {
            public string id;
            public string next;
        }

        public struct PickableSaveData
        {
            public Vector3Ser position;
            public QuaternionSer rotation;
            public bool isHeld;
        }

        /// <summary>
        /// shrunken is also true while a shrink is still in progress.
        /// </summary>
        public struct Player
        {
            public Vector3Ser position;
            public QuaternionSer rotation;
            public List<SaveData.Player.Weapon> weapons;
            public int currentWeapon;
            public List<string> floppies;
            public List<int> keycards;
            public PlayerHealth.HealthData health;
            public bool shrunken;

            public struct Weapon
            {
                public string name;
                public bool isEnabled;
                public int ammo;
            }
        }
    }

    /// <summary>
    /// The implicit operators let Write assign a Vector3 directly and let a Vector3Ser be assigned
    /// back to a Vector3.
    /// </summary>
    public struct Vector3Ser
    {
        public float x;
        public float y;
        public float z;

        public static implicit operator Vector3Ser(Vector3 vec)
        {
            return new Vector3Ser { x = vec.x, y = vec.y, z = vec.z };
        }

        public static implicit operator Vector3(Vector3Ser vec)
        {
            return new Vector3(vec.x, vec.y, vec.z);
        }
    }
    /// <summary>
    /// Keeps all four quaternion components, so no conversion through Euler angles takes place.
    /// </summary>
    public struct QuaternionSer
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public static implicit operator QuaternionSer(Quaternion vec)
        {
            return new QuaternionSer { x = vec.x, y = vec.y, z = vec.z, w = vec.w };
        }

        public static implicit operator Quaternion(QuaternionSer vec)
        {
            return new Quaternion(vec.x, vec.y, vec.z, vec.w);
        }
    }
}
