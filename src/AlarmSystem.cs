/*
 * Keeps the alarm state, advanced by MyUpdate, which AIDirector.Update calls each frame after
 * initialization. Alert starts an alarm, and VerifyPlayerPosition marks the player's location as
 * known and records it. While the location is known, the search timer is held at zero; five
 * seconds without a verify drop back to searching. The timer then runs until alarmDuration and
 * ResetAlert ends the alarm. A marker prefab shows the last known position during an alarm.
 */
using System;
using UnityEngine;

public class AlarmSystem : MonoBehaviour
{
    public bool PlayerLocationKnown { get; set; } = false;
    /// <summary>
    /// Seconds of searching before the alarm resets; a loaded save overwrites it.
    /// </summary>
    public float alarmDuration = 30f;
    public float searchRadius = 20f;

    [Header("Sound Effects")]
    public AudioSource audioSource;

    public bool AlarmActive { get; private set; }
    
    public float elapsedAlarmDuration = 0f;
    

    public Vector3 latestPlayerPosition;
    /// <summary>
    /// Reads Player.instance, so it must not be null when this is read.
    /// </summary>
    public float PlayerDistanceToLatestPlayerPosition => Vector3.Distance(Player.instance.transform.position, latestPlayerPosition);
    public Transform latestPlayerPositionEffectPrefab;
	/// <summary>
	/// Created in Init and not serialized by Unity.
	/// </summary>
	[NonSerialized]
    public Transform latestPlayerPositionEffect;
    public float elapsedTimeSinceLastVerify = 0;

    /// <summary>
    /// The marker is created on every call, with or without a save.
    /// </summary>
    public void Init(AIDirector aiDirector, Save.SaveData saveData = null)
    {
        latestPlayerPositionEffect = Instantiate(latestPlayerPositionEffectPrefab);
        latestPlayerPositionEffect.gameObject.SetActive(false);
        
        if (saveData != null)
        {
            alarmDuration = saveData.alarmData.alarmDuration;
            elapsedAlarmDuration = saveData.alarmData.elapsedAlarmDuration;
            elapsedTimeSinceLastVerify = saveData.alarmData.elapsedSinceVerify;
            latestPlayerPosition = saveData.alarmData.latestPlayerPosition;
            PlayerLocationKnown = saveData.alarmData.playerLocationKnown;
            AlarmActive = saveData.alarmData.alarmActive;
        }
    }
    
    public void MyUpdate()
    {
        if (!Player.instance)
        {
            return;
        }
        // Shown only during an alarm, and only while the player is more than 3 units from the last
        // known position, one unit above that spot.
        latestPlayerPositionEffect.position = latestPlayerPosition + Vector3.up;
        latestPlayerPositionEffect.gameObject.SetActive(AlarmActive && PlayerDistanceToLatestPlayerPosition > 3);

        if (AlarmActive == false)
        {
            return;
        }

        if (AlertStatusCanvas.instance)
        {
            AlertStatusCanvas.instance.UpdateAlarmDurationText(alarmDuration - elapsedAlarmDuration);
        }

        // Example: a verify at time 0 keeps the status at chasing for 5 seconds. With
        // alarmDuration 30, the reset then comes about 30 seconds later, around 35 seconds after
        // the last verify.
        if (PlayerLocationKnown)
        {
            if (AlertStatusCanvas.instance)
            {
                AlertStatusCanvas.instance.SetChasingStatus(); 
            }
            elapsedAlarmDuration = 0f;
            elapsedTimeSinceLastVerify += Time.deltaTime;
            if (elapsedTimeSinceLastVerify > 5f)
            {
                PlayerLocationKnown = false;
            }
        }
        else
        {
            if (AlertStatusCanvas.instance)
            {
                AlertStatusCanvas.instance.SetSearchingStatus();
            }
            elapsedAlarmDuration += Time.deltaTime;
        }

        if (elapsedAlarmDuration >= alarmDuration)
        {
            ResetAlert();
        }
    }

    /// <summary>
    /// A jingle already playing is not restarted.
    /// </summary>
    public void DetectJingle()
    {
        if (audioSource.isPlaying)
        {
            return;
        }
        audioSource.Play();
    }

    public void Detected()
    {
        // The line and jingle play only when the location was unknown. VerifyPlayerPosition calls
        // this before setting the flag, so they play once per change from unknown to known.
        if (PlayerLocationKnown)
        {
            return;
        }
        DialogueManager.instance.PlayOneLiner(DialogueManager.instance.GetOneLiner("Audrey", "Detected"));
        DetectJingle();

        if (MissionReportTracker.instance)
        {
            MissionReportTracker.instance.detected = true;
        }
    }

    public void Alert()
    {
        // Repeated calls during an alarm change nothing.
        if (AlarmActive)
        {
            return;
        }
        
        AlarmActive = true;
        DialogueManager.instance.PlayOneLiner(DialogueManager.instance.GetOneLiner("Audrey", "StartAlert"));

        if (MissionReportTracker.instance)
        {
            MissionReportTracker.instance.AddAlarm();
            MissionReportTracker.instance.detected = true;
        }
    }

    public void ResetAlert()
    {
        // The timer is zeroed so that the next alarm counts from the start.
        elapsedAlarmDuration = 0f;
        if (AlertStatusCanvas.instance)
        {
            AlertStatusCanvas.instance.ResetStatus();    
        }
        DialogueManager.instance.PlayOneLiner(DialogueManager.instance.GetOneLiner("Audrey", "ResetAlert"));
        AlarmActive = false;
    }
    
    /// <summary>
    /// Does not start an alarm by itself; it only refreshes the known position and the five-second
    /// window.
    /// </summary>
    public void VerifyPlayerPosition()
    {
        Detected();
        PlayerLocationKnown = true;
        latestPlayerPosition = Player.instance.transform.position;
        elapsedTimeSinceLastVerify = 0;
    }
}
