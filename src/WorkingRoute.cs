using UnityEngine;
using System.Collections.Generic;

public class WorkingRoute : MonoBehaviour 
{
	public List<WorkingPoint> workingPoints = new List<WorkingPoint>();
	
	void OnDrawGizmos() 
    {
		if (workingPoints != null && workingPoints.Count > 0)
        {
			for (int i = 0; i < workingPoints.Count; i++) 
            {
				if (workingPoints[i] == null)
					continue;
				Vector3 position = workingPoints[i].transform.position;

				// The last point closes the loop back to index 0. A null entry skips the segments
				// leading to it and from it.
				if (i >= workingPoints.Count - 1) 
                {
					if (workingPoints[0] != null)
                    {
						Gizmos.DrawLine(position, workingPoints[0].transform.position);
                    }
                }
                else if (i < workingPoints.Count - 1 && workingPoints[i + 1] != null)
                {
                    Gizmos.DrawLine(position, workingPoints[i + 1].transform.position);
                }
			}
		}
		
	}
	
	public void AddWorkingPoint()
	{
		GameObject newWorkingPoint = new GameObject("WorkingPoint");

		if (workingPoints.Count > 0) 
        {
			// The new point starts on top of the last one, or at the route's own position when the
			// list is empty.
			newWorkingPoint.transform.position = workingPoints[workingPoints.Count - 1].transform.position;
        }
        else
        {
            newWorkingPoint.transform.position = this.transform.position;
        }
		
		newWorkingPoint.transform.parent = this.transform;
		newWorkingPoint.AddComponent<WorkingPoint>();
		workingPoints.Add(newWorkingPoint.GetComponent<WorkingPoint>());
	}
	
	public void ClearWorkingPoints()
	{
		// The listed points are destroyed first, wherever they sit in the hierarchy, then every
		// remaining child of the route, listed or not.
		foreach (WorkingPoint workingPoint in workingPoints) 
		{
			if (workingPoint != null)
				DestroyImmediate(workingPoint.gameObject);
		}

		// Backwards, as destroying a child shifts the indices of those after it.
		for (int i = transform.childCount - 1; i >= 0; i--)
        {
			DestroyImmediate(transform.GetChild(i).gameObject);
        }

        workingPoints = new List<WorkingPoint>();
	}
}
