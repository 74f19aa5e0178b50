using System;

namespace NorneRel.Purchase
{
    /// <summary>
    /// A store that reports each completed purchase by its IAP key.
    /// </summary>
    public interface IPurchaseManager
    {
        event Action<string> PurchaseComplete;
    }
}
