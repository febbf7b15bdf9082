/*
 * A computer disabled by a magnet. When an object named starting with Magnet enters its trigger,
 * it marks itself sabotaged, makes the player drop what is held, moves its own magnet to the
 * intruder, hides the intruder and calls Sabotage. Sabotage reports to the boss manager by ID and
 * runs three coroutines side by side: sliding the magnet into place, switching screens off one by
 * one before the offline material and shutdown sound, and lighting sparks. AlreadySabotaged jumps
 * straight to that end state without effects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MechBossSabotageComputer : MonoBehaviour
{
	public AudioSource audioSource;
	public AudioClip sabotageSoundEffect;
	public AudioClip shutdownSoundEffect;
	public ReflectionProbe computerReflectionProbe;
	public Renderer rend;
	
	public Material offlineMat;
	
	public Transform magnet;
	public Transform magnetTargetPos;
	public GameObject[] screens;
	public GameObject[] sparks;
	
	// ids: first = 0, second = 1
	public int ID { get; set; }

	private bool sabotaged;
	
	private readonly WaitForSeconds screenShutdownDelay = new WaitForSeconds(0.25f);
	private readonly WaitForSeconds sparkDelay = new WaitForSeconds(0.1f);
	
	
	private void Start()
	{
		// The probe is rendered here and again after each material switch so its reflections match
		// the computer's current look.
		computerReflectionProbe.RenderProbe();
	}

	public void AlreadySabotaged()
	{
		sabotaged = true;

		magnet.gameObject.SetActive(true);
		magnet.localPosition = magnetTargetPos.localPosition;
		magnet.localRotation = magnetTargetPos.localRotation;
		
		rend.material = offlineMat;
		foreach (var screen in screens)
		{
			// Screens are switched off, as Shutdown leaves them.
			screen.SetActive(false);
		}
		computerReflectionProbe.RenderProbe();
	}
	
	public void Sabotage()
	{
		// Any ID other than 0 counts as the second computer.
		if (ID == 0)
		{
			ArchivesBossManager.instance.FirstComputerSabotaged();
		}
		else
		{
			ArchivesBossManager.instance.SecondComputerSabotaged();
		}
		StartCoroutine(LerpMagnet());
		StartCoroutine(Shutdown());
		StartCoroutine(EnableSparks());
		audioSource.PlayOneShot(sabotageSoundEffect);
	}
	
	private IEnumerator LerpMagnet()
	{
		
		yield return null;
		
		magnet.gameObject.SetActive(true);
		// t grows four times as fast, so the loop lasts about a quarter second; lerping from the
		// current pose by a rising t eases the magnet in.
		for (float t = 0; t < 1; t += Time.deltaTime * 4)
		{
			magnet.localPosition = Vector3.Lerp(magnet.localPosition, magnetTargetPos.localPosition, t);
			magnet.localRotation = Quaternion.Lerp(magnet.localRotation, magnetTargetPos.localRotation, t);
			yield return null;
		}
	}
	
	private IEnumerator Shutdown()
	{
		// With three screens they go dark at 0.25, 0.5 and 0.75 seconds, and the offline material
		// follows at 1.0 seconds.
		yield return screenShutdownDelay;

		foreach (var screen in screens)
		{
			screen.SetActive(false);
			yield return screenShutdownDelay;
		}
		
		rend.material = offlineMat;
		computerReflectionProbe.RenderProbe();
		audioSource.PlayOneShot(shutdownSoundEffect);
	}
	
	private IEnumerator EnableSparks()
	{
		// Spark 0 always lights first; the indices from 1 upward are then drawn at random without
		// repeats, 0.1 seconds apart.
		var sparkIndexList = new List<int>();
		for (var i = 1; i < sparks.Length; i++)
		{
			sparkIndexList.Add(i);
		}
		
		yield return null;
		sparks[0].SetActive(true);
		
		yield return sparkDelay;
		
		for (var i = 0; i < sparks.Length - 1; i++)
		{
			// Removing each drawn index makes every remaining spark light exactly once.
			var rng = Random.Range(0, sparkIndexList.Count);
			var sparkIndex = sparkIndexList[rng];
			sparkIndexList.RemoveAt(rng);
			sparks[sparkIndex].SetActive(true);
			yield return sparkDelay;
		}
	}
	
	/// <summary>
	/// As a coroutine the handler can wait frames; sabotaged is set first so further enters during
	/// the wait are ignored.
	/// </summary>
	private IEnumerator OnTriggerEnter(Collider other)
	{
		if (sabotaged)
		{
			yield break;
		}
		if (!other.name.StartsWith("Magnet"))
		{
			yield break;
		}
		sabotaged = true;
		PlayerTargetingSystem.instance.Drop();
		
		// One frame after the drop the magnet is moved to the intruder's position, and one frame
		// later the intruder is hidden and the sabotage starts.
		yield return null;
		magnet.position = other.transform.position;
		yield return null;
		
		other.gameObject.SetActive(false);
		Sabotage();
	}
}
