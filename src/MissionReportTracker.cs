/*
 * Tracks one run's mission stats: play time, alarms, kills, retries and detection. SetData
 * restores them from saved report data, and GetMissionReportData packs them with the active scene
 * name and completed objectives. SaveMissionReportData hands that package to
 * MissionReportDataSerialization.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MissionReportTracker : MonoBehaviour
{
    /// <summary>
    /// NonSerialized keeps these counters out of scene and inspector data, so they start at default
    /// values unless SetData runs.
    /// </summary>
    [System.NonSerialized] public float time;
    [System.NonSerialized] public int alarms;
    [System.NonSerialized] public int kills;
    [System.NonSerialized] public int retries;
    [System.NonSerialized] public bool detected;

    public static MissionReportTracker instance;

    private void Awake()
    {
        // The newest tracker replaces the static instance. Callers check it for null before
        // saving.
        instance = this;
    }

    private void Update()
    {
        // Time keeps counting while this component is enabled, and uses scaled time.
        time += Time.deltaTime;
    }

    public void AddAlarm()
    {
        alarms++;
    }

    public void AddKill()
    {
        kills++;
    }

    public void SetData(MissionReportData data)
    {
        // Restores every counter the report stores, so time and retries continue from the saved
        // values.
        time = data.time;
        kills = data.kills;
        retries = data.retries;
        alarms = data.alarms;
        detected = data.detected;
    }

    public MissionReportData GetMissionReportData()
    {
        return new MissionReportData
        {
            sceneName = SceneManager.GetActiveScene().name,
            time = time,
            kills = kills,
            retries = retries,
            alarms = alarms,
            detected = detected,
            // this first filters empty objectives, then groups them all by id, then picks the first
            // we use id, because the ObjectiveSystem's completedObjectives (which this function relies on) includes multiple instances of repeated objectives (used by Archives)
            objectives = ObjectiveSystem.instance
                            ? ObjectiveSystem.instance.completedObjectives
                                .Where(o => o is not null and { showOnMissionReport: true })
                                .GroupBy(o => o.id)
                                .Select(Enumerable.First).ToList()
                            : new List<Objective>()
        };
    }

    public void SaveMissionReportData()
    {
        MissionReportDataSerialization.SaveMissionReportData(GetMissionReportData());
    }
}
