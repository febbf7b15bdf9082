/*
 * Chooses which good-ending cutscene to load as soon as the object wakes, based on the saved
 * Archives mission report and a PlayerPrefs flag.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GoodEndingDecider : MonoBehaviour
{
    void Awake()
    {
        if (!MissionReportDataSerialization.CheckIfMissionReportDataExists("ArchivesScene"))
        {
            Debug.LogError("Missing savedata for Archives");
            SceneManager.LoadScene("CutsceneEndingGoodEierkopAlive");
            return;
        }

        MissionReportData archives_data = MissionReportDataSerialization.GetMissionReportData("ArchivesScene");

        // The first matching objective in list order decides. If the report holds both an alive id
        // and the Cuba id, whichever comes first wins.
        foreach (Objective objective in archives_data.objectives)
        {
            if (objective.id.Equals("archives.eierkopf_london") || objective.id.Equals("archives.eierkopf_DC"))
            {
                SceneManager.LoadScene("CutsceneEndingGoodEierkopAlive");
                return;
            }
            else if (objective.id.Equals("archives.eierkopf_cuba"))
            {
                SceneManager.LoadScene("CutsceneEndingGoodEierkopfCuba");
                return;
            }
        }

        // Reached only when no listed objective matched. GetInt returns 0 for a missing key, which
        // picks the dead ending.
        if (PlayerPrefs.GetInt("EierkopfInHamsterWheel") == 1)
        {
            SceneManager.LoadScene("CutsceneEndingGoodEierkopfHamsterwheel");
        }
        else
        {
            SceneManager.LoadScene("CutsceneEndingGoodEierkopfDead");
        }
    }
}
