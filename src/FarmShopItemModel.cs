using Gravity.DataBinding;

/// <summary>
/// A customer's order in the farm shop: the products still to hand over.
/// </summary>
public class FarmShopItemModel : BindableObject
{
    public ObservableList<ShopProductItemModel> ShopProductItems { get; private set; }

    public FarmShopItemModel()
    {
        ShopProductItems = new ObservableList<ShopProductItemModel>();
    }
}
