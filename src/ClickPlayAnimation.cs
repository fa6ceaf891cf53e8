/*
 * Makes a button play a Spine animation when clicked instead of its normal visual transition.
 * Start turns the transition off and hooks OnClick, which plays ani once on track 0, but only when
 * a SkeletonGraphic sits on the same object.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(UnityEngine.UI.Button))]
public class ClickPlayAnimation : MonoBehaviour
{
    private SkeletonGraphic target;

    public string ani;
    // Start is called before the first frame update
    void Start()
    {
        var btn = GetComponent<UnityEngine.UI.Button>();
        btn.transition = Selectable.Transition.None;
        target = GetComponent<SkeletonGraphic>();
        if (btn != null && target != null)
        {
            btn.onClick.AddListener(OnClick);
        }
    }

    private void OnClick()
    {
        target.AnimationState.SetAnimation(0, ani, false);
    }
}
