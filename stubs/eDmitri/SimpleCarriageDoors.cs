// Stand-in for eDmitri's Simple Carriage Doors: src only imports the namespace (TutorialEquipSystem.cs).
namespace eDmitri.SimpleCarriageDoors
{
    // The door component; nothing of it is used.
    public class CarriageDoor : UnityEngine.MonoBehaviour
    {
    }
}
