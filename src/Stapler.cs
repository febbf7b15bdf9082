/*
 * A pickable stapler that pre-spawns its staples as an inactive pool under the fire point and
 * launches one per use until ammo runs out. Each fired staple is unparented and pushed forward;
 * StapleCollision then handles sticking.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Stapler : PickableItem
{
    public Vector3 pickupOffset;
    public Vector3 pickupRotation;
    public int ammo = 30;
    public Transform staplePrefab;
    public Transform firePos;
    public float fireForce;
    Staple tempStaple;
    Queue<Staple> staplePool = new Queue<Staple>();

    // Start is called before the first frame update
    void Start()
    {
        // The pool size equals the starting ammo, so with 30 ammo there are 30 staples.
        for (int i = 0; i < ammo; i++)
        {
            tempStaple = new
            Staple(Instantiate(staplePrefab,firePos.position,
            firePos.rotation,firePos).transform);
            tempStaple.go.SetActive(false);
            staplePool.Enqueue(tempStaple);
        }
    }

    public override void OnPickup(Transform followTarget = null)

    {
        transform.localEulerAngles = pickupRotation;
        base.OnPickup(followTarget);
    }

    /// <summary>
    /// Ammo is decremented before the check. With 30 ammo, uses 1 to 30 fire (leaving 29 down to
    /// 0). The 31st use drops it to -1 and marks the stapler unusable.
    /// </summary>
    public override bool Use()
    {
        ammo--;
        if (ammo < 0)
        {
            isUsable = false;    
        }
        else if(ammo >= 0)
        {
            Fire();
        }
        return base.Use();
    }
    
    public void Fire()
    {
        // Guards against firing with no pooled staple left.
        if (staplePool.Count <= 0)
        {
            Debug.LogError("Trying to shoot, but pool is empty!");
            return;	
        }

        tempStaple = staplePool.Dequeue();

        tempStaple.go.SetActive(true);

        // Unparenting lets the staple fly free of the stapler's movement.
        tempStaple.t.parent = null;

        tempStaple.rb.AddForce(tempStaple.t.forward * fireForce);
    }
}
