/*
 * Forwards Unity's OnGUI calls to the Reporter on the same GameObject, so the reporter draws only
 * while this component is enabled; the Reporter is looked up once in Awake.
 */
using UnityEngine;

/// <summary>
/// Use this class to catch OnGUI() event for the dedicated amount of Reporters in your scene.
/// This component should be enabled when you need to use GUI and it should be disabled if you want to save performance.
/// </summary>
public class ReporterGUI : MonoBehaviour
{
    //reporter instance
    private Reporter reporter;

    private void Awake()
    {
        reporter = gameObject.GetComponent<Reporter>();
    }

    private void OnGUI()
    {
        reporter.OnGUIDraw();
    }
}
