using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Debug reload of the active scene on I.
/// </summary>
public class SceneReload : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.I))
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }
}
