/*
 * Exposes a ShellItemState for data binding: Awake makes the component the Source of the
 * DataContext on its own GameObject, Start sets the state to Empty, and OnDestroy clears the
 * Source again.
 */
using Gravity;
using Gravity.DataBinding;
using Gravity.Farm;
using UnityEngine;

public class ShellItemModel :  BindableMonoBehaviour
{
    public Transform shellParent;

    private ShellItemState curShellItemState;

    public ShellItemState CurShellItemState
    {
        get
        {
            return curShellItemState;
        }
        set
        {
            SetProperty(ref curShellItemState, value);
        }
    }

    private void Awake()
    {
        GetComponent<DataContext>().Source = this;
    }

    private void Start()
    {
        ResetData();
    }

    private void ResetData()
    {
        CurShellItemState = ShellItemState.Empty;
    }

    private void OnDestroy()
    {
        GetComponent<DataContext>().Source = null;
    }
}
