// Stand-in for Unity's Collider, BoxCollider, SphereCollider and CapsuleCollider: no bodies are simulated;
// each collider is a simple world-space shape (following its transform's position, rotation and scale)
// that Physics queries test against.
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        bool isEnabled = true;
        public bool isTrigger;

        public bool enabled { get => isEnabled; set => isEnabled = value; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        internal abstract Shape WorldShape();

        /// <summary>A capsule along one local axis (0 x, 1 y, 2 z) of the transform, sized by its scale like Unity.</summary>
        internal Shape CapsuleAlong(Vector3 center, float radius, float height, int direction)
        {
            Vector3 s = transform.lossyScale;
            s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            float axisScale = s[direction];
            float r = radius * Math.Max(s[(direction + 1) % 3], s[(direction + 2) % 3]);
            float half = Math.Max(height * axisScale * 0.5f - r, 0f);
            Vector3 axis = Vector3.zero;
            axis[direction] = 1f;
            Vector3 c = transform.TransformPoint(center);
            Vector3 up = transform.rotation * axis;
            return new CapsuleShape(c - up * half, c + up * half, r);
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override Shape WorldShape()
            => new BoxShape(transform.TransformPoint(center), transform.rotation, Vector3.Scale(size * 0.5f, transform.lossyScale));
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        internal override Shape WorldShape()
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            Vector3 c = transform.TransformPoint(center);
            return new CapsuleShape(c, c, r);
        }
    }

    public sealed class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        /// <summary>The axis the capsule runs along: 0 x, 1 y, 2 z.</summary>
        public int direction = 1;

        internal override Shape WorldShape() => CapsuleAlong(center, radius, height, direction);
    }
}
