using UnityEngine;

/// <summary>
/// Has no behaviour of its own; it only marks a position.
/// </summary>
public class HolsterPosition : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
