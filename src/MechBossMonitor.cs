/*
 * Shows one face on the tech head by zeroing every blend shape and then setting one to full
 * weight.
 */
using UnityEngine;

public class MechBossMonitor : MonoBehaviour
{
    [Header("Drag from scene")]
    public SkinnedMeshRenderer techHeadSkinnedMeshRenderer;

    public MechBoss MechBoss { get; set; }

    public void SetFace(TechHeadFace techHeadFace)
    {
        ResetAllFaces();
        // The enum's integer value is used as the blend shape index, so it must lie below
        // blendShapeCount.
        techHeadSkinnedMeshRenderer.SetBlendShapeWeight((int)techHeadFace, 100f);
    }

    private void ResetAllFaces()
    {
        var count = techHeadSkinnedMeshRenderer.sharedMesh.blendShapeCount;
        for (int i = 0; i < count; i++)
        {
            techHeadSkinnedMeshRenderer.SetBlendShapeWeight(i, 0f);
        }
    }
}
