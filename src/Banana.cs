/*
 * Hold-to-throw banana. Fire starts a hold timer and the FireHold animation. FireRelease spends
 * ammo and throws at once if the hold lasted ThrowMinTime; otherwise it schedules the throw for
 * the remaining time and sets throwing, which makes Fire return early. RealThrow spawns the
 * projectile, hides the held banana and shows it again 0.2 s later through EquipNew. OnDisable
 * clears throwing and cancels both pending invokes.
 */
using UnityEngine;

public class Banana : Gadget
{
    public float throwForce;

    private bool throwHold = false;
    const float ThrowMinTime = 0.7f;
    private float timer;
    private bool throwing;

    public GameObject viewmodelBanana;

    private void OnEnable()
    {
        throwHold = false;
        // OnDisable may have cancelled the EquipNew that shows the next banana.
        viewmodelBanana.SetActive(true);
    }

    private void OnDisable()
    {
        throwing = false;
        // This drops a pending RealThrow or EquipNew, so a delayed throw that is still waiting
        // when the gadget is disabled never spawns.
        CancelInvoke();
    }

    public override void Update()
    {
        base.Update();
        if (throwHold)
        {
            timer += Time.deltaTime;
        }
    }

    public override void Fire()
    {
        base.Fire();

        if (throwing)
        {
            return;
        }

        if(weapon.ammo > 0)
        {
            timer = 0;
            throwHold = true;
            animator.SetTrigger("FireHold");
        }
        else
        {
            print("Out of ammo!");
        }
    }

    public override void FireRelease()
    {
        if (throwHold)
        {
            throwHold = false;
            animator.SetTrigger("Fire");
            PlayerWeaponSystem.instance.StartWaitAnim("Equip");

            weapon.ammo--;

            // For example, a release after 0.3 s invokes RealThrow 0.4 s later, while a release
            // after 1 s throws immediately.
            if (timer >= ThrowMinTime)
            {
                RealThrow();
            }
            else
            {
                throwing = true;
                Invoke("RealThrow", ThrowMinTime - timer);
            }
        }
    }

    void RealThrow()
    {
        throwing = false;
        DialogueManager.instance.PlayOneLiner(DialogueManager.instance.GetOneLiner("Audrey", "PlacingBanana"));
        
        projectile = Instantiate(projectilePrefab, spawnPos.position, spawnPos.rotation).transform;
        // VelocityChange ignores mass, so throwForce is the speed added directly along the
        // gadget's forward.
        projectile.GetComponent<Rigidbody>().AddForce(transform.forward * throwForce, ForceMode.VelocityChange);

        viewmodelBanana.SetActive(false);

        if (audioSource && fireSound)
        {
            audioSource.clip = fireSound;
            audioSource.Play();
        }

        if (weapon.ammo <= 0)
        {
            PlayerWeaponSystem.instance.SetWeapon(0);
        }

        Invoke("EquipNew", 0.2f);
    }

    public override void FireAlternative(){}

    public override void Holster()
    {
        throwHold = false;
    }

    private void EquipNew()
    {
        viewmodelBanana.SetActive(true);
    }
}
