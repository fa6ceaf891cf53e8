/*
 * A draggable ingredient: Init slides it to local x = -550 and then enables dragging, and
 * releasing it flies it to the steamer grid chosen by Index and hides it. It reports to the
 * CookingViewModel singleton, whose canMove flag it sets so the next item can enter. OnComplete
 * restores the position captured in Awake.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Aquatic : MonoBehaviour
{
    private Vector3 initPos;
    private Drag m_drag;
    private Animation m_animation;
    private int index;
    public int Index { get { return index; } set { index = value; } }

    void Awake()
    {
        m_drag = transform.GetComponent<Drag>();
        m_drag.resetOnEndDrag = false;
        m_drag.DragMove = false;
        // Captured once here so OnComplete can return the item to this exact spot after each cook.
        initPos = transform.localPosition;
    }

    void Start()
    {
        m_drag.OnEndDragEvent.AddListener(MoveToSteamer);
    }

    private void MoveToSteamer(PointerEventData data, GameObject gameObject)
    {
        if(CookingViewModel.Instance.CookComplete == 0) CookingViewModel.Instance.CookComplete ++;
        m_drag.DragMove = false;
        // Lands 50 below the grid's local position; canMove is set only when this 1 s flight ends,
        // so the next item is not brought in mid-flight.
        transform.DOLocalMove(CookingViewModel.Instance.steamerGrids[index].localPosition - new Vector3(0, 50, 0), 1f).OnComplete(()=> { 
            CookingViewModel.Instance.canMove = true;
            gameObject.SetActive(false);
        });
    }

    public void Init()
    {
        transform.DOLocalMoveX(-550, 1f).SetEase(Ease.OutQuart).OnComplete(()=> { 
            m_drag.DragMove = true;
            if (CookingViewModel.Instance.CookTrigger == 0) CookingViewModel.Instance.CookTrigger ++;
        });
    }

    public void OnComplete()
    {
        transform.localPosition = initPos;
        gameObject.SetActive(true);
    }
}
