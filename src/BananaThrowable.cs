/*
 * Turns a thrown banana into a peel where it first touches the Floor layer. isUsed limits it to
 * one peel, the peel is placed unrotated at the first contact point, and the thrown object is
 * deactivated rather than destroyed.
 */
using UnityEngine;

public class BananaThrowable : MonoBehaviour
{
    int groundLayer;
    public GameObject bananaPeel;

    bool isUsed;
    Transform tempPeel;

    void Start()
    {
        groundLayer = LayerMask.NameToLayer("Floor");
    }

    void OnCollisionEnter(Collision collision)
    {
        if (isUsed)
        {
            return;
        }

        if (collision.gameObject.layer == groundLayer)
        {
            isUsed = true;
            tempPeel = Instantiate(bananaPeel).transform;
            tempPeel.rotation = Quaternion.identity;
            tempPeel.position = collision.contacts[0].point;

            gameObject.SetActive(false);
        }
    }
}
