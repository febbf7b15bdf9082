using UnityEngine;
using UnityEngine.SceneManagement;

public class ReloadDemoScene : MonoBehaviour
{
	// Start is called before the first frame update
	void Start()
	{
		// Unlocks and shows the cursor on start. ReloadDemo loads build index 0.
		Cursor.lockState = CursorLockMode.None;
		Cursor.visible = true;
	}

	public void ReloadDemo()
	{
		SceneManager.LoadScene(0);
	}
}
