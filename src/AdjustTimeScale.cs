using UnityEngine;
using TMPro;
using System;

/// <summary>
/// Usage: Mouse Scroll Wheel to adjust time scale.
/// Fixed delta time is scaled together with the time scale.
/// </summary>
public class AdjustTimeScale : MonoBehaviour
{
    private TextMeshProUGUI textMesh;
    // Start is called before the first frame update
    void Start()
    {
        textMesh = GetComponent<TextMeshProUGUI>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetAxis("Mouse ScrollWheel") > 0f) // forward
        {
            // Steps up only while below 1, so the scale tops out near 1.
            if (Time.timeScale < 1f)
                Time.timeScale += 0.1f;
            // Physics step shrinks with the time scale so slow motion stays smooth. Example: scale
            // 0.5 gives 0.01.
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
            if (textMesh != null)
            {
                textMesh.text = "Time Scale : " + Math.Round(Time.timeScale, 2);
            }
        }
        else if (Input.GetAxis("Mouse ScrollWheel") < 0f) // backwards
        {
            // Steps down only from 0.2 or more, so the scale bottoms out near 0.1.
            if (Time.timeScale >= 0.2f)
                Time.timeScale -= 0.1f;
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
            if (textMesh != null)
            {
                textMesh.text = "Time Scale : " + Math.Round(Time.timeScale, 2);
            }
        }
    }

    void OnApplicationQuit()
    {
        Time.timeScale = 1;                    // resetting timeScale back to 1
        Time.fixedDeltaTime = 0.02f;  // resetting fixedDeltaTime back to 0.02
    }
}
