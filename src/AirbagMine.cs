/*
 * Lets the player plant a mine on the surface they are looking at. Fire calls the base method,
 * casts a camera ray up to plantDistance and ignores hits outside validLayers. On a valid hit it
 * spends ammo, plays the animation, sound and a one-liner, and stores the hit. SpawnMine runs 0.3
 * s later and places and arms the mine from that stored hit; it switches to weapon slot 0 once
 * ammo is gone. EquipNew shows the held mine again 0.5 s after that.
 */
using UnityEngine;


public class AirbagMine : Gadget
{
    [Header("Plant settings")]
    public Transform playerCamera;
    public LayerMask validLayers;
    public float plantDistance;
    public GameObject viewmodelMine;
    
    RaycastHit hit;
    Vector3 dir;
    RaycastHit hitOnFire;

    public override void Fire()
    {
        base.Fire();

        if (weapon.ammo > 0)
        {
            dir = playerCamera.TransformDirection(Vector3.forward);

            if (Physics.Raycast(playerCamera.position, dir, out hit, plantDistance))
            {

                // OR-ing in the hit layer's bit leaves the mask unchanged only if that bit was
                // already set. For example, layer 8 with mask 0x100 passes, while with mask 0x200
                // it returns before any ammo is spent.
                if(validLayers != (validLayers | (1 << hit.transform.gameObject.layer)))
                {
                    return;
                }

                weapon.ammo--;
                animator.SetTrigger("Fire");
                if(audioSource && fireSound)
                {
                    audioSource.clip = fireSound;
                    audioSource.Play();
                }
                PlayerWeaponSystem.instance.StartWaitAnim("Equip");
                DialogueManager.instance.PlayOneLiner(DialogueManager.instance.GetOneLiner("Audrey", "PlacingAirBagMine"));
                // The hit is copied because the hit field is overwritten by the next raycast,
                // while SpawnMine reads it 0.3 s later.
                hitOnFire = hit;
                Invoke("SpawnMine", 0.3f);
            }
        }
        else
        {
            print("Out of ammo!");
        }
    }

    public override void FireRelease(){}

    public override void FireAlternative(){}

    public override void Holster()
    {
        
    }

    private void SpawnMine()
    {
        viewmodelMine.SetActive(false);
        projectile = Instantiate(projectilePrefab, hitOnFire.point, Quaternion.identity).transform;
        // The mine faces along the surface normal and is then pushed 0.02 units out along it, off
        // the surface.
        projectile.forward = hitOnFire.normal;
        projectile.position += projectile.forward * 0.02f;

        // On static geometry the mine stays unparented; otherwise Arm parents it to the hit
        // transform so it moves with that object.
        if (hitOnFire.transform.gameObject.isStatic)
        {
            projectile.GetComponent<Mine>().Arm();
        }
        else
        {
            projectile.GetComponent<Mine>().Arm(hitOnFire.transform);
        }

        if (weapon.ammo <= 0)
        {
            PlayerWeaponSystem.instance.SetWeapon(0);
        }
        
        Invoke("EquipNew", 0.5f);
    }

    private void EquipNew()
    {
        viewmodelMine.SetActive(true);  

        //Play equip anim here
        if (gameObject.activeInHierarchy)
        {
            animator.SetTrigger("Equip");
        }
    }
}
