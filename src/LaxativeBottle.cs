using UnityEngine;

public class LaxativeBottle : PickableItem
{
    private Vector3 dir;
    private RaycastHit hit;

    // Update is called once per frame
    void Update()
    {
        if (!isOnHand) return;
    }
}
