/*
 * Verifies purchases by handing each one to a verification batcher and relaying the batcher's
 * outcome: the batcher's VerificationComplete and VerificationFailed are raised again as
 * VerifyComplete and VerifyFailed, with the same IAP key. VerifyPurchase sends the receipt,
 * wrapped as JSON, to the purchase-verify endpoint with PUT, together with the transaction ID.
 */
using JsonFx.Json;
using System;

namespace NorneRel.Purchase.Soomla
{
    public class FacebookVerification : IPurchaseVerifier
    {
        private IPurchaseVerificationBatcher verifiedPurchaseBatcher;

        public FacebookVerification(IPurchaseVerificationBatcher verifiedPurchaseBatcher)
        {
            this.verifiedPurchaseBatcher = verifiedPurchaseBatcher;

            verifiedPurchaseBatcher.VerificationComplete += HandleVerificationComplete;
            verifiedPurchaseBatcher.VerificationFailed += HandleVerificationFailed;
        }

        public event Action<string> VerifyComplete;
        public event Action<string> VerifyFailed;

        public void HandleVerificationFailed(string iapKey)
        {
            if(VerifyFailed != null)
            {
                VerifyFailed(iapKey);
            }
        }

        public void HandleVerificationComplete(string iapKey)
        {
            if(VerifyComplete != null)
            {
                VerifyComplete(iapKey);
            }
        }

        public void VerifyPurchase(string productId, params object[] args)
        {
            // args must hold the transaction ID and then the receipt data, both as strings. Fewer
            // than two entries throw IndexOutOfRangeException, and a non-string entry throws
            // InvalidCastException.
            string transactionId = (string)args[0];
            string receiptData = (string)args[1];
            
            verifiedPurchaseBatcher.AddPurchaseTransaction(BackendURL.PurchaseVerify, productId, (new PurchaseData(receiptData)).ToJson(),
                                                           IWWW2_HttpMethod.PUT, transactionId);
        }

        /// <summary>
        /// JsonFx serializes this as an object with one field, signedRequest, holding the receipt
        /// data.
        /// </summary>
        private class PurchaseData : IJsonSerializable
        {
            public string signedRequest;

            public PurchaseData(string signedRequest)
            {
                this.signedRequest = signedRequest;
            }

            public string ToJson()
            {
                return JsonWriter.Serialize(this);
            }
        }
    }
}
