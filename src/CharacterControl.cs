/*
 * Drives one market customer. MoveTo runs a single position coroutine from start to end. The Say
 * methods play a sound and fire the same trigger on every animator. FinishShopping follows the
 * first animator's states to fly gold from payHand, then calls back. Product images work as slots
 * that fill in list order and clear all at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterControl : MonoBehaviour
{
    public Transform hand;
    public Transform payHand;

    public List<Animator> animators;
    public List<Image> products;

    public string errorAudio;
    public string finishAudio;
    public string sayAudio;

    /// <summary>
    /// Holds the running Move coroutine so a later MoveTo can stop it first; a stopped move never
    /// invokes its callback.
    /// </summary>
    private Coroutine moveTask = null;

    IEnumerator Move(Vector3 start, Vector3 end, float t, Action callback)
    {
        Timer timer = new Timer(t, false);
        while (!timer.IsEnd)
        {
            transform.position = Vector3.Lerp(start, end, timer.NormalizedTime);
            yield return null;
            timer.Update();
        }
        callback?.Invoke();
    }

    IEnumerator PayGold(Action callback)
    {
        while (true)
        {
            // Only animators[0] is checked, so the list must be non-empty. The gold flies once the
            // Payment_Loop state is reached, and the callback waits until the Move state follows.
            if (animators[0].GetCurrentAnimatorStateInfo(0).IsName("Payment_Loop"))
                break;
            yield return null;
        }

        FarmShopViewModel.Instance.FlyGold(payHand.position);

        while (true)
        {
            if (animators[0].GetCurrentAnimatorStateInfo(0).IsName("Move"))
                break;
            yield return null;
        }

        callback?.Invoke();
    }

    public void SetTrigger(string name)
    {
        // A null list is skipped, but a null entry inside it is not.
        if (animators == null)
            return;
        foreach (var a in animators)
            a.SetTrigger(name);
    }

    public void MoveTo(Vector3 start, Vector3 end, float speed, Action callback)
    {
        // The duration is distance over speed: 6 units at speed 2 takes 3 seconds, so speed must
        // be positive.
        float t = (end - start).magnitude / speed;

        if (moveTask != null)
        {
            StopCoroutine(moveTask);
            moveTask = null;
        }
        moveTask = StartCoroutine(Move(start, end, t, callback));
    }

    public void SayHello()
    {
        GameAudioManager.SingleAudio(sayAudio);
        SetTrigger("Hello");
    }

    public void SayYes()
    {
        GameAudioManager.SingleAudio("ShopYes");
        SetTrigger("Yes");
    }

    public void SayNo()
    {
        GameAudioManager.SingleAudio("ShopError");
        GameAudioManager.SingleAudio(errorAudio);
        SetTrigger("No");
    }

    public void FinishShopping(Action callback)
    {
        GameAudioManager.SingleAudio(finishAudio);
        SetTrigger("Finish");

        // This coroutine is not stored in moveTask, so MoveTo does not stop it.
        StartCoroutine(PayGold(callback));
    }

    /// <summary>
    /// 移除商品显示
    /// </summary>
    public void RemoveProduct()
    {
        foreach (var img in products)
        {
            img.gameObject.SetActive(false);
        }
    }

    public void AddProduct(Sprite sprite)
    {
        // Fills the first hidden image; when every image is shown, the sprite is dropped.
        foreach (var img in products)
        {
            if (!img.gameObject.activeSelf)
            {
                img.sprite = sprite;
                img.gameObject.SetActive(true);
                return;
            }
        }
    }

    public void StopAudio()
    {
        GameAudioManager.Instance.StopSingleAudio(errorAudio);
        GameAudioManager.Instance.StopSingleAudio(sayAudio);
        GameAudioManager.Instance.StopSingleAudio(finishAudio);
    }
}
