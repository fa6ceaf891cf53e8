/*
 * Starts or stops a particle system, given directly or as the ParticleSystem on a GameObject, and
 * does nothing for a null argument or a missing component.
 */
using UnityEngine;
using System.Security.Cryptography;

public static class ParticleHelper {

    /// <summary>
    /// 播放特效
    /// </summary>
    /// <param name="fx"></param>
    public static void PlayFx(ParticleSystem fx) {
        if (fx == null) {
            return;
        }
        fx.gameObject.SetActive(true);
        // Clearing before Play restarts the effect from empty instead of continuing old particles.
        fx.Clear();
        fx.Play();
    }

    public static void PlayFx(GameObject fxObj) {
        if (fxObj == null)
        {
            return;
        }
        var fx = fxObj.GetComponent<ParticleSystem>();
        if (fx == null) {
            return;
        }
        fxObj.SetActive(true);
        fx.Clear();
        fx.Play();
    }

    public static void StopFx(ParticleSystem fx) {
        if (fx == null)
        {
            return;
        }
        // The object is deactivated and its particles cleared, so a later PlayFx starts from an
        // empty system.
        fx.gameObject.SetActive(false);
        fx.Clear();
        fx.Stop();
    }

    public static void StopFx(GameObject fxObj)
    {
        if (fxObj == null)
        {
            return;
        }
        var fx = fxObj.GetComponent<ParticleSystem>();
        if (fx == null)
        {
            return;
        }
        fxObj.SetActive(false);
        fx.Clear();
        fx.Stop();
    }
}
