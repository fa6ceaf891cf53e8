// Stands in for Unity's UnityEngine.UI layout groups: components that a scene holds and the game
// enables or disables; nothing is arranged here.
namespace UnityEngine.UI
{
    public abstract class HorizontalOrVerticalLayoutGroup : EventSystems.UIBehaviour
    {
    }
}
