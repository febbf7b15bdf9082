using UnityEngine;

/// <summary>
/// Watches for the player with a view cone and line-of-sight rays. fieldOfView is the full cone
/// angle, so 90 means 45 degrees either side of forward.
/// </summary>
public class MechBossSight : MonoBehaviour
{
    // A boolean variable that indicates whether the player is in sight or not
    public bool PlayerInSight { get; set; }
    
    // a float variable that determines the AI's field of view
    [SerializeField] private float fieldOfView;
    // a LayerMask variable that defines the layers the AI can see
    // this is so that the raycast doesn't hit objects that it can't
    [SerializeField] private LayerMask raycastLayers;

    private void Update()
    {
        // Checks if the player is in the AI's field of view
        // Checks if the player is in the line of sight
        if (PlayerIsInFov())
            CheckForObstacles();
        else
            PlayerInSight = false;
    }
    
    // Method that checks if the player is in the field of view
    private bool PlayerIsInFov()
    {
        // Calculate the direction from the AI to the player
        var directionToPlayer = Player.instance.centerOfBodyTransform.position - transform.position;

        // Calculate the angle between the AI's forward direction and the direction to the player
        var angleToPlayer = Vector3.Angle(directionToPlayer, transform.forward);

        // Check if the angle is within the AI's field of view
        if (angleToPlayer < fieldOfView / 2)
            return true;

        // Else, return false
        return false;
    }

    // Method that checks if something obstructs the AI's view
    private void CheckForObstacles()
    {
        // Each detection point overwrites PlayerInSight, so the last ray that hits something
        // decides the result. A ray that hits nothing leaves the flag unchanged.
        foreach (var detectionPoint in Player.instance.DetectionTransforms)
        {
            // The direction from this object to the player
            Vector3 directionToPlayer = detectionPoint.position - transform.position;
        
            // Check if there are any obstructions between the AI and the player
            // If there is a line of sight
            if (Physics.Raycast(transform.position, directionToPlayer, out RaycastHit hit, 1000, raycastLayers))
            {
                // If the obstruction is the player, confirm that the player is in sight
                if (hit.collider.transform.root.CompareTag("Player"))
                {
                    // Checking the root means any child collider of the player counts.
                    PlayerInSight = true;
                }
                else
                {
                    PlayerInSight = false;
                }
            }
        }
    }
}
