/*
 * Animates a TV screen by swapping material slot 1 through a list of frame materials. Start builds
 * one full materials array per frame. Update steps through them every timePerFrame seconds and
 * sets a random blend shape weight. ShutdownTv stops the stepping and puts the black material in
 * slot 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class GeneralFatTelevision : MonoBehaviour
{
	public Material black;
    public Material[] frames;
    public float timePerFrame = 0.1f;
	private float timer;
	private int matId;
    public SkinnedMeshRenderer rend;
    private readonly List<Material[]> possibleMaterials = new();
    public bool animateOnStart;

    private bool animate;

    void Start()
    {
		for (int i = 0; i < frames.Length; i++)
		{
			// Each read of rend.materials returns a new array, so every list entry can hold a
			// different frame in slot 1.
			possibleMaterials.Add(rend.materials);
			possibleMaterials[i][1] = frames[i];
		}

        if (animateOnStart)
            StartTv();
    }

    public void StartTv()
    {
        animate = true;
    }

    public void ShutdownTv()
    {
		animate = false;
        Material[] mats = rend.materials;
		// The whole array has to be assigned back, because changing the copy alone does not affect
		// the renderer.
		mats[1] = black; // "Frame" material
		rend.materials = mats;
    }

    void Update()
    {
        if (!animate) { return; }

		// Because timer starts at 0, the first animated frame switches at once. matId goes from 0
		// to 1, so with 3 frames the order is 1, 2, 0, 1 and so on.
		timer -= Time.deltaTime;
		if (timer < 0)
		{
			timer = timePerFrame;
			matId++;
			if (matId >= possibleMaterials.Count)
				matId = 0;
			rend.materials = possibleMaterials[matId];
			// Each frame change also picks a random weight from 0 to 100 for blend shape 0.
			rend.SetBlendShapeWeight(0, Random.Range(0f,100f));
		}
    }
}
