/*
 * Keeps the player's gold balance in memory and changes it through AddGold, SpendGold and SetGold.
 * Each accepted change is pushed to the gold synchronizer and raises OnUpdate with the new
 * balance. A completed purchase adds the Quantity of the store item whose IAPKey matches, and
 * balances coming back from the synchronizer overwrite the local value. SetGoldSynchronizer must
 * be called before any gold change, since SetGold calls the synchronizer without a null check.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using NorneRel.Purchase;

namespace NorneRel.Gold
{
    public class GoldManager : IGoldManager
    {
        private IPurchaseManager purchaseManager;
        private List<IItemData> itemDataList;
        private IGoldData goldData;
        private IGoldSynchronizer goldSynchronizer;

        public GoldManager()
        {
            goldData = new GoldData();
            itemDataList = new List<IItemData>();
        }

        public event System.Action<int> OnUpdate;

        public void AddStoreItem(IItemData itemData)
        {
            itemDataList.Add(itemData);
        }

        public void AddStoreItemRange(IEnumerable<IItemData> itemDataRange)
        {
            itemDataList.AddRange(itemDataRange);
        }

        public void SetPurchaseManager(IPurchaseManager purchaseManager)
        {
            this.purchaseManager = purchaseManager;

            this.purchaseManager.PurchaseComplete += HandlePurchaseComplete;
        }

        public void SetGoldSynchronizer(IGoldSynchronizer synchronizer)
        {
            goldSynchronizer = synchronizer;
            goldSynchronizer.OnGoldUpdate += HandleOnGoldUpdate;
        }

        /// <summary>
        /// Replaces the balance without AssertGold or Synchronize, so a balance received from the
        /// synchronizer is not sent back to it.
        /// </summary>
        private void HandleOnGoldUpdate(IGoldData obj)
        {
            goldData.Gold = obj.Gold;
            FireUpdateGold();
        }

        private void FireUpdateGold()
        {
            if(OnUpdate != null)
            {
                OnUpdate(goldData.Gold);
            }
        }

        private void HandlePurchaseComplete(string IAPKey)
        {
            // Uses the first item with a matching IAPKey; an unknown key adds no gold.
            IItemData targetItem = itemDataList.Find(item => { return item.IAPKey == IAPKey; });
            
            if(targetItem != null)
            {
                AddGold(targetItem.Quantity);
            }
        }

        public void AddGold(int goldAmount)
        {
            SetGold(goldData.Gold + goldAmount);
        }

        public void SpendGold(int goldAmount)
        {
            // With a balance of 30, spending 50 asks for -20, which AssertGold rejects, so the
            // balance stays at 30 and no event fires.
            SetGold(goldData.Gold - goldAmount);
        }
        
        public void SetGold(int goldAmount)
        {
            // A negative amount is dropped silently: nothing is stored, synchronized or announced.
            if (AssertGold(goldAmount))
            {
                goldData.Gold = goldAmount;
                // Passes the shared goldData instance, whose Gold the synchronizer copies into its
                // module before saving.
                goldSynchronizer.Synchronize(goldData);

                FireUpdateGold();
            }
        }
        
        public int GetGold()
        {
            return goldData.Gold;
        }

        /// <summary>
        /// Checks that the given gold amount is not negative.
        /// </summary>
        /// <returns>True if the amount is valid.</returns>
        /// <param name="expectedValue">Expected value.</param>
        private bool AssertGold(int expectedValue)
        {
            bool result = expectedValue >= 0;
            return result;
        }
    }
}
