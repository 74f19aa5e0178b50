// Stand-in for Swrve.IAP receipts: holds the receipt text it was made from.
namespace Swrve.IAP
{
    public class IapReceipt
    {
        protected string receipt;

        public string GetReceipt()
        {
            return receipt;
        }
    }

    public class Base64EncodedReceipt : IapReceipt
    {
        private Base64EncodedReceipt(string receipt)
        {
            this.receipt = receipt;
        }

        public static IapReceipt FromString(string receipt)
        {
            return new Base64EncodedReceipt(receipt);
        }
    }
}
