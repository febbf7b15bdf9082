// Stand-in for Unity's Renderer and its kinds (MeshRenderer, SkinnedMeshRenderer, SpriteRenderer, LineRenderer,
// TrailRenderer): nothing is drawn; they keep their materials and settings.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool isEnabled = true;
        Material[] mats = new Material[0];

        public bool enabled { get => isEnabled; set => isEnabled = value; }

        public Material sharedMaterial
        {
            get => mats.Length > 0 ? mats[0] : null;
            set { var a = mats.Length > 0 ? (Material[])mats.Clone() : new Material[1]; a[0] = value; mats = a; }
        }
        public Material[] sharedMaterials { get => (Material[])mats.Clone(); set => mats = (Material[])value.Clone(); }

        /// <summary>Like Unity, reading this gives the renderer its own copy of its first material (made once),
        /// so changes to it touch no other renderer.</summary>
        public Material material
        {
            get => mats.Length > 0 ? Own(0) : null;
            set => sharedMaterial = value;
        }
        /// <summary>Own copies of all materials, in a new array on every read; assign the array back to change
        /// which materials are used.</summary>
        public Material[] materials
        {
            get { for (int i = 0; i < mats.Length; i++) Own(i); return (Material[])mats.Clone(); }
            set => mats = (Material[])value.Clone();
        }

        Material Own(int i)
        {
            Material m = mats[i];
            if (m == null || m.owner == this) return m;
            var copy = new Material(m) { name = m.name + " (Instance)", owner = this };
            var a = (Material[])mats.Clone();
            a[i] = copy;
            mats = a;
            return copy;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        List<float> blendShapeWeights = new List<float>();
        public Mesh sharedMesh;
        public Bounds localBounds;

        public float GetBlendShapeWeight(int index) => index < blendShapeWeights.Count ? blendShapeWeights[index] : 0f;
        public void SetBlendShapeWeight(int index, float value)
        {
            while (blendShapeWeights.Count <= index) blendShapeWeights.Add(0f);
            blendShapeWeights[index] = value;
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public sealed class LineRenderer : Renderer
    {
        List<Vector3> positions = new List<Vector3> { Vector3.zero, Vector3.zero };

        public int positionCount
        {
            get => positions.Count;
            set
            {
                while (positions.Count < value) positions.Add(Vector3.zero);
                if (positions.Count > value) positions.RemoveRange(value, positions.Count - value);
            }
        }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public sealed class TrailRenderer : Renderer
    {
        public float time = 5f;
    }
}
