/*
 * Shows a message in a view, then hides it duration seconds later; a new Show restarts the wait,
 * so the view stays for duration after the latest message.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a short message for a while, then hides it.
/// </summary>
public class ToastController : MonoBehaviour
{
    public GameObject view;
    public Text messageText;
    public float duration = 2f;

    private Coroutine hideTask;

    private static ToastController instance;
    public static ToastController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<ToastController>();
            }
            return instance;
        }
    }

    void OnDestroy()
    {
        // Only the registered instance clears the field, so destroying another copy leaves it
        // reachable.
        if (instance == this)
        {
            instance = null;
        }
    }

    public void Show(string message)
    {
        if (messageText != null)
        {
            messageText.text = message;
        }
        if (view != null)
        {
            view.SetActive(true);
        }
        if (hideTask != null)
        {
            StopCoroutine(hideTask);
        }
        hideTask = StartCoroutine(Hide());
    }

    private IEnumerator Hide()
    {
        // Scaled time: with timeScale 0 the toast stays until the game runs again.
        yield return new WaitForSeconds(duration);
        hideTask = null;
        if (view != null)
        {
            view.SetActive(false);
        }
    }
}
