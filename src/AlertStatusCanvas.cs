/*
 * Shows the alert HUD panel in one of two states: chasing, or searching with a countdown. Awake
 * hides everything and publishes the static instance. Later calls switch between the states, and
 * ResetStatus hides the panel again.
 */
using UnityEngine;
using TMPro;

public class AlertStatusCanvas : HUDBase
{
	/// <summary>
	/// Root of the alert HUD. Every Set*Status call turns it on through EnableCanvas, and
	/// ResetStatus turns it off.
	/// </summary>
	public GameObject mainPanel;
	public GameObject chasingText;
	public GameObject searchingText;

	public TMP_Text alarmDurationText;

	/// <summary>
	/// Assigned in Awake, so other scripts can reach it only after this object has woken.
	/// </summary>
	public static AlertStatusCanvas instance;

	protected override void Awake()
	{
		// base.Awake runs first, so HUDBase setup happens before the child objects are hidden.
		base.Awake();

		searchingText.SetActive(false);
		chasingText.SetActive(false);
		instance = this;
		mainPanel.SetActive(false);
	}
	public void SetChasingStatus()
	{
		EnableCanvas();
		searchingText.SetActive(false);
		chasingText.SetActive(true);

		// The duration text is hidden through its parent, so its background or label object is
		// hidden along with it.
		alarmDurationText.transform.parent.gameObject.SetActive(false);

	}
	public void SetSearchingStatus()
	{
		EnableCanvas();
		chasingText.SetActive(false);
		searchingText.SetActive(true);
		alarmDurationText.transform.parent.gameObject.SetActive(true);
	}
	public void EnableCanvas()
	{
		mainPanel.SetActive(true);
	}
	public void ResetStatus()
	{
		chasingText.SetActive(false);
		searchingText.SetActive(false);
		mainPanel.SetActive(false);
	}

	public void UpdateAlarmDurationText(float duration)
	{
		// "f2" gives two decimals, for example 3.14159 becomes "3.14".
		alarmDurationText.text = duration.ToString("f2");
	}
}
