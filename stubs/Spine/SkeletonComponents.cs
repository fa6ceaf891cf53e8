// Stands in for the Spine Unity components (namespace Spine.Unity). SkeletonGraphic owns an
// AnimationState that its Update advances on the engine clock; the rest only hold their place.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public class SkeletonGraphic : MaskableGraphic
    {
        readonly AnimationState state = new AnimationState();

        public AnimationState AnimationState { get { return state; } }

        void Update()
        {
            state.Update(Time.deltaTime);
        }
    }

    public class SkeletonAnimation : MonoBehaviour
    {
    }

    public class SkeletonAnimator : MonoBehaviour
    {
    }

    public class SkeletonDataAsset : ScriptableObject
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAnimationAttribute : PropertyAttribute
    {
    }
}
