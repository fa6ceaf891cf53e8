/*
 * Runs one customer at a time through the shop. EnterShop picks a random character and walks it
 * from startPoint to shopPoint, AddProduct flies product icons into its hand, and FinishShopping
 * walks it out to endPoint. All of these calls share currentCharacter, so EnterShop must run
 * first; until then SayYes, SayNo, AddProduct and FinishShopping act on null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterManager : MonoBehaviour
{
    public float enterSpeed;
    public float exitSpeed;
    public Transform startPoint;
    public Transform endPoint;
    public Transform shopPoint;
    public float flyDuration = 0.5f;
    public List<CharacterControl> characters;
    private CharacterControl currentCharacter;

    private static CharacterManager instance;
    public static CharacterManager Instance
    {
        get
        {
            // Falls back to a scene search when read before Awake has run or after OnDestroy
            // cleared the reference.
            if (!instance)
            {
                instance = FindObjectOfType<CharacterManager>();
            }
            return instance;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    IEnumerator DelayFinish(Action callback)
    {
        // Waiting flyDuration lets a product flown by AddProduct, which uses the same duration,
        // land in the hand before the character leaves.
        yield return new WaitForSeconds(flyDuration);
        currentCharacter.FinishShopping(() =>
        {
            currentCharacter.MoveTo(shopPoint.position, endPoint.position, exitSpeed, () => { if (callback != null) callback(); });
        });
    }

    public void ResetPosition()
    {
        foreach (var item in characters)
        {
            item.transform.position = startPoint.position;
        }
    }

    public void EnterShop(Action callback)
    {
        GameAudioManager.SingleAudio("EnterShop");
        // Returns the previous customer to the start point.
        if (currentCharacter != null) currentCharacter.transform.position = startPoint.position;
        // Integer Range excludes the max, so with 3 characters it yields 0, 1 or 2. The list must
        // not be empty, or the index fails.
        var rand = UnityEngine.Random.Range(0, characters.Count);
        currentCharacter = characters[rand];
        currentCharacter.RemoveProduct();
        currentCharacter.MoveTo(startPoint.position, shopPoint.position, enterSpeed, () => { if (callback != null) callback(); currentCharacter.SayHello(); });
    }

    public void SayYes()
    {
        currentCharacter.SayYes();
    }

    public void SayNo()
    {
        currentCharacter.SayNo();
    }
    public void AddProduct(FarmShopItemModel shopItem, ShopProductItemModel item)
    {
        var fly = item.Drag.gameObject.GetComponent<Fly>();
        fly.flyTime = flyDuration;
        fly.StartFly(currentCharacter.hand, () =>
        {
            currentCharacter.AddProduct(item.ProductIcon.sprite);
            shopItem.ShopProductItems.Remove(item);
        });
    }

    public void FinishShopping(Action callback)
    {
        StartCoroutine(DelayFinish(callback));
    }

    public void StopAudio()
    {
        foreach (var item in characters)
        {
            item.StopAudio();
        }
    }
}
