/*
 * Base for weapons. Start fills the ammo to maxAmmo and spawns a muzzle flash particle system
 * parented to the muzzle point. Subclasses supply Shoot and Reload, using the shared fields for
 * fire rate, last shot time, ammo and audio.
 */
using UnityEngine;

public abstract class Weapon : MonoBehaviour
{
    [Header("Prefabs")]
    public Transform projectilePrefab;
    public Transform muzzleFlashPrefab;
    protected ParticleSystem muzzleFlash;

    [Header("Drag from this prefab")]
    public Transform muzzlePosition;

    [Header("Shooting Related Settings")]
    public float fireFreq;
    protected float lastShot;

    [Header("Sound Effects")]
    protected AudioSource audioSource;
    public AudioClip fire;
    public AudioClip reload;

    public int maxAmmo;
    protected int currentAmmo;

    public bool IsEmpty
    {
        get
        {
            // Zero or negative ammo counts as empty.
            return currentAmmo < 1;
        }
    }

    public Transform MuzzlePositionForAimIK
    {
        get
        {
            return muzzlePosition;
        }
    }

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        if (!audioSource) return;

        audioSource.loop = false;
    }

    protected void Start()
    {
        currentAmmo = maxAmmo;
        // Instantiate muzzle flash at first frame
        muzzleFlash = Instantiate(muzzleFlashPrefab, muzzlePosition.position, muzzlePosition.rotation).GetComponent<ParticleSystem>();
        // Parenting makes the flash follow the muzzle as the weapon moves.
        muzzleFlash.transform.parent = muzzlePosition;
    }

    public void PlayReloadAudio()
    {
        if (reload)
        {
            // Random volume and pitch on each reload so that repeated sounds vary.
            audioSource.volume = Random.Range(0.75f, 1f);
            audioSource.pitch = Random.Range(0.7f, 1.3f);
            audioSource.clip = reload;
            audioSource.Play();
        }
    }

    // Children must implement these
    public abstract void Shoot();
    public abstract void Reload();
}
