/*
 * Serializable holder that bundles a Projectile component with a GameObject and a Transform, all
 * filled by the constructor.
 */
using UnityEngine;

[System.Serializable]
public class ProjectileType
{
    public Projectile p;
    public GameObject go;
    public Transform t;

    public ProjectileType(Projectile _p, GameObject _go, Transform _t)
    {
        this.p = _p;
        this.go = _go;
        this.t = _t;
    }
}
