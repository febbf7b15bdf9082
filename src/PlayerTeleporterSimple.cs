/*
 * Aims and performs a short teleport while Y is held: a forward ray looks for flat floor, and
 * after a wall hit or a miss a second downward-angled ray probes from just short of that point.
 * Valid and invalid markers, spawned once in Awake, show the result each frame. Releasing Y moves
 * the root transform to the valid marker over 0.2 seconds if that marker is showing.
 */
using System.Collections;
using UnityEngine;

public class PlayerTeleporterSimple : MonoBehaviour {
    
    public Transform mainRay;
    public Transform secondaryRay;

    public GameObject validTeleportEffectPrefab;
    public GameObject invalidTeleportEffectPrefab;
    
    GameObject validTeleportEffect;
    GameObject invalidTeleportEffect;
    
    public LayerMask floorAndWallLayer;

    Vector3 secondRayPosition;
    Quaternion secondRayRotation;

    public float minAngle = 90;
    public float maxAngle = 170;

    public float range = 12.5f;

    void Awake() {
        validTeleportEffect = Instantiate(validTeleportEffectPrefab, transform);
        validTeleportEffect.SetActive(false);
        invalidTeleportEffect = Instantiate(invalidTeleportEffectPrefab, transform);
        invalidTeleportEffect.SetActive(false);
    }

    void Update() {
        MyUpdate();
    }

    public void MyUpdate() {
        if(Input.GetKey(KeyCode.Y))
        {
            CalculateSecondRayRotation();
            CheckPosition();
        }
        // The valid marker's active state is the only record of a usable destination, which is why
        // both markers are hidden only after it is read.
        if(Input.GetKeyUp(KeyCode.Y)) {
            if (validTeleportEffect.activeInHierarchy) {
                StartCoroutine(TeleportToTargetPosition(validTeleportEffect.transform.position));
            }
            
            validTeleportEffect.SetActive(false);
            invalidTeleportEffect.SetActive(false);
        }
    }

    /// <summary>
    /// Vector3.Lerp clamps t, so the last step lands exactly on the target even when t passes 1.
    /// </summary>
    IEnumerator TeleportToTargetPosition(Vector3 pos) {
        float t = 0;

        Vector3 startPos = transform.root.position;
        Vector3 targetPos = pos;

        while (t < 1)
        {
            t += Time.deltaTime / 0.2f;
            transform.root.position = Vector3.Lerp(startPos, targetPos, t);
            yield return null;
        }
    }

    void CheckPosition() {
        
        if (Physics.Raycast(mainRay.position, mainRay.forward, out RaycastHit mainHit, range, floorAndWallLayer)) {
            // Vector3 equality allows only a tiny tolerance, so only surfaces facing straight up
            // count; slopes and walls fall through to the secondary ray.
            if (mainHit.normal == Vector3.up) {

                Vector3 hitPos = mainHit.point;
                hitPos.y += 0.1f;

                validTeleportEffect.transform.position = hitPos;
                validTeleportEffect.SetActive(true);
                invalidTeleportEffect.SetActive(false);
                invalidTeleportEffect.transform.position = hitPos;
                validTeleportEffect.transform.rotation = Quaternion.Euler(-90, 0, 0);
                invalidTeleportEffect.transform.rotation = Quaternion.Euler(-90, 0, 0);
                return;
            
            } else {
                validTeleportEffect.SetActive(false);
                invalidTeleportEffect.SetActive(true);
                // Example: a wall 8 m away places the secondary ray 7.5 m forward and 2 m up in
                // local space.
                CalculateSecondRayPosition(mainHit.distance);
            }
        } else {
            // A miss probes from the full range; a wall hit keeps its own distance.
            CalculateSecondRayPosition(range);
        }
        // The secondary ray reaches 1.5 times range, 18.75 m at the default 12.5.
        if (Physics.Raycast(secondaryRay.position, secondaryRay.forward, out RaycastHit secondaryHit, range * 1.5f, floorAndWallLayer)) {
            if (secondaryHit.normal == Vector3.up) {
                
                Vector3 hitPos = secondaryHit.point;
                hitPos.y += 0.01f;

                validTeleportEffect.transform.position = hitPos;
                validTeleportEffect.SetActive(true);
                invalidTeleportEffect.transform.position = hitPos;
                invalidTeleportEffect.SetActive(false);
                validTeleportEffect.transform.rotation = Quaternion.Euler(-90, 0, 0);
                invalidTeleportEffect.transform.rotation = Quaternion.Euler(-90, 0, 0);
            } else {
                validTeleportEffect.SetActive(false);
                invalidTeleportEffect.SetActive(true);
            }
        } else {
            // With no hit from either ray both markers hide, so releasing Y does nothing.
            validTeleportEffect.SetActive(false);
            invalidTeleportEffect.SetActive(false);
        }
    }

    /// <summary>
    /// An x euler angle below 180 means level or looking down and uses minAngle. Looking up, the
    /// upward pitch is rescaled so 90° maps to 80° and added to 90: x = 315 is 45° up, giving 40
    /// and an angle of 130, then clamped to minAngle..maxAngle.
    /// </summary>
    void CalculateSecondRayRotation() {
        var xAngle = transform.eulerAngles.x;
        if (xAngle < 180) {
            secondaryRay.localEulerAngles = new Vector3(minAngle, 0, 0);
        } else {
            xAngle = (360 - xAngle);
            xAngle /= 90;
            xAngle *= 80;
            secondaryRay.localEulerAngles = new Vector3(Mathf.Clamp(90 + xAngle, minAngle, maxAngle), 0, 0);
        }
    }

    void CalculateSecondRayPosition(float mainRayLength) {
        secondaryRay.localPosition = new Vector3(secondaryRay.localPosition.x, 2, mainRayLength - 0.5f);
    }
}
