/*
 * Swings three door parts with SmoothDamp between closed, all at 0° Y, and open at -90, 180 and
 * -180. ToggleDoor records the target and starts the loop only if none is running. When a loop
 * finishes, it restarts toward the latest target if that changed meanwhile. Calls made while the
 * object is inactive are ignored.
 */
using UnityEngine;

public class ToiletStallDoor : MonoBehaviour
{
	[SerializeField] Transform[] doorPart;	
	
	float[] openRot = {-90, 180, -180};
	[SerializeField] float smoothTime = 0.3f;

	bool inProgress;
	bool targetOpen;

	public void ToggleDoor()
	{
		ToggleDoor(!targetOpen);
	}

	public void ToggleDoor(bool open)
	{
		if(!isActiveAndEnabled)
		{
			return;
		}

		targetOpen = open;

		if(!inProgress)
		{
			StartCoroutine(ToggleDoorLoop(targetOpen));
		}
	}

	private System.Collections.IEnumerator ToggleDoorLoop(bool open)
	{
		inProgress = true;

		float[] refVelocity = new float[3];
		float[] target = open ? openRot : new float[3];
		// The loop starts from the opposite end pose, not from the parts' current rotation.
		float[] rot = open ? new float[3] : (float[])openRot.Clone();

		// Completion is judged by the middle part alone, index 1; doorPart needs at least three
		// entries.
		while(!Mathf.Approximately(target[1], rot[1]))
		{
			for (int i = 0; i < rot.Length; i++)
			{
				rot[i] = Mathf.SmoothDamp(rot[i], target[i], ref refVelocity[i], smoothTime);

				doorPart[i].localRotation = Quaternion.Euler(0, rot[i], 0);
			}

			yield return null;
		}

		inProgress = false;

		// A toggle that arrived mid-swing only updated targetOpen, so it is applied here once this
		// swing ends.
		if(targetOpen != open)
		{
			StartCoroutine(ToggleDoorLoop(targetOpen));
		}
	}
}
