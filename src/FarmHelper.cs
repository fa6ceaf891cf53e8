using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs delayed calls on a helper object of the current scene, so they end with the scene.
/// </summary>
public class FarmHelper : MonoBehaviour
{
    private static FarmHelper runner;

    public static void DelayCallBack(Action callBack, float delay)
    {
        if (!runner)
        {
            runner = new GameObject("FarmHelper").AddComponent<FarmHelper>();
        }
        runner.StartCoroutine(Delay(callBack, delay));
    }

    private static IEnumerator Delay(Action callBack, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (callBack != null)
        {
            callBack();
        }
    }
}
