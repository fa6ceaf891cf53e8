/*
 * Moves a GameObject to a target over flyTime seconds, along a gravity arc or a straight line. It
 * then snaps the object onto the target, deactivates or destroys it and runs an optional callback.
 * PrepareFly waits delayTime, computes the launch velocity and sets the timer and flyFlag; Update
 * advances the flight only while flyFlag is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 飞行特效脚本
/// 直给isAuto开启自动 | 设置飞行时间和Target然后只有手动调用
/// </summary>
public class Fly : MonoBehaviour
{
    //开启自动播放
    public bool auto;

    public float G = -60f;
    public float delayTime = 1.0f;
    public float flyTime = 0.5f;
    public Transform target;
    public bool useRotation;
    public bool reversalRotation;
    public Vector3 rotationSpeed;
    public bool useGravity;

    public bool keepX;
    public float xValue;
    public bool keepY;
    public float yValue;
    public bool keepZ;
    public float zValue;
    public bool onlyDisable;

    private Action callBack;
    private bool flyFlag;
    private Timer timer;

    Vector3 startPos;
    Vector3 Gravity;
    Vector3 speed;


    public bool FlyFlag
    {
        get
        {
            return flyFlag;
        }

        set
        {
            flyFlag = value;
        }
    }

    private void OnEnable()
    {
        if (auto)
        {
            StartCoroutine(PrepareFly());
        }
    }


    // Update is called once per frame
    void Update()
    {
        if (flyFlag == false)
            return;
        timer.Update();
        if (useGravity)
        {
            // Velocity is speed plus G times elapsed time, so the path is a parabola that ends at
            // the target when the timer reaches flyTime.
            Gravity.y = G * timer.Elapsed;
            transform.position += (speed + Gravity) * Time.deltaTime;
        }
        else
        {
            // Straight-line mode recomputes from startPos each frame, so a moving target is still
            // reached.
            transform.position = Vector3.Lerp(startPos, target.position, timer.NormalizedTime);
        }
        if (useRotation)
        {
            if (reversalRotation)
            {
                transform.Rotate(-rotationSpeed * Time.deltaTime);
            }
            else
            {
                transform.Rotate(rotationSpeed * Time.deltaTime);
            }
        }
        // Locked axes are applied in local space after the move and override those components
        // every frame.
        var localPosition = transform.localPosition;
        localPosition.x = keepX ? xValue : localPosition.x;
        localPosition.y = keepY ? yValue : localPosition.y;
        localPosition.z = keepZ ? zValue : localPosition.z;
        transform.localPosition = localPosition;
        if (timer.IsEnd)
        {
            transform.position = target.position;
            flyFlag = false;
            if (onlyDisable)
            {
                gameObject.SetActive(false);
            }
            else
            {
                // Destroy takes effect at the end of the frame, so the callback below still runs.
                Destroy(gameObject);
            }
            if (callBack != null)
            {
                callBack();
            }
        }
    }

    IEnumerator PrepareFly()
    {
        yield return new WaitForSeconds(delayTime);
        var start = transform.position;
        var end = target.position;
        // The vertical speed adds -0.5·G·flyTime to cancel gravity's drop. With G -60, flyTime 0.5
        // and a rise of 10, vy = 20 + 15 = 35, and 35·0.5 - 7.5 = 10 lands on the target.
        speed = new Vector3((end.x - start.x) / flyTime, ((end.y - start.y) / flyTime) - 0.5f * G * flyTime, (end.z - start.z) / flyTime);
        flyFlag = true;
        timer = new Timer(flyTime, false);
        startPos = transform.position;
    }

    /// <summary>
    /// 外部控制开启飞行
    /// </summary>
    public void StartFly(Transform _target, Action _callback)
    {
        // Stops any running flight and clears the gravity built up by an earlier flight before the
        // delayed restart.
        flyFlag = false;
        callBack = _callback;
        target = _target;
        Gravity = Vector3.zero;
        StartCoroutine(PrepareFly());
    }
}
