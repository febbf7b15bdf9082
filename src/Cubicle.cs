/*
 * Scatters a cubicle's keyboard, mouse and chair within designer-set limits so that cubicles do
 * not look identical, and shows the cubicle's number on a text label. Initialize and SetNumber are
 * independent, and each is called from outside this class.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Cubicle : MonoBehaviour
{
    //Configurable by Designers
    [Header("Misc")]
    public List<Transform> spawnPositions;
    public int id;
    public TextMeshProUGUI cubicleNumberText;

    [Header("Randomizer settings")]
    public Transform keyboard;
    public float keyboardMaxAngleOffset;
    public Vector3 keyboardMaxPositionOffset;
    public Transform mouse;
    public float mouseMaxAngleOffset;
    public Vector3 mouseMaxPositionOffset;
    public Transform chair;
    public float chairMinAngle;
    public float chairMaxAngle;
    public Vector3 chairMaxOffset;


    /// <summary>
    /// Keyboard and mouse get a yaw change added to their current rotation, while the chair's yaw
    /// is replaced outright. All three are then shifted only on X and Z, so their height never
    /// changes.
    /// </summary>
    public void Initialize()
    {
        keyboard.Rotate(new Vector3(0f, Random.Range(-keyboardMaxAngleOffset,
        keyboardMaxAngleOffset), 0f));
        // Translate defaults to the object's own space, so the shift follows the already rotated
        // axes. For example, an X limit of 0.05 moves it up to 0.05 either way along its rotated
        // right axis.
        keyboard.Translate(new Vector3(Random.Range(-keyboardMaxPositionOffset
        .x,
        keyboardMaxPositionOffset.x), 0f, Random.Range(-keyboardMaxPositionOffset
.z,
        keyboardMaxPositionOffset.z)));

        mouse.Rotate(new Vector3(0f, Random.Range(-mouseMaxAngleOffset,
        mouseMaxAngleOffset), 0f));
        mouse.Translate(new Vector3(Random.Range(-mouseMaxPositionOffset.x,
        mouseMaxPositionOffset.x), 0f, Random.Range(-mouseMaxPositionOffset
.z,
        mouseMaxPositionOffset.z)));

        // Overwrites the chair's local Euler angles, so any X or Z tilt it had is reset to zero.
        chair.localEulerAngles = new Vector3(0f, Random.Range(chairMinAngle,
        chairMaxAngle), 0f);
        chair.Translate(new Vector3(Random.Range(-chairMaxOffset.x,
        chairMaxOffset.x), 0f, Random.Range(-chairMaxOffset.z,
        chairMaxOffset.z)));
    }

    public void SetNumber(int number)
    {
        id = number;
        // Numbers below 10 get a leading zero so labels share a width: 7 shows "07", 12 shows
        // "12".
        if (number < 10)
        {
            // The label is optional, and id is still stored when it is missing.
            if (cubicleNumberText)
            {
                cubicleNumberText.text = "0" + number.ToString();
            }
        }
        else
        {
            if (cubicleNumberText)
            {
                cubicleNumberText.text = number.ToString();
            }
        }
    }
}
