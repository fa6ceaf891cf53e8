/*
 * Disables the listed behaviours delay seconds after this component is enabled, and turns them all
 * back on when it is disabled, so each enable starts again from a visible state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ComponentAutoHide : MonoBehaviour
{
    public float delay;
    public List<Behaviour> targets;

    private void OnEnable()
    {
        DelayHide();
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        SetEnable(true);
    }

    IEnumerator Hide()
    {
        yield return new WaitForSeconds(delay);
        SetEnable(false);
    }

    public void SetEnable(bool enable)
    {
        foreach (var item in targets)
        {
            item.enabled = enable;
        }
    }

    public void DelayHide()
    {
        StartCoroutine(Hide());
    }
}
