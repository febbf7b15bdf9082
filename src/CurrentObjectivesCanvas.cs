/*
 * HUD panel that lists the current objectives, one UIObjective row per entry, built from a prefab
 * under objectivesPanel. Other code reaches it through the static instance and calls
 * RefreshObjectiveOrder to rebuild the list.
 */
using System.Collections.Generic;
using Assets.SimpleLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CurrentObjectivesCanvas : HUDBase {
	public Transform objectivesPanel;

	[Header("Prefabs")]
	public UIObjective objectivePrefab;

	public static CurrentObjectivesCanvas instance;
	Dictionary<Objective, UIObjective> objectives = new Dictionary<Objective, UIObjective>();

	protected override void Awake() {
		base.Awake();
		// Set in Awake so other scripts can reach the panel from their own Start.
		instance = this;
	}
	void Start() {
		// The panel hides itself when the active scene is named exactly "HomeScene".
		if (SceneManager.GetActiveScene().name.Equals("HomeScene")) {
			base.gameObject.SetActive(false);
		}
	}

	public void RefreshObjectiveOrder(List<Objective> currentObjectives) {
		// Destroy is deferred to the end of the frame, so the old rows and the new ones briefly
		// exist together under the panel.
		foreach (Transform child in objectivesPanel) {
			Destroy(child.gameObject);
		}
		objectives.Clear();

		// Rows are created in list order, so the list's order becomes the on-screen order.
		foreach (Objective o in currentObjectives) {
			CreateNewObjectiveKeyValuePair(o);
		}
	}
	KeyValuePair<Objective, UIObjective> CreateNewObjectiveKeyValuePair(Objective objective) {
		UIObjective newObjective = Instantiate(objectivePrefab, objectivesPanel);
		// Builds the key from the id; for an id of "escape" the key is "Objective.escape_title".
		newObjective.objectiveText.text = LocalizationManager.Localize("Objective." + objective.id + "_title");
		newObjective.Setup(objective.optional);
		return new KeyValuePair<Objective, UIObjective>(objective, newObjective);
	}

	public void CompleteObjective() {
		
	}

	public void FailObjective() {
		
	}
}
