using UnityEngine;

/// <summary>
/// Sight, range and speed of one kind of NPC, read by BaseNpcController when it is set up.
/// </summary>
[CreateAssetMenu(menuName = "EnemySettings")]
public class EnemySettingsSO : ScriptableObject
{
    public float shootDistance = 10f;
    public float normalFieldOfView = 90f;
    public float normalVisionDistance = 15f;
    public float alertedFieldOfView = 120f;
    public float alertedVisionDistance = 25f;
    public float walkingSpeed = 1.5f;
    public float runningSpeed = 4f;
}
