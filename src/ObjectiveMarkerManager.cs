/*
 * Keeps a list of objective markers and shows or hides them by objective id. Initialize collects
 * the markers in the scene and hides them all. Activate and Deactivate change every marker whose
 * id matches, and AddObjectiveMarker registers a marker later and hides it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ObjectiveMarkerManager : MonoBehaviour
{
    private List<ObjectiveMarker> objectiveMarkers = new();

    public void Initialize()
    {
        // FindObjectsOfType skips inactive objects, so markers already inactive at this point are
        // not collected.
        objectiveMarkers = FindObjectsOfType<ObjectiveMarker>().ToList();
        DeactivateAllMarkers();
    }

    public void DeactivateAllMarkers()
    {
        foreach (ObjectiveMarker marker in objectiveMarkers)
        {
            marker.gameObject.SetActive(false);
        }
    }

    public void ActivateObjectiveMarker(string objectiveId)
    {
        foreach (ObjectiveMarker marker in objectiveMarkers)
        {
            // Every marker with a matching id changes, not just the first one.
            if(marker.objectiveId == objectiveId)
            {
                Debug.Log("Objective id: " + objectiveId);
                // The Unity null check skips markers whose objects have been destroyed since they
                // were collected.
                if(marker != null)
                    marker.gameObject.SetActive(true);
            }
        }
    }

    public void DeactivateObjectiveMarker(string objectiveId)
    {
        foreach (ObjectiveMarker marker in objectiveMarkers)
        {
            if (marker.objectiveId == objectiveId)
            {
                if (marker != null)
                    marker.gameObject.SetActive(false);
            }
        }
    }

    public void AddObjectiveMarker(ObjectiveMarker marker)
    {
        objectiveMarkers.Add(marker);
        // A new marker starts hidden until its objective is activated.
        marker.gameObject.SetActive(false);
    }
}
