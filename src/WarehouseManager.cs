/*
 * Runs the warehouse level: a countdown to catch the rocket, a welcome objective, and a choice
 * between two routes marked by checkpoints. It ends either at an exit that leads to the mission
 * report and unlocks the rocket level, or, if time runs out, in a launch sequence and player
 * death. Route progress moves a marker along the chosen route's checkpoints; reaching the last one
 * completes the route objectives and adds the catch objective.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using TMPro;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class RouteCheckpoints
{
    public Transform[] checkpoints;
}

public class WarehouseManager : Manager
{
    public static WarehouseManager instance;

    int selectedRoute;
    public Transform[] selectRouteMarkers;

    public RouteCheckpoints[] routeCheckpoints;

    /// <summary>
    /// Counted down in Update from its inspector value, starting as soon as the level runs.
    /// </summary>
    public float timeToCatchTheRocket;
    public float gameOverDialogueTime;

    public GameObject exitWarehouse;

    public Transform rocket;

    public GameObject rocketFlames;

    public Animator missileSiloAnimator;

    public TextMeshProUGUI countdownText;

    public override void Awake()
    {
        base.Awake();
        instance = this;

        countdownText.transform.root.gameObject.SetActive(true);
    }

    void Update()
    {
        if (timeToCatchTheRocket > 0f)
        {
            timeToCatchTheRocket = Mathf.Max(0f, timeToCatchTheRocket - Time.deltaTime);
        }
        else
        {
            timeToCatchTheRocket = 0f;
            // Disabling the component stops further Updates, so FailRocketCatch runs only once.
            enabled = false;

            FailRocketCatch();
        }

        string minutes = Mathf.FloorToInt(timeToCatchTheRocket/60).ToString();
        string seconds = Mathf.FloorToInt(timeToCatchTheRocket%60).ToString();

        if (seconds.Length == 1) seconds = "0" + seconds;

        countdownText.text = minutes + ":" + seconds;
    }

    public void GiveStartingObjectives()
    {
        ObjectiveSystem.instance.AddObjective("warehouse.slip_past_welcoming_party");
    }

    public void SlipPastWelcomingParty()
    {
        ObjectiveSystem.instance.CompleteObjective("warehouse.slip_past_welcoming_party");
        ObjectiveSystem.instance.AddObjective("warehouse.select_route_0");
        ObjectiveSystem.instance.AddObjective("warehouse.select_route_1");
    }

    public void SelectRoute(int id)
    {
        selectedRoute = id;
        // The route not taken is failed by picking the other of the two ids, so only route ids 0
        // and 1 are handled.
        ObjectiveSystem.instance.FailObjective(id == 0 ? "warehouse.select_route_1" : "warehouse.select_route_0");
        RouteCheckpoint(0);
    }

    /// <summary>
    /// Hides checkpoints 0 to id-1 and moves the route marker to checkpoint id+1; when no
    /// checkpoint follows, the rocket counts as found. For example, with 4 checkpoints, id 1 hides
    /// 0 and marks 2, while id 3 gives 4 ≥ 4 and calls RocketFound.
    /// </summary>
    public void RouteCheckpoint(int id)
    {
        for (int i = 0; i < id; i++)
        {
            routeCheckpoints[selectedRoute].checkpoints[i].gameObject.SetActive(false);
        }
        if (id + 1 >= routeCheckpoints[selectedRoute].checkpoints.Length)
        {
            RocketFound();
        }
        else
        {
            selectRouteMarkers[selectedRoute].position = routeCheckpoints[selectedRoute].checkpoints[id + 1].position;
        }
    }

    /// <summary>
    /// Hides every checkpoint of both routes. CompleteObjective is called for both route ids, but
    /// the failed one is no longer current, so only the chosen one completes.
    /// </summary>
    public void RocketFound()
    {
        foreach (Transform t in routeCheckpoints[0].checkpoints)
        {
            t.gameObject.SetActive(false);
        }
        foreach (Transform t in routeCheckpoints[1].checkpoints)
        {
            t.gameObject.SetActive(false);
        }

        ObjectiveSystem.instance.CompleteObjective("warehouse.select_route_0");
        ObjectiveSystem.instance.CompleteObjective("warehouse.select_route_1");
        ObjectiveSystem.instance.AddObjective("warehouse.rocketcatch");
    }



    /// <summary>
    /// Locks the exit, starts the launch and kills the player after gameOverDialogueTime seconds.
    /// </summary>
    public void FailRocketCatch()
    {
        ObjectiveSystem.instance.FailObjective("warehouse.rocketcatch");

        DialogueManager.instance.PlayDialogue("warehouse.rocketfail", true);

        exitWarehouse.SetActive(false);

        StartCoroutine(LaunchRocket());

        Invoke(nameof(GameOver), gameOverDialogueTime);
    }

    public void GameOver()
    {
        GameManager.instance.PlayerDied();
    }

    /// <summary>
    /// Shakes the rocket within ±0.05 on local x and z for 3 seconds, lighting the flames after 0.5
    /// s, then restores its position. It then climbs along its own up axis from 1 unit/s, speeding
    /// up by 10 units/s every second, until local y passes 250.
    /// </summary>
    IEnumerator LaunchRocket()
    {
        missileSiloAnimator.enabled = false;


        Vector3 pos = rocket.localPosition;

        for (float t = 0; t < 3; t += Time.deltaTime)
        {
            rocket.localPosition = new Vector3(pos.x + UnityEngine.Random.Range(-0.05f, 0.05f), pos.y, pos.z + UnityEngine.Random.Range(-0.05f, 0.05f));
            if (t > 0.5f) rocketFlames.SetActive(true);
            yield return null;
        }

        rocket.localPosition = pos;

        float speed = 1;
        while (true)
        {
            rocket.Translate(0, speed * Time.deltaTime, 0);
            speed += Time.deltaTime * 10;


            yield return null;

            if (rocket.localPosition.y > 250)
            {
                break;
            }
        }
    }


    public void ExitWarehouse()
    {
        // Stops the countdown, so it cannot run out and fail the catch during the fade.
        enabled = false;
        FaderCanvas.instance.FadeOut(1f);
        ObjectiveSystem.instance.CompleteObjective("warehouse.rocketcatch");

        if (MissionReportTracker.instance) MissionReportTracker.instance.SaveMissionReportData();

        Application.backgroundLoadingPriority = ThreadPriority.Low;

        // The scene change waits 1.5 s, past the end of the 1 s fade.
        Invoke(nameof(ChangeScene), 1.5f);
    }

    public void ChangeScene()
    {
        LevelFinished();
        // Stores RocketScene as NextLevel and unlocks it before the mission report loads.
        PlayerPrefs.SetString("NextLevel", "RocketScene");
        LevelProgressSerialization.UnlockLevel("RocketScene");
        SceneManager.LoadSceneAsync("MissionReportScene");
    }
}
