/*
 * Tracks a Species whose collider overlaps this object and whose current action matches this
 * trigger's action. When a drag on this object ends over that species, it notifies the species of
 * the action and resets the drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Gravity.Farm;

public class SpeciesActionTrigger: MonoBehaviour {
    public SpeciesAction action;

    Species target;
    Drag drag;

    void OnTriggerEnter2D(Collider2D col) {
        var targetChild = col.transform.GetComponent<Species>();
        if (targetChild == null || !targetChild.CanDoAction || targetChild.CurrentAction != action) {
            return;
        }
        target = targetChild;
    }

    void OnTriggerExit2D(Collider2D col) {
        var targetChild = col.transform.GetComponent<Species>();
        // Cleared only when the tracked species leaves, so other colliders passing through don't
        // drop it.
        if (target == targetChild) {
            target = null;
        }
    }

    // Use this for initialization
    void Start () {
        drag = GetComponent<Drag>();
        if (drag != null) {
            drag.OnEndDragEvent.AddListener(OnDragEnd);
        }
    }

    void OnDragEnd(PointerEventData eventData, GameObject gameObject)
    {
        if (target != null && target.EnableActionHint) {
            target.NotifyAction(action);
            drag.ResetDrag();
        }
    }
}
