using Gravity.DataBinding;
using UnityEngine.UI;

/// <summary>
/// One product of a shop order, with the view that is dragged to the customer.
/// </summary>
public class ShopProductItemModel : BindableObject
{
    public Drag Drag { get; set; }
    public Image ProductIcon { get; set; }
}
