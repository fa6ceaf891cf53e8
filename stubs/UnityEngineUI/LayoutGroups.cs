// Stands in for Unity's UnityEngine.UI layout groups: components that a scene holds and the game
// enables or disables; nothing is arranged here.
namespace UnityEngine.UI
{
    public abstract class LayoutGroup : EventSystems.UIBehaviour
    {
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
