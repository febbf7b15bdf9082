/*
 * Turns a mission report into a letter rank. The score starts at 100 and loses points for
 * detection, kills, alarms, overrunning the scene's target time and missed objectives. It is
 * stored through LevelProgressSerialization.BestScore and then mapped to a rank string. Scene and
 * objective data are loaded from Resources on every call.
 */
using UnityEngine;

public static class SpyRankCalculator
{
    public static string GetSpyScore(MissionReportData missionReportData)
    {
        float rawScore = CalculateSpyScore(missionReportData);
        return GetSpyScoreFromFloat(rawScore);
    }

    private static float CalculateSpyScore(MissionReportData data)
    {
        // Max points to be received.
        float spyScore = 100f;
        
        // Load scene data and find the entry for this scene.
        SceneDataSO sceneDataSO = Resources.Load("SceneData", typeof(SceneDataSO)) as SceneDataSO;
        SceneData sceneData = sceneDataSO.GetSceneData(data.sceneName);

        // If player was detected.
        if (data.detected)
        {
            spyScore -= 10f;
        }
        
        // If player killed.
        if (data.kills > 0)
        {
            spyScore -= 10f;
            // Any kill costs 10 plus 5 per kill, so 2 kills take 20 points off. Alarms cost 10
            // each, so the score can drop below zero.
            spyScore -= 5 * data.kills;
        }

        // If alarms were triggered.
        if (data.alarms > 0)
        {
            spyScore -= 10f * data.alarms;
        }

        // If player completed mission over target time.
        if (data.time > sceneData.targetTime)
        {
            spyScore -= 5f;
        }

        // Load objective data.
        ObjectiveDataSO objectiveDataSO = Resources.Load("ObjectiveData", typeof(ObjectiveDataSO)) as ObjectiveDataSO;

        // Cache the objectives.
        Objective[] possibleObjectives = null;
        
        // Find the possible objectives from data we know.
        foreach (var objectiveData in objectiveDataSO.objectiveData)
        {
            if (objectiveData.sceneName.Equals(data.sceneName))
            {
                // With no break, the last entry whose scene name matches is used.
                possibleObjectives = objectiveData.objectives;
            }
        }

        // Declare important objective counter.
        int totalImportantObjectiveCount = 0;

        // Declare completed objective counter.
        int totalCompletedObjectiveCount = 0;
        
        // Cache objectives
        if (data.sceneName.Equals("ArchivesScene"))
        {
            // ArchivesScene uses a fixed total of 2 and counts every reported objective flagged
            // showOnMissionReport as completed, without matching ids. Three or more such
            // objectives therefore still mean no objective penalty.
            totalImportantObjectiveCount = 2;

            foreach (var objective in data.objectives)
            {
                if (objective.showOnMissionReport)
                {
                    totalCompletedObjectiveCount += 1;
                }
            }
        }
        else if (possibleObjectives != null && possibleObjectives.Length > 0)
        {
            foreach (var possibleObjective in possibleObjectives)
            {
                if (possibleObjective.showOnMissionReport)
                {
                    totalImportantObjectiveCount += 1;
                    
                    foreach (var objective in data.objectives)
                    {
                        // Each reported objective with a matching id adds one, so a duplicate id
                        // in the report is counted twice.
                        if (possibleObjective.id.Equals(objective.id))
                        {
                            totalCompletedObjectiveCount += 1;
                        }
                    }
                }
            }
        }

        // Points deducted for not completing objectives.
        if (totalCompletedObjectiveCount < totalImportantObjectiveCount)
        {
            // Calculate percentage of tasks completed.
            float percentage = (float)totalCompletedObjectiveCount / totalImportantObjectiveCount;
            
            // The guard above means the total is at least 1 here, so the division is defined. For
            // example, 1 of 2 objectives gives 0.5 and costs 40 * 0.5 = 20 points, and none
            // completed costs the full 40.
            spyScore -= 40f * (1.0f - percentage);
        }
        
        Debug.Log("Total important objectives: " + totalImportantObjectiveCount);
        Debug.Log("Total completed objectives: " + totalCompletedObjectiveCount);
        Debug.Log("Your score was: " + spyScore);
        
        // The score is saved before the rank is computed, on every GetSpyScore call.
        LevelProgressSerialization.BestScore(data.sceneName, spyScore);
        
        return spyScore;
    }

    public static string GetSpyScoreFromFloat(float percentage)
    {
        // Thresholds are strict and checked from the top. For example, 100 minus 10 for detection
        // and 5 for time gives 85, which fails 89 but passes 74 and returns A; exactly 99 gives
        // SS.
        if (percentage > 99f)
        {
            return "SSS";
        }

        if (percentage > 94f)
        {
            return "SS";
        }

        if (percentage > 89f)
        {
            return "S";
        }

        if (percentage > 74f)
        {
            return "A";
        }

        if (percentage > 59f)
        {
            return "B";
        }

        if (percentage > 44f)
        {
            return "C";
        }
        
        // Default.
        return "F";
    }
}
