/*
 * A mail missile the player loads with a parcel. Awake spawns both parcels hidden at their slots
 * and turns the trigger off. Update makes the missile usable again once its package was removed,
 * no missile has been sent and the archives manager holds either the eierkopf or the Evidence
 * flag. Toggle shows the matching parcel and calls SendMissile, which locks interaction, records
 * the send, closes an open hatch and, when a silo is linked, restarts the line one second later.
 */
using System;
using UnityEngine;

public class MailMissile : InteractableItem
{
	public MailMissileHatch hatch;
	
	[SerializeField] private Collider trigger;
	
	[SerializeField] private GameObject eierkopfParcelPrefab;
	[SerializeField] private GameObject evidenceParcelPrefab;
	private Transform eierkopfParcel;
	private Transform evidenceParcel;
	[SerializeField] private Transform eierkopfTargetPos;
	[SerializeField] private Transform evidenceTargetPos;
	
	[NonSerialized] public MissileSilo missileSilo;
	public Transform markerPosition;
	private bool packageRemoved;
	
	private void Awake()
	{
		// Eierkopf
		eierkopfParcel = Instantiate(eierkopfParcelPrefab, transform).transform;
		eierkopfParcel.position = eierkopfTargetPos.position;
		eierkopfParcel.gameObject.SetActive(false);
		// Evidence
		evidenceParcel = Instantiate(evidenceParcelPrefab, transform).transform;
		evidenceParcel.position = evidenceTargetPos.position;
		evidenceParcel.gameObject.SetActive(false);
		trigger.enabled = false;
	}
	
	private void Update()
	{
		// Once interactable is set, this early return skips the remaining checks on later frames.
		if (interactable)
		{
			return;
		}
		if (!packageRemoved)
		{
			return;
		}
		if (ArchivesManager.instance.MissileSent)
		{
			return;
		}
		if (!ArchivesManager.instance.Eierkopf && !ArchivesManager.instance.Evidence)
		{
			return;
		}
		interactable = true;
		trigger.enabled = true;
	}
	
	public override void Toggle() 
	{
		base.Toggle();

		// With both flags set only the eierkopf parcel is sent; with neither, Toggle runs only the
		// base behaviour.
		if (ArchivesManager.instance.Eierkopf)
		{
			eierkopfParcel.gameObject.SetActive(true);
			SendMissile();
		}
		else if (ArchivesManager.instance.Evidence)
		{
			evidenceParcel.gameObject.SetActive(true);
			SendMissile();
		}
	}
	
	public void PackageRemoved()
	{
		packageRemoved = true;
		ArchivesManager.instance.markerHeadScientist.position = markerPosition.position;
		ArchivesManager.instance.markerEvidence.position = markerPosition.position;
		ArchivesManager.instance.RemoveParcel();
	}
	
	private void SendMissile()
	{
		interactable = false;
		trigger.enabled = false;
		ArchivesManager.instance.MissileSent = true;
		if (hatch.isOpen)
		{
			hatch.ToggleHatch();
		}
		// missileSilo is set by the silo that spawns this missile; without it no restart is
		// scheduled.
		if (missileSilo)
		{
			// StartMissileLine clears the silo's stopped flag, which lets the silo move this
			// missile on.
			Invoke(nameof(StartMissileLine), 1.0f);
		}
	}
	
	private void StartMissileLine()
	{
		missileSilo.StartLine();
		ArchivesManager.instance.SendSomething();
	}
}
