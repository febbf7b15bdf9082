/*
 * Timed see-through overlay. Initialize stores the duration, starts ShowEffect and enables
 * LateUpdate. ShowEffect waits 2.5 unscaled seconds, then collects NPCs whose material has the
 * see-through property and the materials of one CollectableItem. It fades the overlay and strength
 * up over fadeDuration, holds while effectDuration stays non-negative, fades down and disables
 * itself. LateUpdate writes currentEffectStr to the collected materials each frame, and IsRunning
 * covers the whole coroutine.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpytaclesEffect : MonoBehaviour
{
    [SerializeField] Image effectOverlayImg;

    [SerializeField][Range(0f, 1f)] float effectOverlayAlpha = 0.1f;
    [SerializeField] float fadeDuration = 0.25f;
    
    int seeThroughPropertyId;
    float effectDuration;
    
    Material[] collectibleMats;
    bool collectibleActive;

    float currentEffectStr;

    readonly List<BaseNpcController> npcs = new List<BaseNpcController>();

    public bool IsRunning { get; private set; } = false;

    void Awake()
    {
        // Starting disabled means LateUpdate runs only between Initialize and the end of
        // ShowEffect.
        enabled = false;
        effectOverlayImg.enabled = false;
        seeThroughPropertyId = Shader.PropertyToID("_SeeThroughTransparency");
    }
    
    public void Initialize(float effectDuration)
    {
        this.effectDuration = effectDuration;
        StartCoroutine(ShowEffect());
        enabled = true;
    }

    void LateUpdate()
    {
        // The countdown starts at Initialize and includes the 2.5 s delay. At time scale 1 with a
        // duration of 5, full strength lasts until about 5 s, followed by a fadeDuration fade.
        effectDuration -= Time.deltaTime;

        // The fade-out's last step can leave t below 0, so the strength is clamped before it is
        // written.
        if(currentEffectStr < 0)
        {
            currentEffectStr = 0;
        }

        for (int i = npcs.Count - 1; i >= 0; i--)
        {
            // Reading .material gives each renderer its own material instance, so each NPC is set
            // separately.
            npcs[i].MeshRenderer.material.SetFloat(seeThroughPropertyId, currentEffectStr);
        }

        if(collectibleActive)
        {
            foreach (Material m in collectibleMats)
            {
                if (!m.HasProperty(seeThroughPropertyId))
                {
                    continue;
                }

                m.SetFloat(seeThroughPropertyId, currentEffectStr);
            }
        }
    }

    System.Collections.IEnumerator ShowEffect()
    {
        IsRunning = true;

        float delay = 2.5f;
        while(delay > 0)
        {
            yield return null;
            delay -= Time.unscaledDeltaTime;
        }

        foreach (BaseNpcController npc in AIDirector.instance.npcs)
        {
            if(npc.MeshRenderer.material.HasProperty(seeThroughPropertyId))
            {
                npcs.Add(npc);
            }
        }

        yield return null;

        CollectableItem ci = FindObjectOfType<CollectableItem>();
        if (ci != null)
        {
            collectibleMats = ci.materials;
            if (collectibleMats.Length > 0)
                            {
                collectibleActive = true;
            }
        }

        yield return null;        

        effectOverlayImg.enabled = true;

        float t = 0;
        Color clr = effectOverlayImg.color;
        // t rises past 1 within fadeDuration and is then held until effectDuration runs out; the
        // fade-out starts from that value.
        while(effectDuration >= 0)
        {
            if (t < 1f)
            {
                t += Time.unscaledDeltaTime / fadeDuration;

                currentEffectStr = t;

                clr.a = Mathf.Lerp(0, effectOverlayAlpha, t);
                effectOverlayImg.color = clr;
                
            }

            yield return null;
        }
        
        while(t > 0)
        {
            t -= Time.unscaledDeltaTime / fadeDuration;

            clr.a = Mathf.Lerp(0, effectOverlayAlpha, t);
            effectOverlayImg.color = clr;

            currentEffectStr = t;

            yield return null;
        }

        effectOverlayImg.enabled = false;

        IsRunning = false;
        enabled = false;
    }
}
