/*
 * An empty UIElementInfo subclass, kept out of the Add Component menu.
 */
using Rewired;
using Rewired.Integration.UnityUI;
using Rewired.UI.ControlMapper;

namespace Rewired.UI.ControlMapper {
    [UnityEngine.AddComponentMenu("")]
public class ButtonInfo : UIElementInfo {
}
}
