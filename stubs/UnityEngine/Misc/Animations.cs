// Stand-in for Unity's UnityEngine.Animations namespace: src only imports it (ConveyorBeltScroller), so it
// holds just the constraint source type.
namespace UnityEngine.Animations
{
    public struct ConstraintSource
    {
        public Transform sourceTransform { get; set; }
        public float weight { get; set; }
    }
}
