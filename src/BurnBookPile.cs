/*
 * Book pile that can be burned once. Toggling locks it, raises suspicion at the player, unlocks an
 * achievement and fades the pile's colors. ChangeColor blends from white to targetColor over about
 * one second. It writes the blend both to the shared book material and to each burn renderer's own
 * material.
 */
using System.Collections;
using UnityEngine;

public class BurnBookPile : InteractableItem
{
    public Renderer bookRenderer;
    public Renderer[] burnMaterials;
    public Color targetColor;

    private void Start()
    {
        // Writing to sharedMaterial changes the material asset itself, so it is reset to white at
        // start for the pile to begin unburned.
        bookRenderer.sharedMaterial.color = Color.white;
    }

    [ObjectiveCompletionMethodAttribute("archives.burn_books")]
    public override void Toggle()
    {
        base.Toggle();
        // Clearing interactable after the base toggle makes the burn run only once.
        interactable = false;

        AIDirector.instance.Suspicion(Player.instance.transform.position, true);

        if (SteamworksManager.Instance)
        {
            SteamworksManager.Instance.UnlockAchievement("BOOKBURN");
        }

        StartCoroutine(ChangeColor());
    }

    IEnumerator ChangeColor()
    {
        float t = 0;

        while (t < 1f)
        {
            // t grows by frame time, so the blend takes about one second whatever the frame rate.
            t = t + Time.deltaTime;
            Color _c = Color.Lerp(Color.white, targetColor, t);
            bookRenderer.sharedMaterial.color = _c;
            foreach (Renderer rend in burnMaterials)
            {
                // Renderer.material gives each burn renderer its own material instance, unlike the
                // shared book material.
                rend.material.color = _c;
            }
            yield return null;
        }

        // Sets the exact target color, because the last loop step can leave t just short of or
        // past 1.
        bookRenderer.sharedMaterial.color = targetColor;
        foreach (Renderer rend in burnMaterials)
        {
            rend.material.color = targetColor;
        }
    }
}
