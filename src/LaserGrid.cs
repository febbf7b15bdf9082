/*
 * Spawns one laser under each LaserPosition child at start, all inactive, and switches them as a
 * group through LasersActive. The setter also switches the point light and either the Animator or,
 * when there is none, the RotateOnZAxis component. While active, LateUpdate runs each laser's
 * raycast after that frame's movement of the grid.
 */
using System.Collections.Generic;
using UnityEngine;

public class LaserGrid : MonoBehaviour
{
	public LaserGridLaser laserPrefab;
	public GameObject pointLight;
	
	[Header("Sound Effects")]
	public AudioClip activationSound;
	public AudioClip deactivationSound;
	
	private readonly List<LaserGridLaser> lasers = new List<LaserGridLaser>();
	private LaserPosition[] laserPositions;
	
	private Animator animator;
	private RotateOnZAxis rotator;
	
	private bool lasersActive;
	public bool LasersActive
	{
		get => lasersActive;
		set
		{
			if (lasersActive && !value)
			{
			}
			else if (!lasersActive && value)
			{
			}
			// The field is stored before the loops so every toggle below reads the new value.
			lasersActive = value;
			foreach (var laser in lasers) 
			{
				laser.gameObject.SetActive(lasersActive);
			}
			if (pointLight)
			{
				pointLight.SetActive(lasersActive);
			}
			if (animator != null)
			{
				animator.enabled = lasersActive;
			}
			else if (rotator != null)
			{
				rotator.enabled = lasersActive;
			}
		}
	}
	
	private void Start()
	{
		animator = GetComponent<Animator>();
		rotator = GetComponent<RotateOnZAxis>();
		laserPositions = GetComponentsInChildren<LaserPosition>();
		foreach (var laserPosition in laserPositions)
		{
			var instance = Instantiate(laserPrefab, laserPosition.transform.position, laserPosition.transform.rotation, laserPosition.transform);
			instance.gameObject.SetActive(false);
			lasers.Add(instance);
		}
		// Going through the setter also turns off the light and the motion component until the
		// lasers are switched on.
		LasersActive = false;
	}
	
	private void LateUpdate()
	{
		if (!LasersActive) 
		{
			return;
		}
		
		foreach (var laser in lasers)
		{
			laser.MyUpdate();
		}
	}
}
