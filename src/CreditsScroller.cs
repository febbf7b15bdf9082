using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scrolls the credits up in MenuCreditsScene and goes back to the main menu when they have run
/// past the top, or when Back is pressed.
/// </summary>
public class CreditsScroller : MonoBehaviour
{
    public static CreditsScroller instance;

    public RectTransform credits;
    [Tooltip("Units per second")]
    public float scrollSpeed = 60f;
    [Tooltip("How far the credits scroll before the menu comes back")]
    public float scrollDistance = 3000f;

    private float scrolled;

    private void Awake()
    {
        instance = this;
    }

    private void Update()
    {
        float step = scrollSpeed * Time.deltaTime;
        credits.anchoredPosition += new Vector2(0f, step);
        scrolled += step;

        if (scrolled >= scrollDistance || InputSystem.instance.playerRewired.GetButtonDown("Back"))
        {
            enabled = false;
            SceneManager.LoadScene("MenuScene");
        }
    }
}
