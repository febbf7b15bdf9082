using System.Collections;
using UnityEngine;

/// <summary>
/// Shows a landing marker while Active and moves the player there over about 0.2 seconds on
/// activation.
/// </summary>
public class NewTeleporter : MonoBehaviour
{
    [Header("General settings")]
    private Transform player;
    public float maxDistance = 20f;
    public Transform targetPositionEffectPrefab;
    private Transform targetPositionEffect;
    private float currentMaxDistance;
    public LayerMask collisionLayers;

    public bool Active { get; set; }
    [Header("For debugging")]
    public bool debug = false;

    private void Awake()
    {
        // The marker is parented to the teleporter so it is created once and hidden or shown along
        // with it.
        targetPositionEffect = Instantiate(targetPositionEffectPrefab, transform.position, transform.rotation, this.transform);
    }

    private void Start()
    {
        player = Player.instance.transform;
    }

    private void OnEnable()
    {
        targetPositionEffect.gameObject.SetActive(false);
    }

    public void Update()
    {
        if (Player.instance.isShrunken)
        {
            // A shrunken player reaches a quarter of the range, e.g. 20 becomes 5.
            currentMaxDistance = maxDistance * 0.25f;
        }
        else
        {
            currentMaxDistance = maxDistance;
        }
        if (debug)
        {
            Active = Input.GetKey(KeyCode.Y);
        }
        if (Active)
        {
            Vector3 _currentTargetPosition = CheckForValidTeleportPosition();
            targetPositionEffect.position = _currentTargetPosition;
        }
        // The marker is hidden on any frame where Active is false, so it never shows a stale
        // target.
        targetPositionEffect.gameObject.SetActive(Active);
    }

    public void ActivateTeleport()
    {
        // Uses the marker's last position, so it only lands somewhere sensible if Update ran while
        // Active.
        StartCoroutine(TeleportToTargetPosition(targetPositionEffect.position));
    }

    private IEnumerator TeleportToTargetPosition(Vector3 pos)
    {
        float t = 0;
        Vector3 startPos = player.position;
        Vector3 targetPos = pos;
        while(t < 1)
        {
            // Dividing by 0.20 makes t reach 1 after about 0.2 seconds; t can overshoot 1, and
            // Lerp clamps it.
            t = t + (Time.deltaTime / 0.20f); 
            player.position = Vector3.Lerp(startPos, targetPos, t);
            yield return null;
        }
    }

    private void LateUpdate()
    {
        // Keeps the marker upright even though it is parented to the rotating teleporter.
        targetPositionEffect.rotation = Quaternion.identity;
    }

    private Vector3 CheckForValidTeleportPosition()
    {
        // we cast a ray along player look direction and if we find an obstacle, then move next position to that obstacle...
        if (!Physics.Raycast(transform.position, transform.forward, out var hit, currentMaxDistance, collisionLayers, QueryTriggerInteraction.Ignore)) {
            // ..otherwise move the full distance as we found no collision
            Vector3 fullDistancePos = transform.position + transform.forward * currentMaxDistance;
            float yChange = 0f;
            if(Physics.Raycast(fullDistancePos, Vector3.up, out RaycastHit floorHit, 1.5f, collisionLayers, QueryTriggerInteraction.Ignore))
            {
                // Lowers the target so there are 1.5 units below a ceiling, e.g. a hit at 0.4
                // lowers it by 1.1.
                yChange = 1.5f - floorHit.distance;
                Vector3 afterTeleportation = fullDistancePos;
                afterTeleportation.y -= yChange;
                return afterTeleportation;
            }
            return transform.position + transform.forward * currentMaxDistance;
        }

        // we hit a surface, check if its floor-like
        if (hit.normal.y > 0.85f)
        {
            // Surfaces whose normal points mostly up (y above 0.85) count as floor.
            hit.point = hit.point + Vector3.up * 0.05f; //little offset to stop teleporter from clipping into surface
            return hit.point;
        }

        // we hit ceiling-like or wall-like surface, so we need to move teleporter away from surface a little bit and then check vertical line...
        if (hit.normal.y < -0.85f)
        {
            // For a ceiling hit, drops the target 1.25 units below it so the player does not end
            // inside it.
            hit.point = hit.point - Vector3.up * 1.25f;
            return hit.point;
        }
        // Stops 5 cm short of the wall hit.
        Vector3 teleportPos = transform.position + transform.forward * (hit.distance - 0.05f);

        // new raycast to find a positive floor underneath
        // this kind of duct tapes everything together into a semi-functional mess. kaboom!!
        Vector3 okPosition = teleportPos;
        float up = 0;
        // Steps the probe height up in 10 cm increments to a maximum of 1 m, looking for a ledge
        // ahead.
        for (int i = 0; i < 10; i++)
        {
            up += 0.1f;
            // did we hit a ceiling 10cm above the teleport position. then this is too close to a wall already..
            if (Physics.Raycast(teleportPos, Vector3.up, up, collisionLayers, QueryTriggerInteraction.Ignore))
            {
                okPosition = teleportPos - transform.forward * 0.25f; // move 25cm back from wall, as otherwise not room for player
                break;
            }

            Vector3 checkForward = teleportPos + Vector3.up * up;
            // if our check surface is horizontal (we had ruled out surfaces that were too close above), we want to move forward so that there is room for player
            if (Physics.Raycast(checkForward, transform.forward, 0.35f, collisionLayers, QueryTriggerInteraction.Ignore))
            {
                okPosition = teleportPos - transform.forward * 0.25f; // move 25cm back since we hit wall
            }
            else
            {
                Vector3 floorPos = checkForward + transform.forward * 0.35f;
                // this floor raycast will be wrong if our forward perception was wrong (something is too close)
                if (Physics.Raycast(floorPos, Vector3.down, out var ledgeHit, 0.5f, collisionLayers, QueryTriggerInteraction.Ignore))
                {
                    // Only a floor-like surface ends the search; a slope only backs the target
                    // away from the wall.
                    if (ledgeHit.normal.y > 0.85f)
                    {
                        okPosition = ledgeHit.point + Vector3.up * 0.05f;
                        break;
                    }
                    else
                    {
                        okPosition = teleportPos - transform.forward * 0.25f;
                    }
                }
            }
        }
        // it would be more simple it we could return here... but there is an additional check where we make sure that the player will have headroom..
        teleportPos = okPosition;
        // spagettin' check for headroom
        float headroom = 0;
        // Same headroom rule as the open-air case: keep 1.5 units clear above the landing point.
        if (Physics.Raycast(teleportPos, Vector3.up, out var ceilingHit, 1.5f, collisionLayers, QueryTriggerInteraction.Ignore))
        {
            headroom = 1.5f - ceilingHit.distance;
            Vector3 afterTeleportation = teleportPos;
            afterTeleportation.y -= headroom;
            return afterTeleportation;
        }
        return okPosition;
    }
}
