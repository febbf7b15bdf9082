/*
 * Cross-fades between three post-processing volumes (normal, shrunken and stopwatch) by animating
 * their weights. Awake registers the component as the static instance and loads the active scene's
 * normal and shrunken profiles from the SceneData resource. It then gives only the normal volume
 * any weight. FadeToNewVolume starts a coroutine that, each frame, lowers the outgoing volume and
 * raises the target one. It then records the target as the last style, so a request for the style
 * already shown is skipped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class PostProcessingManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake overwrites any earlier one.
    /// </summary>
    public static PostProcessingManager instance;

    [Sirenix.OdinInspector.ReadOnly]
    public PostProcessVolume normalVolume;
    [Sirenix.OdinInspector.ReadOnly]
    public PostProcessVolume shrunkenVolume;
    public PostProcessVolume stopwatchVolume;
    private PostProcessStyle lastStyle;

    void Awake()
    {
        instance = this;

        // Loaded by asset name from a Resources folder; GetSceneData returns the first entry when
        // no scene name matches.
        SceneDataSO allScenes = (SceneDataSO)Resources.Load("SceneData", typeof(SceneDataSO));

        normalVolume.profile = allScenes.GetSceneData(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name).normalPostProcessingProfile;
        shrunkenVolume.profile = allScenes.GetSceneData(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name).shrunkenPostProcessingProfile;

        // The fade moves the outgoing volume from weight 1 to 0, so exactly one volume starts at
        // full weight.
        normalVolume.weight = 1;
        shrunkenVolume.weight = 0;
        stopwatchVolume.weight = 0;
    }

    public void FadeToNewVolume(float duration, PostProcessStyle targetStyle)
    {
        StartCoroutine(FadeToNewVolumeCoroutine(duration, targetStyle));
    }

    IEnumerator FadeToNewVolumeCoroutine(float duration, PostProcessStyle targetStyle)
    {
        // A request for the current style does no fading, and the assignment below leaves
        // lastStyle unchanged.
        if (targetStyle != lastStyle)
        {
            // t is the fade fraction. With a duration of 0.5 and 60 unscaled frames per second,
            // each frame adds about 0.033, so the fade takes about 30 frames.
            float t = 0f;
            while (t < 1f)
            {
                // Unscaled time keeps the fade running while time is stopped or scaled; a duration
                // of 0 makes t infinite and ends the loop after one frame. The last frame writes
                // the weights at t of 1 or more, which Lerp clamps to the target.
                t += Time.unscaledDeltaTime / duration;

                // fade initially from left to right
                // so, if you are going from normal to shrunken
                // normal volume's weight goes from 1 to 0, and shrunken volume's weight goes 0 to 1

                switch(targetStyle)
                {
                    case PostProcessStyle.Normal:
                        {
                            // Any last style other than Shrunken is treated as stopwatch, so only
                            // one outgoing volume is faded.
                            if (lastStyle == PostProcessStyle.Shrunken)
                            {
                                shrunkenVolume.weight = Mathf.Lerp(1f, 0f, t);

                            }
                            else // stopwatch
                            {
                                stopwatchVolume.weight = Mathf.Lerp(1f, 0f, t);
                            }
                            normalVolume.weight = Mathf.Lerp(0, 1f, t);

                            break;
                        }

                    case PostProcessStyle.Shrunken:
                        {
                            if (lastStyle == PostProcessStyle.Normal)
                            {
                                normalVolume.weight = Mathf.Lerp(1f, 0f, t);

                            }
                            else
                            {
                                stopwatchVolume.weight = Mathf.Lerp(1f, 0f, t);
                            }
                            shrunkenVolume.weight = Mathf.Lerp(0, 1f, t);
                            break;
                        }

                        case PostProcessStyle.Stopwatch:
                        {
                            if (lastStyle == PostProcessStyle.Normal)
                            {
                                normalVolume.weight = Mathf.Lerp(1f, 0f, t);
                            }
                            else
                            {
                                shrunkenVolume.weight = Mathf.Lerp(1f, 0f, t);
                            }
                            stopwatchVolume.weight = Mathf.Lerp(0, 1f, t);
                            break;
                        }
                }
                    

                yield return null;
            }
        }


        // Set only after the loop ends, so a fade started while another is running still compares
        // against the style from before the running fade.
        lastStyle = targetStyle;
    }

    /// <summary>
    /// Has an empty body.
    /// </summary>
    public void ActivateSpytacles()
    {
        

    }
}
