/*
 * Flies a UI icon from a start point to a target along a curve and then destroys or deactivates
 * it. The FlyState setter starts a new timer for each phase: an optional Prepare phase spins the
 * rigidbody for holdTime, Delay waits delayTime, and Flying runs for duration. Update and
 * FixedUpdate advance whichever phase is active. When the flight ends, CompleteAction is called,
 * the object is removed, and the state returns to None.
 */
using System;
using Gravity;
using Gravity.DataBinding;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class UIFlyItem : MonoBehaviour
{
    public enum FlyStateType
    {
        None,
        Prepare,
        Flying,
        Delay
    }

    public float duration;
    public float constValue;
    public bool mainMenu;
    public bool onlyDisable;
    public float holdTime;
    public float delayTime;
    public Vector2 handleInRange = new Vector2(-1, 1);
    public float torqueForce;
    public bool enableScale;
    public Vector3 targetScale;
    public Vector3 scaleOffset;
    public bool enableRotation;
    [Rotation] public Quaternion targetRotation;
    public Image icon;
    public string valueConverterName;
    public bool enableActionList;
    internal float indexOffset;
    internal Action CompleteAction;
    private bool enableFlying;
    private Timer timer;
    private Vector3 startPosition;
    private Vector3 targetPosition;
    private Vector3 currentHandleIn;
    private FlyStateType flyState;
    private Vector3 forceDirection;
    private Rigidbody rigidbody;

    public FlyStateType FlyState
    {
        get => flyState;

        set
        {
            if (flyState == value)
            {
                return;
            }

            flyState = value;
            // Each phase gets a fresh timer sized by its own setting; setting the current state
            // again does nothing.
            switch (flyState)
            {
                case FlyStateType.Prepare:
                    timer = new Timer(holdTime);
                    forceDirection = Random.onUnitSphere;
                    if (rigidbody)
                    {
                        rigidbody.isKinematic = false;
                        rigidbody.WakeUp();
                    }

                    break;

                case FlyStateType.Flying:
                    timer = new Timer(duration);
                    if (rigidbody)
                    {
                        rigidbody.isKinematic = true;
                    }

                    // Shrinks by index; for example, a scaleOffset of (0.1,0.1,0) with indexOffset
                    // 2 gives a scale of (0.8,0.8,1). When enableScale is set, the per-frame scale
                    // lerp replaces this value.
                    transform.localScale = Vector3.one - scaleOffset * indexOffset;
                    break;

                case FlyStateType.Delay:
                    timer = new Timer(delayTime);
                    break;
            }
        }
    }

    private void Awake()
    {
        UIItemFlyManager.Instance.RegisterFlyItem(gameObject);
    }

    private void FixedUpdate()
    {
        UpdateHoldState();
    }

    private void Update()
    {
        UpdateDelay();
        UpdateFlyingState();
        // FixedUpdate does not run while timeScale is 0, so the hold phase is advanced here
        // instead.
        if (MathUtility.Approximately(Time.timeScale, 0))
        {
            UpdateHoldState();
        }
    }

    public void StartFlyingFromUI2UI(Vector3 srcPosition, Vector3 destPosition, Action action,
        bool enablePrepare = false)
    {
        // The rigidbody is looked up at each launch, before the state change that uses it.
        rigidbody = GetComponentInChildren<Rigidbody>();
        if (!enablePrepare)
        {
            FlyState = FlyStateType.Flying;
            timer = new Timer(duration);
        }
        else
        {
            FlyState = FlyStateType.Prepare;
            timer = new Timer(holdTime);
        }

        transform.position = srcPosition;
        startPosition = srcPosition;
        targetPosition = destPosition;
        enableFlying = true;
        CompleteAction = action;
        // Random sideways offset within handleInRange plus a fixed height from constValue, applied
        // to the start point as a curve handle so each icon takes a slightly different arc.
        var x = Random.Range(handleInRange.x, handleInRange.y);
        currentHandleIn = new Vector3(x, constValue, 0);
    }

    public void SetIcon(string iconName)
    {
        if (icon == null)
        {
            return;
        }

        var converter = ValueConverterProvider.Instance.GetValueConverter(valueConverterName);
        icon.sprite = converter.Convert(iconName, typeof(Sprite)) as Sprite;
    }

    private void UpdateFlyingState()
    {
        if (flyState != FlyStateType.Flying)
        {
            return;
        }

        // Outside the main menu the timer uses unscaled time, so paused gameplay does not stall
        // the flight.
        if (!mainMenu)
        {
            timer.Update(Time.unscaledDeltaTime);
        }
        else
        {
            timer.Update();
        }

        var time = timer.NormalizedTime;
        // The curve is given the offset start handle, the start, and the target twice, evaluated
        // at the timer's normalized time.
        transform.position =
            BezierCurvy.Bezier(startPosition + currentHandleIn, startPosition, targetPosition, targetPosition, time);
        if (enableScale)
        {
            transform.localScale = Vector3.Lerp(Vector3.one, targetScale, time);
        }

        if (enableRotation)
        {
            // Blends from the current rotation each frame, so the icon turns towards
            // targetRotation as the flight progresses.
            transform.localRotation = Quaternion.Lerp(transform.rotation, targetRotation, time);
        }

        if (timer.IsEnd)
        {
            // The callback runs before the object is destroyed or deactivated, and before the
            // state is reset to None.
            if (CompleteAction != null)
            {
                CompleteAction();
            }

            enableFlying = false;
            if (!onlyDisable)
            {
                Destroy(gameObject);
            }
            else
            {
                gameObject.SetActive(false);
            }

            FlyState = FlyStateType.None;
        }
    }

    private void UpdateDelay()
    {
        if (FlyState != FlyStateType.Delay)
        {
            return;
        }

        // The delay always counts unscaled time, whatever mainMenu is set to.
        timer.Update(Time.unscaledDeltaTime);
        if (timer.IsEnd)
        {
            FlyState = FlyStateType.Flying;
        }
    }

    private void UpdateHoldState()
    {
        if (FlyState != FlyStateType.Prepare)
        {
            return;
        }

        if (!mainMenu)
        {
            timer.Update(Time.unscaledDeltaTime);
        }
        else
        {
            timer.Update();
        }

        if (rigidbody)
        {
            // Spins along the random direction chosen on entering Prepare, for the whole hold
            // time.
            rigidbody.AddTorque(torqueForce * forceDirection);
        }

        if (timer.IsEnd)
        {
            FlyState = FlyStateType.Delay;
        }
    }
}
