/*
 * Base for held gadgets. Awake caches the Animator and AudioSource. Update counts reloadTimer down
 * and applies look sway. Fire restarts the reload timer once it has gone negative. Subclasses
 * override Fire and call the base version, implement FireRelease, FireAlternative and Holster, and
 * read and decrement weapon.ammo; weapon is never set in this class.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public abstract class Gadget : MonoBehaviour
{
    [System.NonSerialized]
    public Weapons weapon;
    [System.NonSerialized]
    public Animator animator;

    [Header("General Settings")]
    public GameObject projectilePrefab;
    public Transform spawnPos;
    public float reloadDuration;

    [Header("Sway")]
    public float swaySpeed = 0.3f;

    [Header("Sound Effects")]
    public AudioClip unholsterSound;
    public AudioClip holsterSound;
    public AudioClip fireSound;
    public AudioClip altFireSound;
    public AudioClip reloadSound;
    public AudioClip outOfAmmoSound;
    protected AudioSource audioSource;

    /// <summary>
    /// The timer starts at 0, so a Fire call before the first Update sees 0 &gt;= 0 and returns
    /// without restarting it.
    /// </summary>
    float reloadTimer;

    float mx;
    float my;

    protected Transform projectile;

    public abstract void FireRelease();

    public abstract void FireAlternative();

    public abstract void Holster();

    public virtual void Awake()
    {
        animator = GetComponent<Animator>();
        audioSource = GetComponent<AudioSource>();
    }

    public virtual void Update()
    {
        reloadTimer -= Time.deltaTime;
        WeaponSway();
    }

    public void WeaponSway()
    {
        mx = InputSystem.instance.playerRewired.GetAxis("Look Horizontal") * GameManager.instance.sensitivity;
        my = InputSystem.instance.playerRewired.GetAxis("Look Vertical") * GameManager.instance.sensitivity;

        //we rotate the quaternion based on the values above
        transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.Euler(-my * 2, mx * 2, 0), Time.deltaTime * swaySpeed);
    }

    public virtual void Fire()
    {
        if(reloadTimer >= 0)
        {
            return;
        }

        reloadTimer = reloadDuration;
    }
}
