// Stand-in for A* Pathfinding Project's AstarPath: the scene's pathfinding object, holding the graphs that the host lays out.
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
    // The AstarPath of the current scene (set when it wakes).
    public static AstarPath active;

    // The graphs; the host adds nodes with AstarPath.active.data.pointGraph.AddNode(position).
    public AstarData data = new AstarData();

    void Awake()
    {
        active = this;
    }

    void OnDestroy()
    {
        if (ReferenceEquals(active, this)) active = null;
    }
}
