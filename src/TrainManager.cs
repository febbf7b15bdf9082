/*
 * Runs the train level's objectives. Each gadget-equip callback completes one objective and adds
 * the next. Reaching the eavesdrop position starts a timer that Update advances until
 * eavesdropDuration passes. Hide saves the report and changes scene two seconds later. Being
 * caught runs YouGotCaught, which fades a canvas, returns the player to the latest checkpoint,
 * briefly freezes them, and counts catches in PlayerPrefs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TrainManager : Manager
{
	public static TrainManager instance;
	public float eavesdropDuration = 60f;
	private float elapsedEavesdropTime;
	public bool EavesdropStarted { get { return eavesdropStarted; } private set { eavesdropStarted = value; } }
	private bool eavesdropStarted;
	private readonly WaitForSeconds wfs3 = new WaitForSeconds(3f);
	[SerializeField]
	private GameObject conductor;
	public GameObject hideCompleteTrigger;
	private Transform latestCheckpoint;
	private bool goingBackToCheckpoint;
	public GameObject youGotCaughtCanvas;
	CanvasGroup youGotCaughtCanvasGroup;
	public bool youGotCaughtRoutine = false;
	private bool gotToEavesdropPosition;
	private bool eavesdropCompleted;

	public override void Awake()
	{
		base.Awake();
		instance = this;
	}

	void Start()
	{
		// The catch counter restarts at zero whenever this level starts.
		PlayerPrefs.SetInt("Gamejournalist", 0);
		youGotCaughtCanvas.SetActive(false);
		youGotCaughtCanvasGroup = youGotCaughtCanvas.GetComponent<CanvasGroup>();
	}

	void Update()
	{
		// Stops for good once completed. While caught, EavesdropStarted is false, so no time
		// accumulates.
		if (eavesdropCompleted) return;
		if (!EavesdropStarted) return;

		elapsedEavesdropTime += Time.deltaTime;

		// The comparison is strict, so with the default 60 the objective completes on the first
		// frame the total exceeds 60 s.
		if (elapsedEavesdropTime > eavesdropDuration)
		{
			ObjectiveSystem.instance.CompleteObjective("train.eavesdrop");
			ObjectiveSystem.instance.AddObjective("train.hide");

			hideCompleteTrigger.SetActive(true);
			EavesdropStarted = false;
			eavesdropCompleted = true;
		}
	}

	public void BananaEquipped()
	{
		CollectibleSerialization.UnlockStoryCollectible(StoryCollectible.Banana);

		ObjectiveSystem.instance.CompleteObjective("train.grab_bananas");
		ObjectiveSystem.instance.AddObjective("train.get_past_first_guard");

		VideoTutorialCanvas.instance.ShowTutorial("bananas");
	}

	public void AirbagMineEquipped()
	{
		CollectibleSerialization.UnlockStoryCollectible(StoryCollectible.AirbagMine);

		ObjectiveSystem.instance.CompleteObjective("train.grab_airbag_mines");
		ObjectiveSystem.instance.AddObjective("train.get_past_second_guard");

		VideoTutorialCanvas.instance.ShowTutorial("airbagmines");
	}

	public void TeleporterEquipped()
	{
		CollectibleSerialization.UnlockStoryCollectible(StoryCollectible.Teleporter);

		ObjectiveSystem.instance.CompleteObjective("train.grab_teleporter");
		ObjectiveSystem.instance.AddObjective("train.get_past_third_guard");

		VideoTutorialCanvas.instance.ShowTutorial("teleporter");
	}

	public void ShrinkRayEquipped()
	{
		CollectibleSerialization.UnlockStoryCollectible(StoryCollectible.ShrinkRay);

		// Unlike the other gadgets, this passes the grabbed objective and the next one together to
		// CheckObjectiveInfo.
		ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("train.grab_shrinkray", "train.escape_the_cabin"));

		VideoTutorialCanvas.instance.ShowTutorial("shrinkray");

		conductor.SetActive(true);
	}

	public void AtEavesdropPosition()
	{
		ObjectiveSystem.instance.CompleteObjective("train.go_to_eavesdrop_position");
		ObjectiveSystem.instance.AddObjective("train.eavesdrop");

		EavesdropStarted = true;
		gotToEavesdropPosition = true;

		// The timer restarts from zero, so after a catch the full duration must be spent again.
		elapsedEavesdropTime = 0f;
	}

	public void Hide()
	{
		ObjectiveSystem.instance.CompleteObjective("train.hide");
		FaderCanvas.instance.FadeOut();
		if (MissionReportTracker.instance) MissionReportTracker.instance.SaveMissionReportData();

		Application.backgroundLoadingPriority = ThreadPriority.Low;

		// ChangeScene runs by name two seconds later, after FadeOut has started.
		Invoke("ChangeScene", 2f);
	}

	public void NewCheckpoint(Transform checkpoint)
	{
		latestCheckpoint = checkpoint;
	}

	public void BackToCheckpoint()
	{
		// Refused while a catch is under way, when there is no player, or before any checkpoint is
		// set.
		if (goingBackToCheckpoint) return;
		if (!Player.instance) return;
		if (!latestCheckpoint) return;

		goingBackToCheckpoint = true;
		StartCoroutine(YouGotCaught());
	}

	IEnumerator YouGotCaught()
	{
		youGotCaughtRoutine = true;
		// Being caught stops the eavesdrop timer at once.
		EavesdropStarted = false;
		youGotCaughtCanvasGroup.alpha = 0f;
		youGotCaughtCanvas.SetActive(true);

		// fade "you got caught" in
		for (float t = 0f; t < 1f; t += Time.deltaTime)
		{
			// Alpha follows elapsed time, so the fade takes about one second at any frame rate.
			youGotCaughtCanvasGroup.alpha = t;
			yield return null;
		}
		youGotCaughtCanvasGroup.alpha = 1f;

		// disable player movement
		Player.instance.isDisabled = true;

		// move player to checkpoint
		Player.instance.transform.position = latestCheckpoint.position;
		Player.instance.transform.rotation = latestCheckpoint.rotation;

		// Waits a frame after the teleport. Only then is the catch counted and
		// goingBackToCheckpoint cleared.
		yield return null;

		MovedPlayerBackToCheckpoint();

		yield return null;

		// The player stays frozen at the checkpoint for three more seconds.
		yield return wfs3;

		Player.instance.isDisabled = false;

		// Being caught mid-eavesdrop fails the objective and re-adds it; the timer restarts only
		// when the player reaches the position again.
		if (gotToEavesdropPosition && !eavesdropCompleted)
		{
			ObjectiveSystem.instance.FailObjective("train.eavesdrop");
			ObjectiveSystem.instance.AddObjective("train.eavesdrop");
		}

		// fade "you got caught" out
		for (float t = 1f; t > 0f; t -= Time.deltaTime)
		{
			youGotCaughtCanvasGroup.alpha = t;
			yield return null;
		}

		youGotCaughtCanvasGroup.alpha = 0f;

		youGotCaughtCanvas.SetActive(false);
		youGotCaughtRoutine = false;
	}
	
	private void MovedPlayerBackToCheckpoint()
	{

		int got_caught_count = PlayerPrefs.GetInt("Gamejournalist");
		got_caught_count++;
		
			PlayerPrefs.SetInt("Gamejournalist", got_caught_count);
			// The achievement needs more than five catches in this run, so the sixth catch unlocks
			// it.
			if (got_caught_count > 5 && SteamworksManager.Instance) SteamworksManager.Instance.UnlockAchievement("GAMEJOURNALIST");
		goingBackToCheckpoint = false;
	}

	public void ChangeScene()
	{
		// LevelFinished runs first; then OfficeScene is set as the next level and unlocked before
		// the mission report loads.
		LevelFinished();
		PlayerPrefs.SetString("NextLevel", "OfficeScene");
		LevelProgressSerialization.UnlockLevel("OfficeScene");
		if (SteamworksManager.Instance) SteamworksManager.Instance.UnlockAchievement("TRAIN_COMPLETE");
		SceneManager.LoadSceneAsync("MissionReportScene");
	}
}
