using UnityEngine;

/// <summary>
/// Enlarges the bounds of all child meshes so Unity never culls them
/// </summary>
public class IgnoreOcclusion : MonoBehaviour
{
    void Start()
    {
        MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
        SkinnedMeshRenderer[] skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (MeshFilter meshFilter in meshFilters)
        {
            // A 1000 unit box centred on the origin keeps these meshes from being culled;
            // accessing mesh creates an instance per filter.
            meshFilter.mesh.bounds = new Bounds(Vector3.zero, Vector3.one * 1000f);
        }
        foreach (SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers)
        {
            skinnedMeshRenderer.localBounds = new Bounds(Vector3.zero, Vector3.one * 1000f);
        }
    }
}
