/*
 * A drag-held spray tool for the pest mini-game. Init flies it in and then enables dragging and
 * hit detection. While dragging, the spray animation plays; trigger contacts with objects tagged
 * "Pest" kill or grab pests. Touching "Bottle" while holding a caterpillar drops it in, then
 * dragging pauses until the Update timer turns it back on.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class PesticideProp : MonoBehaviour
{
    /// <summary>
    /// Killed pests fall to this local y, and OnComplete moves the tool here as well.
    /// </summary>
    private float deathPosY = -850;
    private Vector3 initPos = new Vector3(-760, -350, 0);

    private bool isStarted;
    private bool canMove;
    private Timer timer;
    private Drag m_drag;
    public Animator m_Animator;
    public Transform bottle;

    void Awake()
    {
        m_drag = transform.GetComponent<Drag>();
        m_drag.resetOnEndDrag = false;
        m_drag.DragMove = false;
        canMove = true;
        // Sets how long dragging stays paused after a bottle drop.
        timer = new Timer(0.5f, false);
        m_drag.OnDragEvent.AddListener(OpenTrumpet);
        m_drag.OnEndDragEvent.AddListener(CloseTrumpet);
    }

    private void OpenTrumpet(PointerEventData data, GameObject gameObject)
    {
        m_Animator.SetTrigger("Start");
    }

    private void CloseTrumpet(PointerEventData data, GameObject gameObject)
    {
        m_Animator.SetTrigger("Stop");
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        // Contacts are ignored before Init's tween finishes and after OnComplete.
        if (!isStarted) return;

        if (col.tag == "Pest")
        {
            Pest pest = col.GetComponent<Pest>();
            // Dead pests are skipped so each pest counts once toward InvadeComplete.
            if (pest.IsDeath()) return;
            FishpondManager.Instance.InvadeComplete++;
            GameAudioManager.SingleAudio("Trumpet");
            switch (pest.type)
            {
                case PestType.Caterpillar:
                    // A child count of 0 means nothing is held; the Bottle branch later reads
                    // child 0 as the held Pest, so only one caterpillar is carried at a time.
                    if (transform.childCount == 0)
                    {
                        pest.BeClamped(transform);
                        bottle.DOLocalMoveY(-403.6f, 0.5f).SetEase(Ease.Linear);
                    }
                    break;
                case PestType.Locust:
                    pest.Death(new Vector3(pest.transform.localPosition.x, deathPosY, 0));
                    break;
                case PestType.Spider:
                    pest.Death(new Vector3(pest.transform.localPosition.x, deathPosY, 0));
                    break;
                case PestType.Mew:
                    // Cats leave sideways to x = 900 instead of falling.
                    pest.Death(new Vector3(900, pest.transform.localPosition.y, 0));
                    break;
            }
        }

        if (col.name == "Bottle")
        {
            if (bottle == null) return;

            if (transform.childCount > 0)
            {
                // Turning dragging off here starts the Update timer that turns it back on.
                m_drag.DragMove = false;
                // The tool snaps 250 above the bottle, and the held pest is moved under the bottle
                // and sent toward one of its first two children; Random.Range with ints excludes
                // 2.
                transform.localPosition = bottle.localPosition + new Vector3(0, 250, 0);
                Transform child = transform.GetChild(0);
                child.SetParent(bottle);
                int index = UnityEngine.Random.Range(0, 2);
                child.GetComponent<Pest>().Death(bottle.GetChild(index).position);
            }
        }
    }

    public bool CanMove()
    {
        // True before Init and again after OnComplete.
        return canMove;
    }

    public bool CanHide()
    {
        // True only between the end of Init's tween and OnComplete.
        return isStarted;
    }

    public void Init()
    {
        canMove = false;
        // Starts off screen at (-1400, -600) and moves to initPos over 0.5 s before it reports
        // InvadeTrigger.
        transform.localPosition = new Vector3(-1400, -600, 0);
        transform.DOLocalMove(initPos, 0.5f).OnComplete(() =>
        {
            m_drag.DragMove = true;
            isStarted = true;
            FishpondManager.Instance.InvadeTrigger++;
        });
    }

    public void OnComplete()
    {
        canMove = true;
        isStarted = false;
        m_drag.DragMove = false;
        transform.DOLocalMoveY(deathPosY, 1f);
    }

    void Update()
    {
        if (!isStarted) return;
        // After a drop, the timer re-enables dragging and resets itself for the next drop.
        if (!m_drag.DragMove )
        {
            timer.Update();

            if (timer.IsEnd)
            {
                m_drag.DragMove = true;
                timer.Reset();
            }
        }
    }

}
