/*
 * Caches a staple's Transform, GameObject and Rigidbody, looked up once in the constructor.
 */
using UnityEngine;

public class Staple
{
    public Transform t;
    public GameObject go;
    public Rigidbody rb;

    public Staple(Transform _t)
    {
        t = _t;
        go = t.gameObject;
        rb = t.GetComponent<Rigidbody>();
    }
}
