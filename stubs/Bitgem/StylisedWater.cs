// Stand-in for Bitgem's stylised water (Bitgem.VFX.StylisedWater): src only imports the namespace (UnshrinkState.cs).
namespace Bitgem.VFX.StylisedWater
{
    // The water volume component; nothing of it is used.
    public class WaterVolumeBase : UnityEngine.MonoBehaviour
    {
    }
}
