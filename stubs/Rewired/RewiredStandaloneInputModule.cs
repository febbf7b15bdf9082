// Stand-in for Rewired's UI input module (Rewired.Integration.UnityUI): holds the Rewired manager it reads from.
namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule : UnityEngine.MonoBehaviour
    {
        public InputManager RewiredInputManager { get; set; }
    }
}
