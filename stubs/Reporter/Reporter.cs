// Stands in for the in-game log viewer plug-in (Reporter): it holds whether it is shown and, while
// shown, draws its window through IMGUI when ReporterGUI forwards OnGUI.
using UnityEngine;

public class Reporter : MonoBehaviour
{
    public bool show;

    public void OnGUIDraw()
    {
        if (!show)
        {
            return;
        }
        GUILayout.Label("Reporter");
    }
}
