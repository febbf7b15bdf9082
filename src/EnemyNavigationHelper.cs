using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

/// <summary>
/// Sits on the AIDirector object and picks nodes of the A* graph for NPCs to move to: firing spots
/// that see a position, and hiding spots that do not.
/// </summary>
public class EnemyNavigationHelper : MonoBehaviour
{
    [Tooltip("Layers that block sight between a node and the position")]
    public LayerMask sightBlockingLayers = Physics.DefaultRaycastLayers;

    public GraphNode GetRandomNodeInRadiusWithLineOfSight(Vector3 center, float radius, float height)
    {
        return GetRandomNodeInRadius(center, radius, height, true);
    }

    public GraphNode GetRandomNodeInRadiusWithNoLineOfSight(Vector3 center, float radius, float height)
    {
        return GetRandomNodeInRadius(center, radius, height, false);
    }

    /// <summary>
    /// Sight is judged by a ray from the node, raised by height, to the center raised by height.
    /// Returns null when no walkable node in the radius fits.
    /// </summary>
    private GraphNode GetRandomNodeInRadius(Vector3 center, float radius, float height, bool lineOfSight)
    {
        if (AstarPath.active == null) return null;

        List<GraphNode> candidates = new List<GraphNode>();
        Vector3 eye = center + Vector3.up * height;
        foreach (NavGraph graph in AstarPath.active.data.graphs)
        {
            graph.GetNodes(node =>
            {
                Vector3 position = (Vector3)node.position;
                if (!node.Walkable || (position - center).sqrMagnitude > radius * radius) return;
                bool blocked = Physics.Linecast(position + Vector3.up * height, eye, sightBlockingLayers, QueryTriggerInteraction.Ignore);
                if (blocked != lineOfSight) candidates.Add(node);
            });
        }

        return candidates.Count == 0 ? null : candidates[Random.Range(0, candidates.Count)];
    }
}
