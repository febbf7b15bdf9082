// Stand-in for Unity's Mesh, CombineInstance and MeshFilter: a mesh keeps its vertices, bounds and
// blend shape names; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        internal Vector3[] verts = new Vector3[0];
        internal List<string> blendShapes = new List<string>();
        public Bounds bounds;
        /// <summary>The filter whose own copy this is (see MeshFilter.mesh).</summary>
        [NonSerialized] internal MeshFilter owner;

        public Mesh() { }

        /// <summary>Setting the vertices recalculates the bounds, as in Unity.</summary>
        public Vector3[] vertices
        {
            get => (Vector3[])verts.Clone();
            set { verts = (Vector3[])value.Clone(); RecalculateBounds(); }
        }

        void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            var b = new Bounds(verts[0], Vector3.zero);
            foreach (Vector3 v in verts) b.Encapsulate(v);
            bounds = b;
        }

        public int blendShapeCount => blendShapes.Count;
        /// <summary>Adds a frame to the named blend shape (the shape is created on its first frame); the deltas
        /// are not kept.</summary>
        public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            if (!blendShapes.Contains(shapeName)) blendShapes.Add(shapeName);
        }

        /// <summary>Puts the vertices of the given meshes, moved by their matrices, into this mesh.</summary>
        public void CombineMeshes(CombineInstance[] combine)
        {
            var all = new List<Vector3>();
            foreach (CombineInstance c in combine)
            {
                if (c.mesh == null) continue;
                foreach (Vector3 v in c.mesh.verts) all.Add(c.transform.MultiplyPoint3x4(v));
            }
            vertices = all.ToArray();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;

        /// <summary>Like Unity, the first read makes this filter its own copy of the shared mesh (or a new mesh
        /// when there is none); a mesh assigned here is used as it is.</summary>
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null) sharedMesh = new Mesh { owner = this };
                else if (sharedMesh.owner != this)
                    sharedMesh = new Mesh
                    {
                        name = sharedMesh.name + " Instance", bounds = sharedMesh.bounds, owner = this,
                        verts = sharedMesh.verts, blendShapes = new List<string>(sharedMesh.blendShapes),
                    };
                return sharedMesh;
            }
            set { sharedMesh = value; if (value != null && value.owner == null) value.owner = this; }
        }
    }
}
