/*
 * Shows a counter, starting at 1500000 and rising by speed each second, rounded with an m suffix.
 */
using TMPro;
using UnityEngine;

public class AltitudeMeter : MonoBehaviour
{
	public TextMeshProUGUI text;
	public float speed;
	private float counter = 1500000.0f;

	private void Update()
	{
		counter += Time.deltaTime * speed;
		text.text = Mathf.RoundToInt(counter) + " m";
	}
}
