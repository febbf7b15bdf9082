/*
 * While isOn, swings a fan guard side to side about local Y and spins the propeller about local Z.
 * Speeds ease up with startSmoothDamp and, after switch-off, ease down with the slower
 * stopSmoothDamp. The guard reverses direction whenever its accumulated angle passes plus or minus
 * rotationAngleLimit.
 */
using UnityEngine;

public class DeskFan : InteractableItem
{
    public Transform gaurd;
    public Transform propeller;

    private Vector3 currentRotGaurd;
    public float rotateSpeed = 5f;
    private float currentRotSpeed = 0f;
    public float rotationAngleLimit = 35f;

    private float refRotVelocity = 0f;

    private Vector3 currentRotPropeller;
    public float spinSpeed = 100f;
    private float currentSpinSpeed;

    public float startSmoothDamp = 0.1f;
    public float stopSmoothDamp = 3f;

    private float refSpinVelocity = 0f;

    int rotDirection = 1;

    private void Update()
    {
        if (isOn)
        {
            if (!Mathf.Approximately(currentSpinSpeed, rotateSpeed))
            {
                currentRotSpeed = Mathf.SmoothDamp(currentRotSpeed, rotateSpeed, ref refRotVelocity, startSmoothDamp);
            }
            // The angle builds up in currentRotGaurd instead of being read back from the
            // transform. Because of this it can go negative, and the limit check below works.
            // localEulerAngles would return 0 to 360 and never fall below -rotationAngleLimit.
            currentRotGaurd.y += (rotDirection * currentRotSpeed) * Time.deltaTime;
            gaurd.localEulerAngles = currentRotGaurd;

            if (!Mathf.Approximately(currentSpinSpeed, spinSpeed))
            {
                currentSpinSpeed = Mathf.SmoothDamp(currentSpinSpeed, spinSpeed, ref refSpinVelocity, startSmoothDamp);
            }
            currentRotPropeller.z += currentSpinSpeed * Time.deltaTime;
            propeller.localEulerAngles = currentRotPropeller;
        }
        else if (!isOn)
        {
            currentRotSpeed = Mathf.SmoothDamp(currentRotSpeed, 0f, ref refRotVelocity, stopSmoothDamp);
            // SmoothDamp still runs every frame, but the transform is only written while some
            // speed remains.
            if (!Mathf.Approximately(currentRotSpeed, 0f))
            {
                currentRotGaurd.y += (rotDirection * currentRotSpeed) * Time.deltaTime;
                gaurd.localEulerAngles = currentRotGaurd;
            }

            currentSpinSpeed = Mathf.SmoothDamp(currentSpinSpeed, 0f, ref refSpinVelocity, stopSmoothDamp);
            if (!Mathf.Approximately(currentSpinSpeed, 0f))
            {
                currentRotPropeller.z += currentSpinSpeed * Time.deltaTime;
                propeller.localEulerAngles = currentRotPropeller;
            }
        }

        // This check runs whether the fan is on or off, so the guard keeps bouncing while it
        // coasts down. With a limit of 35, a guard at y 35.2 moving positive flips to -1 and moves
        // back until y drops below -35. Testing the direction stops it from flipping back on every
        // frame it stays past the limit.
        if (currentRotGaurd.y > rotationAngleLimit && rotDirection > 0)
        {
            rotDirection = -1;
        }
        else if (currentRotGaurd.y < -rotationAngleLimit && rotDirection < 0)
        {
            rotDirection = 1;
        }
    }
}
