// Stand-in for A* Pathfinding Project's graph types (Pathfinding): Int3, GraphNode, NavGraph and a point graph that the host lays out.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    // An integer position in millimetres (1 world unit = 1000), as A* stores node positions.
    [Serializable]
    public struct Int3 : IEquatable<Int3>
    {
        public const int Precision = 1000;
        public const float FloatPrecision = 1000f;
        public const float PrecisionFactor = 0.001f;

        public int x, y, z;

        public Int3(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static explicit operator Int3(Vector3 v) => new Int3(
            (int)Math.Round(v.x * FloatPrecision), (int)Math.Round(v.y * FloatPrecision), (int)Math.Round(v.z * FloatPrecision));

        public static explicit operator Vector3(Int3 i) => new Vector3(i.x * PrecisionFactor, i.y * PrecisionFactor, i.z * PrecisionFactor);

        public static bool operator ==(Int3 a, Int3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(Int3 a, Int3 b) => !(a == b);
        public bool Equals(Int3 other) => this == other;
        public override bool Equals(object obj) => obj is Int3 other && this == other;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => "( " + x + ", " + y + ", " + z + ")";
    }

    // A node of a graph: a point the agents can walk to.
    public class GraphNode
    {
        public Int3 position;
        public bool Walkable { get; set; } = true;
        internal GraphNode(Int3 position) { this.position = position; }
    }

    // A graph of nodes.
    public abstract class NavGraph
    {
        // Calls action for every node of the graph.
        public abstract void GetNodes(Action<GraphNode> action);
    }

    // A graph made of loose points; the host adds them (scenes are not loaded from files here).
    public class PointGraph : NavGraph
    {
        readonly List<GraphNode> nodes = new List<GraphNode>();

        // Host hook (also A*'s own API): adds a walkable node at the position and returns it.
        public GraphNode AddNode(Int3 position)
        {
            var node = new GraphNode(position);
            nodes.Add(node);
            return node;
        }

        // Host hook: AddNode at a world position.
        public GraphNode AddNode(Vector3 position) => AddNode((Int3)position);

        public override void GetNodes(Action<GraphNode> action)
        {
            foreach (GraphNode node in nodes.ToArray()) action(node);
        }
    }

    // The graphs of the scene's AstarPath.
    public class AstarData
    {
        public PointGraph pointGraph { get; } = new PointGraph();
        public NavGraph[] graphs { get; }

        public AstarData() { graphs = new NavGraph[] { pointGraph }; }
    }
}
