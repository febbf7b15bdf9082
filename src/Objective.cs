/*
 * Serializable objective definitions grouped by scene in a ScriptableObject asset.
 * GetObjectiveById searches every scene's list in order and returns the first objective whose id
 * matches, or null when none does.
 */
using System;
using UnityEngine;

[Serializable]
public class Objective
{
    public string id;
    public bool optional;
    public bool showOnMissionReport;
}

[Serializable]
public class ObjectiveData
{
    public string sceneName;
    public Objective[] objectives;
}

[CreateAssetMenu(menuName = "ObjectiveData")]
public class ObjectiveDataSO : ScriptableObject
{
    public ObjectiveData[] objectiveData;

    public Objective GetObjectiveById(string objectiveId)
    {
        // Ids are compared across all scenes, so a duplicate id resolves to the first scene
        // listed.
        foreach (ObjectiveData data in objectiveData)
        {
            foreach (Objective o in data.objectives)
            {
                if (o.id == objectiveId)
                    return o;
            }
        }

        return null;
    }
}
