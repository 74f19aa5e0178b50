// Stand-in for the Swrve plugin's wrapper interface and its reward type, in the namespace the framework's converter names.
using System.Collections.Generic;
using Swrve.IAP;

namespace NorneRel.Analytics.Events.Impl
{
    public interface ISwrveWrapper
    {
        void ChangeUserId(string userId);
        void NamedEvents(string name, Dictionary<string, string> payload);
        void UserUpdate(Dictionary<string, string> attributes);
        void IapApplePurchase(string productId, double productPrice, string currency, IapRewards rewards, IapReceipt receipt, string transactionId);
        void IapGooglePurchase(string productId, double productPrice, string currency, IapRewards rewards, string purchaseData, string dataSignature);
        void IapPurchase(string productId, double productPrice, string currency, IapRewards rewards);
    }

    public class IapRewards
    {
        private string currencyName;
        private long amount;

        /// <summary>
        /// This holds a single currency and amount; the Swrve SDK's IapRewards can collect several
        /// items and currencies.
        /// </summary>
        public IapRewards(string currencyName, long amount)
        {
            this.currencyName = currencyName;
            this.amount = amount;
        }

        public override string ToString()
        {
            return currencyName + " " + amount;
        }
    }
}
