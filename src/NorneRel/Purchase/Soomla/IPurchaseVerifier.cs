using System;

namespace NorneRel.Purchase.Soomla
{
    /// <summary>
    /// Checks a store purchase with the backend and reports the outcome by IAP key.
    /// </summary>
    public interface IPurchaseVerifier
    {
        event Action<string> VerifyComplete;
        event Action<string> VerifyFailed;

        void VerifyPurchase(string productId, params object[] args);
    }
}
