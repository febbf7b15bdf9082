/*
 * Serializable record of one mission run, holding its scene, objectives, time, counters and
 * detection flag.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct MissionReportData
{
	public string sceneName;
	public List<Objective> objectives;
	public float time; public int alarms, kills, retries;
	public bool detected;
}
