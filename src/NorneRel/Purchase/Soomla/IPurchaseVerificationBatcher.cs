using System;

namespace NorneRel.Purchase.Soomla
{
    /// <summary>
    /// Sends purchase transactions to the backend one after another and reports each by product
    /// id.
    /// </summary>
    public interface IPurchaseVerificationBatcher
    {
        event Action<string> VerificationComplete;
        event Action<string> VerificationFailed;

        void AddPurchaseTransaction(string url, string productId, string body, IWWW2_HttpMethod httpMethod, string transactionId);
    }
}
