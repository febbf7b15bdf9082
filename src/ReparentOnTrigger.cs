/*
 * Makes objects on the masked layers follow this object by parenting them to a child transform
 * while they are inside its trigger. On exit they are detached to the scene root.
 */
using UnityEngine;

public class ReparentOnTrigger : MonoBehaviour
{
    private Transform parentObj;
    public LayerMask layerMask;

    void Awake()
    {
        parentObj = new GameObject().transform;
        parentObj.rotation = Quaternion.identity;
        parentObj.parent = transform;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (((1 << other.gameObject.layer) & layerMask) != 0)
        {
            other.transform.SetParent(parentObj);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (((1 << other.gameObject.layer) & layerMask) != 0)
        {
            other.transform.SetParent(null);
        }
    }
}
