/*
 * Eases blend shape 0 of the door's skinned mesh toward an open or closed weight, depending on
 * whether any tagged collider is inside the trigger.
 */
using UnityEngine;

public class BlendShapeDoor : MonoBehaviour
{
	public float openValue;
	public float closedValue;
	public Transform doorTransform;
	private SkinnedMeshRenderer skinnedMeshRenderer;

	/// <summary>
	/// Counts Enemy- or Player-tagged colliders inside; the door opens while this is above zero.
	/// </summary>
	private int triggerCounter;

	private void Start()
	{
		skinnedMeshRenderer = doorTransform.GetComponent<SkinnedMeshRenderer>();
	}

	private void Update()
	{
		if (triggerCounter > 0)
		{
			// At 60 fps each frame covers about 8% of the remaining gap.
			skinnedMeshRenderer.SetBlendShapeWeight(0, Mathf.Lerp(skinnedMeshRenderer.GetBlendShapeWeight(0), openValue, Time.deltaTime * 5f));
		}
		else
		{
			skinnedMeshRenderer.SetBlendShapeWeight(0, Mathf.Lerp(skinnedMeshRenderer.GetBlendShapeWeight(0), closedValue, Time.deltaTime * 5f));
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Enemy") || other.CompareTag("Player"))
		{
			triggerCounter++;
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.CompareTag("Enemy") || other.CompareTag("Player"))
		{
			triggerCounter--;
		}
	}
}
