using System.Collections.Generic;
using NorneRel.Purchase;

namespace NorneRel.Gold
{
    public interface IGoldManager
    {
        event System.Action<int> OnUpdate;

        void AddStoreItem(IItemData itemData);
        void AddStoreItemRange(IEnumerable<IItemData> itemDataRange);
        void SetPurchaseManager(IPurchaseManager purchaseManager);
        void SetGoldSynchronizer(IGoldSynchronizer synchronizer);
        void AddGold(int goldAmount);
        void SpendGold(int goldAmount);
        void SetGold(int goldAmount);
        int GetGold();
    }
}
