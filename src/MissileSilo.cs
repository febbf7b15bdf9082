/*
 * Runs an endless line of mail missiles through entry and exit doors. After a random delay of up
 * to five seconds, MissileMotion spawns a missile, opens the entry doors, moves the missile until
 * its local z reaches 10 while closing the entry doors and opening the exit doors, then closes the
 * exit doors, destroys the missile and starts over. StopLine holds the missile near stopPos and
 * lets its hatch be used, and LateUpdate then keeps the objective marker on it. StartLine, called
 * by the missile after sending, resumes motion.
 */
using System.Collections;
using UnityEngine;

public class MissileSilo : MonoBehaviour
{
	[SerializeField] private string missileSiloTarget;
	[SerializeField] private Transform objectiveMarker;
	
	[SerializeField] private float missileMoveSpeed;
	[SerializeField] private float doorOpenDuration;
    [SerializeField] private GameObject mailMissilePrefab;
	[SerializeField] private Transform missileSpawnPoint;
	/// <summary>
	/// Local position where a stopped line holds the missile; it halts once within 1 unit of this
	/// point.
	/// </summary>
	private readonly Vector3 stopPos = new Vector3(0.0f, 0.64f, 0.0f);

	[SerializeField] private SkinnedMeshRenderer[] doorsEnter;
	[SerializeField] private SkinnedMeshRenderer[] doorsExit;

	private Transform mailMissile;
	private MailMissile mailMissileScript;
	public bool stopped;
	private float stopTimer;
	
	private void Start()
	{
		// Only the first two doors of each array are driven, and both start at blend weight 0.
		doorsEnter[0].SetBlendShapeWeight(0, 0.0f);
		doorsEnter[1].SetBlendShapeWeight(0, 0.0f);
		doorsExit[0].SetBlendShapeWeight(0, 0.0f);
		doorsExit[1].SetBlendShapeWeight(0, 0.0f);
		Invoke(nameof(StartMissileMotion), Random.Range(0.0f, 5.0f));
	}

	private void StartMissileMotion()
	{
		StartCoroutine(MissileMotion());
	}
	
	private void LateUpdate()
	{
		if (!stopped)
		{
			return;
		}
		if (!mailMissileScript)
		{
			return;
		}
		// While stopped, the objective marker follows the current missile's marker point.
		objectiveMarker.position = mailMissileScript.markerPosition.position;
	}

	private IEnumerator MissileMotion()
	{
		// The position is set again below as a local position relative to the silo.
		mailMissile = Instantiate(mailMissilePrefab, missileSpawnPoint.localPosition, missileSpawnPoint.rotation, transform).transform;
		mailMissileScript = mailMissile.GetComponent<MailMissile>();
		mailMissileScript.hatch.interactable = false;
		mailMissileScript.missileSilo = this;
		mailMissile.localPosition = missileSpawnPoint.localPosition;
		float enterDoorBlend = 0.0f;
		float exitDoorBlend = 0.0f;
		while (enterDoorBlend < 100.0f)
		{
			// The blend rises by 100 per doorOpenDuration seconds: with a duration of 2, 50 per
			// second, so the doors open fully in 2 seconds.
			enterDoorBlend += Time.deltaTime / doorOpenDuration * 100.0f;
			doorsEnter[0].SetBlendShapeWeight(0, enterDoorBlend);
			doorsEnter[1].SetBlendShapeWeight(0, enterDoorBlend);
			yield return null;
		}
		while (mailMissile.localPosition.z < 10.0f)
		{
			// A stopped line halts the missile only once it is near stopPos; a missile elsewhere
			// keeps moving until it gets there, and its hatch is usable only while held.
			if (stopped && Vector3.Distance(mailMissile.localPosition, stopPos) < 1.0f)
			{
				mailMissileScript.hatch.interactable = true;
			}
			else
			{
				mailMissile.Translate(mailMissile.forward * (Time.deltaTime * -missileMoveSpeed));
				mailMissileScript.hatch.interactable = false;
			}
			if (enterDoorBlend > 0.0f)
			{
				// The entry doors close once the missile passes local z -5, and the exit doors
				// open past z 1.5, each at the opening rate.
				if (mailMissile.localPosition.z > -5.0f)
				{
					enterDoorBlend -= Time.deltaTime / doorOpenDuration * 100.0f;
					doorsEnter[0].SetBlendShapeWeight(0, enterDoorBlend);
					doorsEnter[1].SetBlendShapeWeight(0, enterDoorBlend);
				}
			}
			if (exitDoorBlend < 100.0f)
			{
				if (mailMissile.localPosition.z > 1.5)
				{
					exitDoorBlend += Time.deltaTime / doorOpenDuration * 100.0f;
					doorsExit[0].SetBlendShapeWeight(0, exitDoorBlend);
					doorsExit[1].SetBlendShapeWeight(0, exitDoorBlend);
				}
			}
			yield return null;
		}
		while (exitDoorBlend > 0.0f)
		{
			exitDoorBlend -= Time.deltaTime / doorOpenDuration * 100.0f;
			doorsExit[0].SetBlendShapeWeight(0, exitDoorBlend);
			doorsExit[1].SetBlendShapeWeight(0, exitDoorBlend);
			yield return null;
		}
		Destroy(mailMissile.gameObject);
		// Starting a fresh coroutine keeps the line running forever, one missile at a time.
		StartCoroutine(MissileMotion());
		yield return null;
	}
	
	public void StopLine()
	{
		stopped = true;
		// Also passes this silo's target string to the archives manager.
		ArchivesManager.instance.StopMissileline(missileSiloTarget);
	}
	
	public void StartLine()
	{
		stopped = false;
	}
}
