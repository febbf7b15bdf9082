/*
 * Drives an emissive material that starts dark and blinks at random 1 to 8 second intervals until
 * switched fully on. Update starts each blink as a coroutine that raises and lowers emission over
 * twice blinkTime. SwitchOn and Toggle stop a running blink and set full emission, and IsFullyOn
 * stops Update from scheduling more.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LedLightBlink : MonoBehaviour
{
    public Color color;
    public float blinkTime;

    float delayTime;
    Renderer rend;
    bool blink = false;

    Coroutine blinkRoutine;

    public bool IsFullyOn { get; private set; } = false;

    void Start()
    {
        rend = GetComponent<Renderer>();
        delayTime = Random.Range(1.0f, 8.0f) + Time.time;

        rend.material.SetColor("_EmissionColor", color * (Mathf.LinearToGammaSpace(0) ));
    }

    public void SwitchOn()
    {
        IsFullyOn = true;

        if (blink)
        {
            StopCoroutine(blinkRoutine);
            blink = false;
        }

        rend.material.SetColor("_EmissionColor", color * (Mathf.LinearToGammaSpace(1)));
    }
    public void Toggle()
    {
        // Toggling off only clears the flag; emission stays lit until the next blink from Update
        // overwrites it.
        IsFullyOn = !IsFullyOn;
        if (IsFullyOn == false)
            return;

        if (blink)
        {
            StopCoroutine(blinkRoutine);
            blink = false;
        }


        rend.material.SetColor("_EmissionColor", color * (Mathf.LinearToGammaSpace(1)));
    }

    void Update()
    {
        if (IsFullyOn)
            return;

        if (blink == false && Time.time > delayTime)
        {
            delayTime = Random.Range(1.0f, 8.0f) + Time.time;
            blinkRoutine = StartCoroutine(Blink());
        }
    }

    IEnumerator Blink()
    {
        blink = true;

        // f runs from 0 to 2 and PingPong(f, 1) rises from 0 to 1 and falls back to 0; with
        // blinkTime 0.5, f gains 2 per second, so one blink takes about 1 second.
        for (float f = 0; f < 2f; f += Time.deltaTime / blinkTime)
        {
            float emission = Mathf.PingPong(f, 1);
            rend.material.SetColor("_EmissionColor", color * (Mathf.LinearToGammaSpace(emission)));

            yield return null;
        }

        blink = false;
    }
}
