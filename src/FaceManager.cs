/*
 * Shows one expression at a time, picked each update by priority: spotting, then alerted or in
 * combat, then knocked out or dead, otherwise neutral. Init must run first to cache the mesh that
 * supplies the blend shape count.
 */
using UnityEngine;

public class FaceManager : MonoBehaviour
{
    [Header("Drag from model")]
    public SkinnedMeshRenderer skinnedMeshRenderer;
    
    private Mesh skinnedMesh;
    
    public void Init()
    {
        skinnedMesh = skinnedMeshRenderer.sharedMesh;
    }
    
    public void MyUpdate(BaseNpcController npc)
    {
        if (npc.Spotting && npc.Spotting.IsSpotting)
        {
	        SetFace(Face.Wut);
        }
        else if (npc.IsAlerted || npc.IsInCombat)
        {
	        SetFace(Face.Angry);
        }
        else if (npc.IsKnockedOut || npc.IsDead)
        {
	        SetFace(Face.Surprise);
        }
        else
        {
	        SetNeutralFace();
        }
    }

    private void SetFace(Face face)
    {
	    for (int i = 0; i < skinnedMesh.blendShapeCount; i++)
	    {
		    // The Face value is used as the blend shape index; it is set to 100 and every other
		    // shape to 0.
		    skinnedMeshRenderer.SetBlendShapeWeight(i, i == (int)face ? 100 : 0);
	    }
    }

	private void SetNeutralFace()
	{
		for (int i = 0; i < skinnedMesh.blendShapeCount; i++)
		{
			skinnedMeshRenderer.SetBlendShapeWeight(i, 0);
		}
	}
}
