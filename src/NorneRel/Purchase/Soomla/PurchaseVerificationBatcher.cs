/*
 * Verifies purchases through the backend one request at a time. AddPurchaseTransaction queues a
 * transaction unless its id is already known, then SendNext starts it if nothing is in flight.
 * HandleResult, the backend callback, clears the in-flight slot, raises the success or failure
 * event with the product id, and starts the next queued transaction.
 */
using System;
using System.Collections.Generic;

namespace NorneRel.Purchase.Soomla
{
    /// <summary>
    /// Queues purchase transactions and sends them through the backend handler one at a time. A
    /// transaction id already waiting or in flight is not queued twice. Only a successful
    /// backend answer counts as verified.
    /// </summary>
    public class PurchaseVerificationBatcher : IPurchaseVerificationBatcher
    {
        private IBackendHandler backendHandler;
        private Queue<Transaction> pending = new Queue<Transaction>();
        /// <summary>
        /// Non-null only while a request awaits its HandleResult; this is what keeps sends to one
        /// at a time.
        /// </summary>
        private Transaction current;

        public PurchaseVerificationBatcher(IBackendHandler backendHandler)
        {
            this.backendHandler = backendHandler;
        }

        public event Action<string> VerificationComplete;
        public event Action<string> VerificationFailed;

        public void AddPurchaseTransaction(string url, string productId, string body, IWWW2_HttpMethod httpMethod, string transactionId)
        {
            // A duplicate id is dropped silently, so the second call raises no event of its own.
            if (IsKnown(transactionId))
            {
                return;
            }

            Transaction transaction = new Transaction();
            transaction.url = url;
            transaction.productId = productId;
            transaction.body = body;
            transaction.httpMethod = httpMethod;
            transaction.transactionId = transactionId;
            pending.Enqueue(transaction);

            SendNext();
        }

        private bool IsKnown(string transactionId)
        {
            if (current != null && current.transactionId == transactionId)
            {
                return true;
            }
            foreach (Transaction transaction in pending)
            {
                if (transaction.transactionId == transactionId)
                {
                    return true;
                }
            }
            return false;
        }

        private void SendNext()
        {
            // Returns while a request is in flight; HandleResult calls back here once current is
            // cleared.
            if (current != null || pending.Count == 0)
            {
                return;
            }

            current = pending.Dequeue();
            backendHandler.MakeBackendRequest(current.url, HandleResult, current.body, current.httpMethod);
        }

        private void HandleResult(BackendResult result)
        {
            // Read before clearing, because an event handler below may add a transaction and start
            // a send that replaces current.
            string productId = current.productId;
            current = null;

            if (result.Success)
            {
                if (VerificationComplete != null)
                {
                    VerificationComplete(productId);
                }
            }
            else if (VerificationFailed != null)
            {
                VerificationFailed(productId);
            }

            // Runs after the events, so their handlers see an empty in-flight slot.
            SendNext();
        }

        private class Transaction
        {
            public string url;
            public string productId;
            public string body;
            public IWWW2_HttpMethod httpMethod;
            public string transactionId;
        }
    }
}
