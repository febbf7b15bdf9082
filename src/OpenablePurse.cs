/*
 * A purse that catches the head scientist. When a collider on layer 18 whose root holds a
 * HeadScientist puppet enters, the puppet is hidden and, when a Steamworks manager exists, an
 * achievement is unlocked. A concussed eierkopf model takes its place, slides into the purse over
 * about a second, and the purse then closes over another second before becoming interactable with
 * the interactable shader.
 */
using System.Collections;
using UnityEngine;

public class OpenablePurse : InteractableItem
{
    [SerializeField] private Transform eierkopfConcussed;
	[SerializeField] private Transform eierkopfTargetPos;
	[SerializeField] private SkinnedMeshRenderer rend;
	[SerializeField] private Shader interactableShader;
	
	private bool eierkopfInPurse;

	private void Start()
	{
		// Blend shape weight 100 is the open shape; closing runs it down to 0.
		rend.SetBlendShapeWeight(0, 100.0f);
	}
	
	private void OnTriggerEnter(Collider other)
	{
		// The flag stops any catch after the first.
		if (eierkopfInPurse)
		{
			return;
		}
		if (other.gameObject.layer != 18)
		{
			return;
		}
		var puppet = other.transform.root.GetComponent<Puppet>();
		if (puppet == null)
		{
			return;
		}
		if (puppet.npcType != NpcType.HeadScientist)
		{
			return;
		}
		puppet.gameObject.SetActive(false);
		if (SteamworksManager.Instance)
		{
			SteamworksManager.Instance.UnlockAchievement("KIDNAP_COMPLETE");
		}
		eierkopfConcussed.gameObject.SetActive(true);
		eierkopfConcussed.position = other.transform.position;
		eierkopfInPurse = true;
		StartCoroutine(nameof(LerpEierkopfIntoPurse));
	}
	
	[ObjectiveCompletionMethod("labs.throw_headscientist_into_bag_and_pick_it_up")]
	private void ClosePurse()
	{
		rend.SetBlendShapeWeight(0, 0.0f);
		rend.material.shader = interactableShader;
		interactable = true;
	}
	
	private IEnumerator LerpEierkopfIntoPurse()
	{
		for (float t = 0; t < 1; t += Time.deltaTime)
		{
			// Lerping from the current position by a rising t eases the model in, reaching the
			// target as t nears 1.
			eierkopfConcussed.localPosition = Vector3.Lerp(eierkopfConcussed.localPosition, eierkopfTargetPos.localPosition, t);
			yield return null;
		}
		for (float t = 1; t > 0; t -= Time.deltaTime)
		{
			rend.SetBlendShapeWeight(0, t * 100.0f);
			yield return null;
		}
		rend.material.shader = interactableShader;
		interactable = true;
	}
}
