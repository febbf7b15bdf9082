// Stand-in for Rewired's InputManager: the scene object that owns Rewired; input itself lives in ReInput.
namespace Rewired
{
    public class InputManager : UnityEngine.MonoBehaviour
    {
    }
}
