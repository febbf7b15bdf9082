/*
 * Airbag mine. OnEnable shows the disabled orb material. Arm shows the activated material, makes
 * the body kinematic and optionally parents it to a moving surface. The first trigger entry after
 * arming plays a randomised sound, inflates cushionObject and calls MineActivation on NPCs in the
 * knockback sphere. The mine then unparents, becomes non-kinematic and shows the disabled material
 * again, and alreadyActivated keeps it one-shot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Mine : MonoBehaviour
{
    public bool armed;

    public LayerMask affectedLayers;
    public Transform knockbackSpherePosition;
    public float knockbackSphereRadius;
    public float forceAmount;

    bool alreadyActivated = false;
    public Rigidbody rb;
    public float throwForce;

    public MeshRenderer redOrbMesh;
    public Material activatedMaterial;
    public Material disabledMaterial;

    [Header("Sound Effect")]
    public AudioClip activationSound;
    AudioSource audioSource;

    [Header("Visual Effect")]
    public Vector3 startingScale = Vector3.zero;
    public Vector3 endScale = new Vector3(50, 50, 50);
    public AnimationCurve animationCurve;
    public float duration = 0.3f;
    public Transform cushionObject;
    public float ragdollDuration = 10;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        audioSource.loop = false;
    }

    private void OnEnable()
    {
        redOrbMesh.material = disabledMaterial;
    }

    public void Arm(Transform setParent = null)
    {
        armed = true;

        redOrbMesh.material = activatedMaterial;
        // Kinematic keeps the planted mine in place, following its parent if it has one, instead
        // of falling.
        rb.isKinematic = true;
        
        if(setParent != null)
        {
            transform.SetParent(setParent);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (alreadyActivated || !armed)
        {
            return;
        }

        Activate();
        alreadyActivated = true;

        transform.parent = null;
        rb.isKinematic = false;
        redOrbMesh.material = disabledMaterial;
    }

    void Activate()
    {
        if (activationSound)
        {
            audioSource.volume = Random.Range(0.75f, 1f);
            audioSource.pitch = Random.Range(0.7f, 1.3f);

            audioSource.clip = activationSound;
            audioSource.Play();
        }

        StartCoroutine(VisualEffectCoroutine());

        // Trigger colliders are skipped, and an NPC with several colliders inside the sphere
        // receives one call per collider.
        Collider[] affected = Physics.OverlapSphere(knockbackSpherePosition.position, knockbackSphereRadius, affectedLayers, QueryTriggerInteraction.Ignore);

        foreach (Collider hitCollider in affected)
        {
            BaseNpcController npc = hitCollider.transform.root.GetComponentInChildren<BaseNpcController>();
            if (npc)
            {                
                npc.MineActivation(forceAmount, transform.position, ragdollDuration);
            }
        }
    }

    IEnumerator VisualEffectCoroutine()
    {
        float t = 0;

        while (t < 1)
        {
            // With duration 0.3, t reaches 1 after 0.3 s; the last step can pass 1, so the curve
            // is evaluated slightly beyond its end.
            t += Time.deltaTime / duration;

            cushionObject.localScale = Vector3.Lerp(startingScale, endScale, animationCurve.Evaluate(t));

            yield return null;
        }
    }
}
