/*
 * Spends gold for heart refills, gate unlocks, in-game boosters and permanent boosters, and opens
 * the gold shop when the balance is short. Each Buy method works out a cost and passes spendGold a
 * continuation lambda. When the gold can be spent at once, the lambda reports the purchase to
 * GoldSyncController and answers the caller. When the shop is opened instead, the lambda runs
 * after OnGoldAdded and only subscribes a verify handler, which re-spends spendCost on
 * OnVerifySuccess and then reports. All state is static and tracks a single pending purchase, so
 * each new call overwrites the callbacks, cost and flags of the one before.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoldBuyHelper
{
    /// <summary>
    /// Continuation from the latest spendGold call; onPurchaseSuccessCallback calls it once the
    /// shop has added gold.
    /// </summary>
    private static Action<bool> spendGoldCallback;
    private static Action<bool> reportPermanantBoosterCallback;
    /// <summary>
    /// Set by BuyInGameBooster to the first booster's name, which is only logged, and by
    /// BuyPermanentBooster to the name that its verify handler reports and adds.
    /// </summary>
    static string boosterName = string.Empty;

    /// <summary>
    /// Kept for the analytics call in onPurchaseSuccessCallback, which has no screen argument of
    /// its own.
    /// </summary>
    static Analytics.ScreenType spendGoldFromScreen;
    /// <summary>
    /// Cost of the latest spendGold call; every verify handler spends this amount again after the
    /// store verifies a purchase.
    /// </summary>
    static int spendCost;

    private static Action<bool> buyHeartCallback;
    /// <summary>
    /// Heart count that onVerifyHeartCallback reports once verification succeeds.
    /// </summary>
    static int purchaseHeart;
    private static Action<bool> buyUnlockGateCallback;
    /// <summary>
    /// Gate id that onVerifyUnlockGateCallback reports once verification succeeds.
    /// </summary>
    static int purchaseGateID;

    private static Action<bool> ingameBoosterCallback;
    /// <summary>
    /// Converted booster names that onVerifyInGameBoosterSuccessCallback reports.
    /// </summary>
    static List<string> purchaseBoosterList;
    /// <summary>
    /// True only while the current spend went through the gold shop; each Buy lambda reads it to
    /// choose between reporting now and waiting for OnVerifySuccess.
    /// </summary>
    static bool isSpawnGoldShop;

    private static Action<bool> permanentBoosterCallback;

    /// <summary>
    /// When gold is short and the gold market is active, this opens the gold shop. The callback
    /// then waits for OnGoldAdded. If the market is inactive, the callback is called with false.
    /// </summary>
    public static void spendGold(int amount, Action<bool> callback, Analytics.ScreenType fromScreen)
    {
        // Reset first so the lambda, which runs synchronously on the immediate path, sees false.
        isSpawnGoldShop = false;
        spendGoldCallback = callback;
        spendGoldFromScreen = fromScreen;
        spendCost = amount;

        Debug.LogWarning("GoldBuyHelper.spendGold Cost: " + amount + " SpendGoldFromScreen: " + fromScreen);

        // A true result is taken to mean the gold has already been deducted, so the caller is told
        // success without any further spend.
        if(CYROTO.GoldStore.SpendGold(amount))
        {
            Debug.LogWarning("GoldBuyHelper.spendGold Enought GOLD");
            AdsEventCenter.GetInstance().SpentCredits(amount, "gold");
            callback(true);
        }
        else if(CYROTO.GoldStore.IsGoldMarketActive)
        {
            isSpawnGoldShop = true;
            Debug.LogWarning("GoldBuyHelper.spendGold NOT Enought GOLD");
            // Subscribed before the popup is spawned, so gold added while the popup is open
            // reaches the handler.
            GoldStoreManager.Instance.OnGoldAdded.AddListener(onPurchaseSuccessCallback);
            PopupInSceneManager.inst.SpawnPopup(PopupType.GoldShopPopup, string.Empty, (Action<string>)null);
            AnalyticsHelper.getInstance().ViewScreen(Analytics.ScreenType.GoldScreen,fromScreen);
        }
        else
        {
            // With no gold and no market, failure is reported synchronously and no listener is
            // left behind.
            callback(false);
        }
    }

    /// <summary>
    /// Handles OnGoldAdded: a null productId means no purchase, so the pending continuation gets
    /// false. Otherwise it spends the amount the event passes, not spendCost, and tells the
    /// continuation whether that worked.
    /// </summary>
    private static void onPurchaseSuccessCallback(string productId, int amount)
    {
        if(productId != null)
        {
            AnalyticsHelper.getInstance().GetGold(productId,spendGoldFromScreen.ToString());
            if(CYROTO.GoldStore.SpendGold(amount))
            {
                Debug.LogWarning("GoldBuyHelper.onPurchaseSuccessCallback Spent Gold Success, Cost: " + amount);
                AdsEventCenter.GetInstance().SpentCredits(amount, "gold");
                spendGoldCallback(true);
            }
            else
            {
                Debug.LogWarning("GoldBuyHelper.onPurchaseSuccessCallback Spent Gold Fail, Cost: " + amount);
                spendGoldCallback(false);
            }
        }
        else
        {
            spendGoldCallback(false);
        }
        // Removed after every outcome, so a later OnGoldAdded does not re-run a finished purchase.
        GoldStoreManager.Instance.OnGoldAdded.RemoveListener(onPurchaseSuccessCallback);
    }

    /// <summary>
    /// Price comes from GetRefillHeartPrice; the heart count and callback are also stored
    /// statically for the verify handler.
    /// </summary>
    public static void BuyHeart(int hearts, Action<bool> callback, Analytics.ScreenType fromScreen)
    {
        purchaseHeart = hearts;

        buyHeartCallback = callback;
        spendGold(GetRefillHeartPrice(hearts), (bool success) =>
            {
                if(success)
                {
                    // False means the gold was spent immediately, so the hearts are reported and
                    // the caller answered right away.
                    if(!isSpawnGoldShop)
                    {
                        CYROTO.GoldStore.GoldSyncController.reportBuyHearts(hearts);
                        callback(true);
                    }
                    else
                    {
                        Debug.LogWarning("GoldBuyHelper.BuyHeart Success");
                        // On the shop path, reporting waits until the store verifies the gold
                        // purchase.
                        GoldStoreManager.Instance.OnVerifySuccess.AddListener(onVerifyHeartCallback);
                    }
                }
                else
                {
                    callback(false);
                }
            },fromScreen);
    }

    /// <summary>
    /// Removes itself first so one verification is handled only once, then spends spendCost again.
    /// It reports purchaseHeart only if that spend succeeds, answering false otherwise.
    /// </summary>
    private static void onVerifyHeartCallback(string productID)
    {
        GoldStoreManager.Instance.OnVerifySuccess.RemoveListener(onVerifyHeartCallback);
        if(!CYROTO.GoldStore.SpendGold(spendCost))
        {
            Debug.Log("GoldBuyHelper:onVerifyHeartCallback : Still not enought money");
            if(buyHeartCallback != null)
            {
                buyHeartCallback(false);
            }
            return;
        }
        Debug.LogWarning("GoldBuyHelper.onVerifyHeartCallback Purchase Heart: " + purchaseHeart);
        CYROTO.GoldStore.GoldSyncController.reportBuyHearts(purchaseHeart);

        if(buyHeartCallback != null)
        {
            buyHeartCallback(true);
        }
    }

    /// <summary>
    /// Linear price, e.g. 3 hearts at a CostPerHeartRefill of 10 cost 30.
    /// </summary>
    public static int GetRefillHeartPrice(int hearts)
    {
        return hearts * GameConfig.inst.CostPerHeartRefill;
    }

    /// <summary>
    /// Price depends on how many map pieces are still needed, not on the gate id; the id is only
    /// reported after payment.
    /// </summary>
    public static void BuyUnlockGate(int gateId, int moreMapPieceNeeded, Action<bool> callback, Analytics.ScreenType fromScreen)
    {
        buyUnlockGateCallback = callback;
        purchaseGateID = gateId;
        
        spendGold(GameConfig.inst.GetMapPiecePrice(moreMapPieceNeeded), (bool success) =>
            {
                if(success)
                {
                    if(!isSpawnGoldShop)
                    {
                        CYROTO.GoldStore.GoldSyncController.reportUnlockChapter(gateId);
                        callback(true);
                    }
                    else
                    {
                        Debug.LogWarning("GoldBuyHelper.BuyUnlockGate Success");
                        GoldStoreManager.Instance.OnVerifySuccess.AddListener(onVerifyUnlockGateCallback);
                    }
                }
                else
                {
                    callback(false);
                }
            },fromScreen);
    }

    /// <summary>
    /// Same pattern as onVerifyHeartCallback: unsubscribe, re-spend spendCost, and report
    /// purchaseGateID only if that succeeds.
    /// </summary>
    private static void onVerifyUnlockGateCallback(string productID)
    {
        GoldStoreManager.Instance.OnVerifySuccess.RemoveListener(onVerifyUnlockGateCallback);
        if(!CYROTO.GoldStore.SpendGold(spendCost))
        {
            Debug.Log("GoldBuyHelper:onVerifyUnlockGateCallback : Still not enought money");
            if(buyUnlockGateCallback != null)
            {
                buyUnlockGateCallback(false);
            }
            return;
        }
        Debug.LogWarning("GoldBuyHelper.onVerifyUnlockGateCallback GateID: " + purchaseGateID);
        CYROTO.GoldStore.GoldSyncController.reportUnlockChapter(purchaseGateID);

        if(buyUnlockGateCallback != null)
        {
            buyUnlockGateCallback(true);
        }
    }

    public static void BuyInGameBooster(BoosterTypeDef boosterType, Action<bool> callback, Analytics.ScreenType fromScreen)
    {
        // Wraps one booster in an array so both overloads share the same path.
        BuyInGameBooster(new BoosterTypeDef[]{boosterType}, callback, fromScreen);
    }

    public static void BuyInGameBooster(BoosterTypeDef[] boosterTypes, Action<bool> callback, Analytics.ScreenType fromScreen)
    {
        // Summed across all boosters; with an empty array or all-free boosters the total stays 0
        // and the caller gets false without any gold being spent.
        int cost = 0;
        Array.ForEach(boosterTypes, boosterType => {
            cost += BoosterManager.inst.GetCostFromBoosterType(boosterType);
        });

        if(cost > 0)
        {
            isSpawnGoldShop = false;
            // Index 0 is safe here because a positive cost means the array has at least one
            // element.
            boosterName = boosterTypes[0].ToString();
            ingameBoosterCallback = callback;
            purchaseBoosterList = new List<string>();
            spendGold(cost, (bool success) =>
                {
                    if(success)
                    {
                        Debug.LogWarning("GoldBuyHelper.BuyInGameBooster Success");
                        // Names are converted only after spendGold succeeded, so the following
                        // empty-name check runs after the gold has been deducted.
                        List<string> boosterStringList = new List<string>();
                        Array.ForEach(boosterTypes, boosterType => {
                            boosterStringList.Add(ConvertBoosterToCYROTOBoosterString(boosterType));
                        });

                        // Stored statically because the shop path reports from
                        // onVerifyInGameBoosterSuccessCallback, which has no access to this
                        // lambda's locals.
                        purchaseBoosterList = boosterStringList;

                        // An empty string comes from ConvertBoosterToCYROTOBoosterString for a
                        // booster missing from BoosterDict; any such entry fails the whole batch.
                        if(boosterStringList.Contains(string.Empty))
                        {
                            Debug.LogWarning("GoldBuyHelper.BuyInGameBooster Success, boosterStringList Contain");
                            callback(false);
                        }
                        else
                        {
                            if(!isSpawnGoldShop)
                            {
                                Debug.LogWarning("GoldBuyHelper.BuyInGameBooster Enough Gold");
                                CYROTO.GoldStore.GoldSyncController.reportBuyInGameBooster(boosterStringList.ToArray());
                                callback(true);
                            }
                            else
                            {
                                Debug.LogWarning("GoldBuyHelper.BuyInGameBooster Not Enough Gold, Gold Popup Spawn and already purchase Gold");
                                // if not enought gold, it will spawn gold
                                GoldStoreManager.Instance.OnVerifySuccess.AddListener(onVerifyInGameBoosterSuccessCallback);
                            }
                        }
                    }
                    else
                    {
                        Debug.LogWarning("GoldBuyHelper.BuyInGameBooster Fail");
                        callback(false);
                    }
                },fromScreen);
        }
        else
        {
            callback(false);
        }
    }

    private static void reportBuyInGameBooster(List<string> reportBoosterList)
    {
        if(reportBoosterList.Contains(string.Empty))
        {
            Debug.LogWarning("GoldBuyHelper.BuyInGameBooster Success, boosterStringList Contain");
            if(ingameBoosterCallback != null)
            {
                ingameBoosterCallback(false);
            }
        }
        else
        {
            Debug.LogWarning("GoldBuyHelper.BuyInGameBooster Success, boosterStringList Not Contain");
            CYROTO.GoldStore.GoldSyncController.reportBuyInGameBooster(reportBoosterList.ToArray());
            if(ingameBoosterCallback != null)
            {
                ingameBoosterCallback(true);
            }
        }
    }

    /// <summary>
    /// Verify handler for boosters: unsubscribes, re-spends spendCost, and reports
    /// purchaseBoosterList as one batch only when that spend succeeds.
    /// </summary>
    private static void onVerifyInGameBoosterSuccessCallback(string productId)
    {
        GoldStoreManager.Instance.OnVerifySuccess.RemoveListener(onVerifyInGameBoosterSuccessCallback);
        if(!CYROTO.GoldStore.SpendGold(spendCost))
        {
            Debug.Log("GoldBuyHelper:onVerifyInGameBoosterSuccessCallback : Still not enought money");
            if(ingameBoosterCallback != null)
            {
                ingameBoosterCallback(false);
            }
            return;
        }
        Debug.LogWarning("GoldBuyHelper.onVerifyInGameBoosterSuccessCallback : boosterName: " + boosterName);
        CYROTO.GoldStore.GoldSyncController.reportBuyInGameBooster(purchaseBoosterList.ToArray());
        if(ingameBoosterCallback != null)
        {
            ingameBoosterCallback(true);
        }

    }

    /// <summary>
    /// The permanent name is looked up before spending; the cost comes from BoosterManager, the
    /// same source that in-game boosters use.
    /// </summary>
    public static void BuyPermanentBooster(BoosterTypeDef boosterType, Action<bool> callback, Analytics.ScreenType fromScreen)
    {
        int cost = BoosterManager.inst.GetCostFromBoosterType(boosterType);
        string permanentBoosterName = BoosterData.PermanentBoosterDict[boosterType];
        // Cleared so a failed purchase leaves no stale name for the verify handler.
        boosterName = string.Empty;

        reportPermanantBoosterCallback = null;
        isSpawnGoldShop = false;
        permanentBoosterCallback = callback;
        spendGold(cost, (bool success) =>
            {
                if(success)
                {
                    Debug.LogWarning("GoldBuyHelper.BuyPermanentBooster : success Booster: " + permanentBoosterName);
                    // Set before the branch because the shop path reads boosterName later, in
                    // onVerifyPermanantBoosterSuccessCallback.
                    boosterName = permanentBoosterName;
                    if(isSpawnGoldShop)
                    {
                        GoldStoreManager.Instance.OnVerifySuccess.AddListener(onVerifyPermanantBoosterSuccessCallback);
                    }
                    else
                    {
                        // Reported to the sync controller and added to local progress, so both
                        // sides hold the booster.
                        CYROTO.GoldStore.GoldSyncController.reportBuyPermanentBooster(boosterName);
                        UserProgressHandler.GetInstance().Controller.AddPermanentBooster(boosterName);
                        callback(true);
                    }
                }
                else
                {
                    Debug.LogWarning("GoldBuyHelper.BuyPermanentBooster : Fail Booster: " + permanentBoosterName);
                    callback(false);
                }
            },fromScreen);
    }

    /// <summary>
    /// Returns the mapped name, or an empty string as the "not found" value that BuyInGameBooster
    /// checks for.
    /// </summary>
    public static string ConvertBoosterToCYROTOBoosterString(BoosterTypeDef type)
    {
        if(BoosterData.BoosterDict.ContainsKey(type))
        {
            return BoosterData.BoosterDict[type];
        }
        return string.Empty;
    }

    /// <summary>
    /// Unsubscribes, re-spends spendCost, then reports and adds the stored boosterName locally. If
    /// the spend fails, permanentBoosterCallback gets false.
    /// </summary>
    private static void onVerifyPermanantBoosterSuccessCallback(string productId)
    {
        GoldStoreManager.Instance.OnVerifySuccess.RemoveListener(onVerifyPermanantBoosterSuccessCallback);

        if(!CYROTO.GoldStore.SpendGold(spendCost))
        {
            Debug.Log("GoldBuyHelper:onVerifyPermanantBoosterSuccessCallback : Still not enought money");
            if (permanentBoosterCallback != null) 
            {
                permanentBoosterCallback (false);
            }
            return;
        }

        Debug.LogWarning("GoldBuyHelper.onVerifyPermanantBoosterSuccessCallback : boosterName: " + boosterName);
        CYROTO.GoldStore.GoldSyncController.reportBuyPermanentBooster(boosterName);
        UserProgressHandler.GetInstance().Controller.AddPermanentBooster(boosterName);
        permanentBoosterCallback(true);
    }

}
