/*
 * Draws a dragged UI element above its siblings. On drag start it gives the object a Canvas with
 * override sorting at sortingOrder, adding the Canvas and a GraphicRaycaster if none exists. After
 * the drag reset finishes, it restores the old order or removes what it added.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Drag))]
public class SetLayoutOnDrag : MonoBehaviour
{
	public int sortingOrder;

	bool hasCanvas = false;
	int originalLayout = 0;

	void Start()
	{
		var drag = GetComponent<Drag>();
		drag.OnBeginDragEvent.AddListener(OnDragStart);
		drag.OnResetFinishEvent.AddListener(OnDragEnd);
	}
	void OnDragStart(PointerEventData eventData, GameObject _Object)
	{
		var canvas = GetComponent<Canvas>();
		// Recorded at drag start so that OnDragEnd knows whether to restore the order or remove
		// the components.
		hasCanvas = (canvas != null);
		if (hasCanvas)
		{
			originalLayout = canvas.sortingOrder;
		}
		else
		{
			canvas = gameObject.AddComponent<Canvas>();
			canvas.overrideSorting = true;
			gameObject.AddComponent<GraphicRaycaster>();
		}
		canvas.sortingOrder = sortingOrder;
	}
	void OnDragEnd(GameObject _Object)
	{
		if(hasCanvas)
		{
			GetComponent<Canvas>().sortingOrder = originalLayout;
		}
		else
		{
			Destroy(GetComponent<GraphicRaycaster>());
			Destroy(GetComponent<Canvas>());
		}
	}
}
