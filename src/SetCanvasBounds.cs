/*
 * Sets every listed panel's anchors to a screen rectangle, given as fractions of the screen size.
 * GetSafeArea returns the full screen.
 */
using UnityEngine;

public class SetCanvasBounds : MonoBehaviour
{
    public RectTransform[] panels;

    Rect lastSafeArea = new Rect(0, 0, 0, 0);

    Rect GetSafeArea()
    {
        float x = 0f;
        float y = 0f;
        float width = Screen.width;
        float height = Screen.height;
        return new Rect(
            x,
            y,
            width,
            height
        );
    }

    void Start()
    {
        ApplySafeArea(GetSafeArea());
    }

    void ApplySafeArea(Rect area)
    {
        // Pixel area to anchor fractions: on a 1080×1920 screen, an area of (0,0,1080,1920) gives
        // anchors (0,0) to (1,1).
        Vector2 anchorMin = area.position;
        Vector2 anchorMax = area.position + area.size;
        anchorMin.x /= UnityEngine.Screen.width;
        anchorMin.y /= UnityEngine.Screen.height;
        anchorMax.x /= UnityEngine.Screen.width;
        anchorMax.y /= UnityEngine.Screen.height;

        foreach (var panel in panels)
        {
            panel.anchorMin = anchorMin;
            panel.anchorMax = anchorMax;
        }

        lastSafeArea = area;
    }
}
