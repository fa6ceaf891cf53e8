// Stands in for the platform store's purchase arguments (Gravity.Platform.IAP.PurchaseArgs).
namespace Gravity.Platform.IAP
{
    public class PurchaseArgs
    {
        public string productID;
    }
}
