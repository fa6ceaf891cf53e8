/*
 * A view model reached through a static instance and registered as a binding source under
 * sourceName from Start to OnDestroy; GeneratePearl marks a shell Gain and counts a pearl.
 */
using Gravity.DataBinding;

/// <summary>
/// The shell scene's view model: a shell kept happy long enough yields a pearl.
/// </summary>
public class ShellViewModel : BindableMonoBehaviour
{
    const string sourceName = "ShellViewModel";

    private static ShellViewModel instance;
    public static ShellViewModel Instance
    {
        get
        {
            // Searches the scene when read before Awake or after OnDestroy; null when none exists.
            if (!instance) instance = FindObjectOfType<ShellViewModel>();
            return instance;
        }
    }

    private int pearlCount;
    public int PearlCount { get { return pearlCount; } private set { SetProperty(ref pearlCount, value); } }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        BindingManager.Instance.AddSource(this, sourceName);
    }

    void OnDestroy()
    {
        instance = null;
        BindingManager.Instance.RemoveSource(this);
    }

    public void GeneratePearl(ShellItemModel shell)
    {
        shell.CurShellItemState = ShellItemState.Gain;
        // The increment goes through the private setter, hence SetProperty.
        PearlCount++;
    }
}
