using UnityEngine;

public class TimeScaleTestScript : MonoBehaviour
{
    public float startingTimeScale = 1;
    // Start is called before the first frame update
    void Start()
    {
        Time.timeScale = startingTimeScale;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.Keypad6))
        {
            // Dividing by timeScale cancels its scaling of deltaTime, so the scale changes about 1
            // per real second.
            Time.timeScale += (Time.deltaTime / Time.timeScale);
        }
        else if (Input.GetKey(KeyCode.Keypad4))
        {
            Time.timeScale -= (Time.deltaTime / Time.timeScale);
        }
        else if (Input.GetKey(KeyCode.Keypad5))
        {
            Time.timeScale = 1;
        }
    }
}
