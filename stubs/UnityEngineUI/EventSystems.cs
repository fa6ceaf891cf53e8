// Stands in for Unity's UnityEngine.EventSystems: the pointer event data and handler interfaces.
// Nothing raycasts here; the host calls the handlers as Unity's input module would.
namespace UnityEngine.EventSystems
{
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }

    public class PointerEventData
    {
        public Vector2 position;
        public Camera pressEventCamera;
    }

    /// <summary>Base of the UI components; Unity's messages are virtual so that components override them.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
    }
}
