/*
 * Gives the corn and pot an interactable shader on wake and hides all effects; the
 * ActivateExplosions coroutine restores the saved shader, lights the fire, waits a random delay,
 * enables each explosion in array order, then darkens the corn. It reuses the materials cached in
 * Awake and the waits built in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CornPlant : MonoBehaviour
{
    [SerializeField] private GameObject fireEffect;

    [SerializeField] private GameObject[] explosionEffects;

    [SerializeField] private float timeBetweenExplosions;

    [SerializeField] private Renderer cornRenderer;
    [SerializeField] private Renderer potRenderer;

    Shader defaultShader;
    [SerializeField] Shader interactableShader;

    private WaitForSeconds wfsExplosions;

    private WaitForSeconds wfsRandom;

    Material[] materials;
    private void Awake()
    {
        // Renderer.materials returns an array, so edits only show once the array is assigned back.
        materials = cornRenderer.materials;
        defaultShader = materials[0].shader;
        materials[0].shader = interactableShader;
        potRenderer.material.shader = interactableShader;
        cornRenderer.materials = materials;
    }

    private void Start()
    {
        fireEffect.SetActive(false);

        foreach (GameObject effect in explosionEffects)
        {
            effect.SetActive(false);
        }

        wfsExplosions = new WaitForSeconds(timeBetweenExplosions);
        // The delay is drawn once per plant, between 0.75 and 1 seconds, and reused on every
        // activation.
        wfsRandom = new WaitForSeconds(UnityEngine.Random.Range(0.75f, 1f));
    }

    public IEnumerator ActivateExplosions()
    {
        yield return null;
        materials[0].shader = defaultShader;
        potRenderer.material.shader = defaultShader;
        cornRenderer.materials = materials;

        fireEffect.SetActive(true);

        yield return wfsRandom;

        foreach(GameObject explosionEffect in explosionEffects)
        {
            explosionEffect.SetActive(true);

            yield return wfsExplosions;
        }

        // i grows by frame time until it reaches 1, so the fade lasts about one second; at i = 0.5
        // the colour is mid grey.
        for (float i = 0; i < 1f; i += Time.deltaTime)
        {
            Color matColor = Color.Lerp(Color.white, Color.black, i);

            foreach(Material material in materials)
            {
                material.color = matColor;
            }

            cornRenderer.materials = materials;

            yield return null;
        }
    }
}
