// Stand-in for Rewired ControlMapper's UIElementInfo: the base component of the vendored ButtonInfo (src/Rewired/UI/ControlMapper).
namespace Rewired.UI.ControlMapper
{
    public abstract class UIElementInfo : UnityEngine.MonoBehaviour
    {
    }
}
