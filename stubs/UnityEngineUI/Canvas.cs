// Stands in for Unity's Canvas and CanvasGroup (namespace UnityEngine, as in Unity) and
// RectTransformUtility. They hold their values; nothing is rendered. Screen points map to world
// points one to one (a screen-space canvas at scale 1).
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public int sortingOrder;
        public bool overrideSorting;
        public Camera worldCamera;

        /// <summary>True when no parent carries a Canvas.</summary>
        public bool isRootCanvas
        {
            get
            {
                for (var t = transform.parent; t != null; t = t.parent)
                {
                    if (t.GetComponent<Canvas>() != null)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
    }

    public class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect != null ? rect.position.z : 0f);
            return true;
        }
    }
}
