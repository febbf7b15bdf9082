using UnityEngine;
public class TutorialTrigger : MonoBehaviour
{
    public string tutorialId; // ID of the tutorial to pop up when the player enters

    private void OnTriggerEnter(Collider other)
    {
        // Checks the root so any child collider of the player counts.
        Player player = other.transform.root.GetComponent<Player>();

        if (!player) return;

		TutorialManager.instance.AddNewTutorial(tutorialId);

		gameObject.SetActive(false);
    }
}
