/*
 * One objective row: Setup colors its text and shows either the optional or the primary icon.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIObjective : MonoBehaviour {
	public Color primaryColor;
	public Color optionalColor;
	public bool completed;
	public bool failed;
	public bool primary;
	public bool optional;

	public TMP_Text objectiveText;

	[Header("Icons")]
	public GameObject completedIcon;
	public GameObject failedIcon;
	public GameObject primaryIcon;
	public GameObject optionalIcon;

	public void Setup(bool optional) {
		// The flags and icons are only ever switched on here, never off.
		if (optional) {
			this.optional = true;
			objectiveText.color = optionalColor;
			optionalIcon.SetActive(true);
		}
		else {
			primary = true;
			objectiveText.color = primaryColor;
			primaryIcon.SetActive(true);
		}
	}
}
