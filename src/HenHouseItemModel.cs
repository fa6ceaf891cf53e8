using Gravity.DataBinding;
using UnityEngine;

/// <summary>
/// One nest of the hen house: where the nest and the hen fly to, and the nest's stage.
/// </summary>
public class HenHouseItemModel : BindableMonoBehaviour
{
    public Transform nestParent;
    public Transform henParent;

    private NestType curItemNestType;
    public NestType CurItemNestType
    {
        get { return curItemNestType; }
        private set { SetProperty(ref curItemNestType, value); }
    }

    private ICommand layEggCommand;
    public ICommand LayEggCommand
    {
        get { return layEggCommand; }
        set { SetProperty(ref layEggCommand, value); }
    }

    private void Awake()
    {
        var context = GetComponent<DataContext>();
        if (context != null)
        {
            context.Source = this;
        }
    }

    private void OnDestroy()
    {
        var context = GetComponent<DataContext>();
        if (context != null)
        {
            context.Source = null;
        }
    }

    public void SetCurItemNestType(NestType nestType)
    {
        CurItemNestType = nestType;
    }
}
