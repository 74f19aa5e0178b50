// Stand-in for Swrve.IAP receipts: the receipt types the framework's converter names (the stand-in reads none).
namespace Swrve.IAP
{
    public class IapReceipt
    {
    }

    public class Base64EncodedReceipt : IapReceipt
    {
        public static IapReceipt FromString(string receipt)
        {
            return new Base64EncodedReceipt();
        }
    }
}
