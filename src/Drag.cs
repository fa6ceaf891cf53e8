/*
 * Makes a UI element follow the pointer while dragged and, when resetOnEndDrag is set, glide back
 * to where its first drag began. Each pointer callback fires its UnityEvent before moving the
 * element. Update runs the return animation only when no drag is in progress.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class Drag : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerClickHandler
{
    public class DragEvent : UnityEvent<PointerEventData, GameObject>
    {
    }

    public class ResetEvent : UnityEvent<GameObject>
    {
    }

    public bool DragMove = true;
    public float resetDuration = 1f;
    public bool resetOnEndDrag;
    public DragEvent OnBeginDragEvent = new DragEvent();
    public DragEvent OnDragEvent = new DragEvent();
    public DragEvent OnEndDragEvent = new DragEvent();
    public DragEvent OnClickEvent = new DragEvent();
    public ResetEvent OnResetFinishEvent = new ResetEvent();
    private RectTransform rectTransform;
    /// <summary>
    /// World-space gap between the grab point and the element, so the element does not jump to
    /// centre on the pointer.
    /// </summary>
    private Vector3 offsetPos;
    /// <summary>
    /// Captured only on the very first drag, so every reset returns to the same origin.
    /// </summary>
    private Vector3 initPos;
    private Vector3 resetPos;
    private bool inited;
    private bool isMoving;
    private float resetTimer;

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!DragMove)
        {
            return;
        }

        if (OnBeginDragEvent != null)
        {
            OnBeginDragEvent.Invoke(eventData, gameObject);
        }

        Vector3 worldPosition;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, eventData.position,
            eventData.pressEventCamera, out worldPosition);

        offsetPos = worldPosition - transform.position;
        isMoving = true;

        if (!inited)
        {
            initPos = transform.position;
            inited = true;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!DragMove || !isMoving)
        {
            return;
        }

        if (OnDragEvent != null)
        {
            OnDragEvent.Invoke(eventData, gameObject);
        }

        Vector3 worldPosition;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, eventData.position,
            eventData.pressEventCamera, out worldPosition);

        // The grab offset is subtracted so the point first touched stays under the pointer.
        transform.position = worldPosition - offsetPos;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!DragMove)
        {
            return;
        }

        if (OnEndDragEvent != null)
        {
            OnEndDragEvent.Invoke(eventData, gameObject);
        }

        isMoving = false;

        // Restarts the return animation from the position where the drag ended.
        resetTimer = 0;
        resetPos = transform.position;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (OnClickEvent != null)
        {
            OnClickEvent.Invoke(eventData, gameObject);
        }
    }

    #region Unity

    private void Start()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    private void OnDestroy()
    {
        OnDragEvent.RemoveAllListeners();
        OnEndDragEvent.RemoveAllListeners();
        OnClickEvent.RemoveAllListeners();
    }

    private void Update()
    {
        if (isMoving || !resetOnEndDrag || !inited)
        {
            return;
        }

        if (resetTimer >= resetDuration)
        {
            return;
        }

        resetTimer += Time.deltaTime;
        // Moves linearly from the drop point to the origin. For example, with resetDuration 1,
        // after 0.25 s the element is a quarter of the way back.
        transform.position = Vector3.Lerp(resetPos, initPos, resetTimer / resetDuration);

        if (resetTimer >= resetDuration && OnResetFinishEvent != null)
        {
            OnResetFinishEvent.Invoke(gameObject);
        }
    }

    #endregion

    /// <summary>
    /// Snaps straight to the origin and stops drag movement, without firing the reset-finished
    /// event.
    /// </summary>
    public void ResetDrag()
    {
        isMoving = false;
        resetTimer = resetDuration;
        transform.position = initPos;
    }
}
