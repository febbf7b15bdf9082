/*
 * Each frame, shows the rocket's world height, rounded to a whole number, as text such as "12 m".
 */
using UnityEngine;
using TMPro;

public class AltitudeCounter : MonoBehaviour
{
    public GameObject rocket;
    public TMP_Text altitudeText;

    void Update()
    {
        if (altitudeText)
        {
            altitudeText.text = Mathf.RoundToInt(rocket.transform.position.y) + " m";
        }
    }
}
