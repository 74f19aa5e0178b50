/*
 * Shows a starter-bundle offer popup and runs its purchase. Init turns the popup parameter into a
 * bundle type and looks up the existing bundle; everything else does nothing or stays hidden while
 * that bundle is null. Start hooks store events, fills the price label and reports the offer as
 * shown, and Update refreshes the countdown and handles Close messages sent to this scene state. A
 * buy tap goes through a reconnect popup and the gold store. A successful purchase may spend part
 * of the gold on the heart-cooldown permanent booster, then shows a reward popup and marks the
 * bundle purchased.
 */
using UnityEngine;
using System.Collections;
using Soomla.Store;
using System.Linq;
using System.Collections.Generic;
using System;
using Soomla;
using Analytics;
using static PPLSDK;
using UnityEngine.Events;
using GameScenes;

public class StarterPackagePopup : SnapCenterPopup {
    public Button2D ButtonClose;
    public Button2D ButtonBuy;
    public Button2D BoosterInfoText;
    public TextCtrl TimeCountText;
    public TextCtrl BuyButtonText;

    private BundleEventData bundleData;
    private VirtualCurrencyPack virtualProduct;
    private int amount = 0;
    private string paramData = string.Empty;

    private int lastSecondTime = -1; 

    public override void Start() {

        base.Start();
        // These handlers are added here and removed in OnDestroy. updatePrices is hooked so the
        // label can be filled when the store finishes initializing after this popup has started.
        StoreEvents.OnSoomlaStoreInitialized += this.updatePrices;
        StoreEvents.OnMarketPurchase += this.updateGold;
        GoldStore.OnGoldChanged += this.updateGold;
        updatePrices();
        updateGold(null, null, null);
        AudioManager.inst.PlaySound((int)AudioTable.QuestComplete, 0.0f);
        AdsEventCenter.GetInstance().ViewedScreen("StarterPackagePopupScreen");
        setupUI();

        StandardEventWrapper.GetInstance().SpecialOfferPresent("hard.currency.starter");
        SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.StarterPackagePopup);
    }

    void OnDestroy() {
        StoreEvents.OnSoomlaStoreInitialized -= this.updatePrices;
        StoreEvents.OnMarketPurchase -= this.updateGold;
        GoldStore.OnGoldChanged -= this.updateGold;
    }

    public override void Init(string param) {
        Debug.LogWarning("StarterPackagePopup Init");
        base.Init(param);
        paramData = param;

        // Case is ignored, so a parameter that differs from a member name only in letter case
        // still parses. Enum.Parse throws if the text names no member.
        BundleEventData.BundleType type = (BundleEventData.BundleType)Enum.Parse(typeof(BundleEventData.BundleType), paramData, true);
        bundleData = BundlePackagemanager.GetExistBundleFromType(type);
        
        toShow = true;
    }
    
    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray) {
        // The checks run in order and the first button that handles the input ends the call, so
        // one press triggers at most one action.
        if(ButtonClose != null && ButtonClose.ProcessInput(pressed, hold, released, ray)) {
            closePopup();
            return true;
        } else if(BoosterInfoText != null && BoosterInfoText.ProcessInput(pressed, hold, released, ray)) {
            PopupInSceneManager.inst.SpawnPopup(PopupType.BoosterInformationPopUp, BoosterTypeDef.FastHeartCooldown.ToString(), null);
            return true;
        } else if(ButtonBuy != null && bundleData != null && ButtonBuy.ProcessInput(pressed, hold, released, ray)) {
            // The purchase starts only when the reconnect popup reports "connected"; any other
            // status ends the flow without buying.
            PopupInSceneManager.inst.SpawnPopup(PopupType.BuyGoldReconnectPopup, string.Empty, (string status) => {
                if(status == "connected") {
                    tryPurchaseGold();
                    AudioManager.inst.PlaySound((int)AudioTable.TakeItem);
                }
            });

            return true;
        }
        return false;
    }

    private void closePopup() {
        // Scene state goes back first because Start set it to StarterPackagePopup; the popup is
        // despawned last, after the status has been saved.
        SceneStateManager.SwitchToPreviousScene();
        // The decline is reported only when Init found an existing bundle.
        if(bundleData != null) {
            TimeSpan ts = BundlePackagemanager.GetTimeDifferentFromStartTime(bundleData.BundlePackageType);
            StandardEventWrapper.GetInstance().SpecialOfferDecline("hard.currency.starter", (int)ts.TotalSeconds);
        }
        BundlePackagemanager.SaveStatusDataWhenQuit();
        PopupInSceneManager.inst.DespawnPopup(this);
    }

    /// <summary>
    /// Besides the base despawn, this refreshes the level-select heart display and, when the
    /// bundle's last visit counts as done, hides the bundle icon.
    /// </summary>
    public override void DespawnPopup() {
        base.DespawnPopup();
        LevelSelectGUI.GetInstance().UpdateMaxHeartNumber();
        LevelSelectGUI.GetInstance().UpdateSwitchHeartBar();
        
        AudioManager.inst.PlaySound((int)AudioTable.PopupClose);

        if(bundleData != null) {
            BundlePackagemanager.CheckTimeAndUpdateStatus(bundleData.BundlePackageType, true);
            if(BundlePackagemanager.GetLastVisitIsDoneStatus(bundleData.BundlePackageType)) {
                LevelSelectGUI.GetInstance().ShowBundleIcon(bundleData.BundlePackageType, false);
            }
        }
    }
    
    private void updateTimeInterval() {
        if(bundleData == null) {
            return;
        }

        TimeSpan ts = BundlePackagemanager.GetTimeDifferentFromStartTime(bundleData.BundlePackageType);
        // The label is redrawn only when the seconds component changes, so it is set at most once
        // per second, and never for a negative span. Hours is the hours component only, so a span
        // of 1 day 2 h 3 m 4 s shows 02:03:04.
        if(lastSecondTime != ts.Seconds && ts.TotalSeconds >= 0) {
            TimeCountText.Text = ts.Hours.ToString("D2") + ":" + ts.Minutes.ToString("D2") + ":" + ts.Seconds.ToString("D2");
            lastSecondTime = ts.Seconds;
        }
    }

    private void setupUI() {
        if(bundleData == null) {
            return;
        }
    }
    
    private void tryPurchaseGold() {
        // virtualProduct is filled by updatePrices; until a matching pack is found, a buy tap has
        // no effect.
        if(bundleData != null && virtualProduct != null) {
            AnalyticsHelper.getInstance().SelectGold((virtualProduct.PurchaseType as PurchaseWithMarket).MarketItem.ProductId);
            Debug.LogWarning("StarterPackagePopup Item LocalID: " + virtualProduct.ItemId);
            AdsEventCenter.GetInstance().ViewedContent("Gold", virtualProduct.ItemId, (float)(virtualProduct.PurchaseType as PurchaseWithMarket).MarketItem.Price);
            // goldPurchaseSuccessful receives the purchase result and goldVerify receives the
            // amount, product, price and extra data.
            PPLSDK.GoldStore.BuyItem(virtualProduct.ItemId, this.goldPurchaseSuccessful, this.goldVerify);
        }
    }
    #region editorTest
    /// <summary>
    /// Runs the success path without a store purchase: 92 gold is given and reported, then a
    /// success result for that amount goes to goldPurchaseSuccessful.
    /// </summary>
    private void tryPurchaseForEditor()
    {
        PPLSDK.GoldStore.GiveGold(92);

        PPLSDK.GoldStore.GoldSyncController.reportAddGold(92, "Editor Test");

        SoomlaGoldItem _goldItem = new SoomlaGoldItem(92, "hard.currency.starter", 0, new Dictionary<string, string>());
        PurchaseResult _result = PurchaseResultFactory.CreateSuccess(_goldItem);
        goldPurchaseSuccessful(_result);
    }
    #endregion

    private bool isHeartCoolDownIsAlreadyPurchare() {
        List<string> purchasedItems = UserProgressHandler.GetInstance().Controller.GetPermanentBoosters().ToList();
        // Ownership is checked by looking for the booster's permanent id string in the player's
        // permanent booster list.
        bool isBoosterIsAlreadyPurchase = purchasedItems.Contains(BoosterData.PermanentBoosterDict[BoosterTypeDef.FastHeartCooldown]);
        return isBoosterIsAlreadyPurchase;
    }

    void goldVerify(Int32 amount, String productId, double price, Dictionary<string, string> extraData) {
        Debug.LogWarning("StarterPack:GoldVerify");
        AnalyticsHelper.getInstance().GetGold(bundleData.ProductId, AnalyticsHelper.FromScreen.StarterPackPopup);
        // Only purchases with a price above zero are reported, using the "token" entry of
        // extraData.
        if(price > 0)
            AdsEventCenter.GetInstance().Purchase(extraData["token"], productId, price);
    }

    void goldPurchaseSuccessful(PurchaseResult result) {
        // Any status other than SUCCESS stops here, with no offer-accept event and no booster
        // step.
        if(result.status != PurchaseStatus.SUCCESS)
            return;
        TimeSpan ts = BundlePackagemanager.GetTimeDifferentFromStartTime(bundleData.BundlePackageType);
        // The elapsed time since the bundle started is sent in whole seconds; the cast drops the
        // fraction.
        StandardEventWrapper.GetInstance().SpecialOfferAccept(result.goldItem.ProductId, (int)ts.TotalSeconds);
        StartCoroutine(startPurchaseBooster(result));
    }

    private IEnumerator startPurchaseBooster(PurchaseResult result) {
        // The booster and reward steps begin 0.3 seconds after the purchase callback.
        yield return new WaitForSeconds(0.3f);

        amount = result.goldItem.CurrencyAmount;
        
        if(!isHeartCoolDownIsAlreadyPurchare()) {
            // amount starts as the bought gold and loses the booster cost. For example, 500 gold
            // and a cost of 100 leave 400, which is the figure the reward popup and callback
            // receive.
            amount -= BoosterManager.inst.GetBooster(BoosterTypeDef.FastHeartCooldown).Cost;
            purchaseBooster();
        } else {
            // With the booster already owned, the whole amount is shown. Closing the reward popup
            // despawns this popup, passes the amount to callback and hides the bundle icon.
            PopupInSceneManager.inst.SpawnPopup(PopupType.BuyGoldRewardPopup, amount.ToString(), (string x) => {
                PopupInSceneManager.inst.DespawnPopup(this);
                if(callback != null) {
                    callback(amount.ToString());
                }

                LevelSelectGUI.GetInstance().ShowBundleIcon(bundleData.BundlePackageType, false);
            });
            // The bundle is marked purchased right away, not when the reward popup closes.
            BundlePackagemanager.PurchaseBundle(bundleData.BundlePackageType);
        }
    }

    private void spawnBooserInfoPopup(int amount) {
        ShopConfirmPopup popup = (ShopConfirmPopup)PopupInSceneManager.inst.SpawnPopup(PopupType.ShopConfirmPopup, BoosterTypeDef.FastHeartCooldown.ToString(), null);
        // This is set to false because purchaseBooster has already bought the booster before this
        // popup is spawned.
        popup.ShouldProcessPurchaseBooster = false;
    }

    private void purchaseBooster() {
        // Every following step runs only when the booster purchase reports success; on failure
        // nothing is shown and the bundle is not marked purchased.
        GoldBuyHelper.BuyPermanentBooster(BoosterTypeDef.FastHeartCooldown, (bool purchaseSuccessful) => {
            if (purchaseSuccessful) {
                Debug.LogWarning("StarterPackagePopup: purchaseBooster():TRUE");
                AnalyticsHelper.getInstance().GetItem(BoosterTypeDef.FastHeartCooldown.ToString());
                PPLSDKConfig.inst.HeartCooldown = 900; // 15 mins

                spawnBooserInfoPopup(amount);
                PopupInSceneManager.inst.SpawnPopup(PopupType.BuyGoldRewardPopup, amount.ToString(), (string x) => {
                    PopupInSceneManager.inst.DespawnPopup(this);
                    if(callback != null) {
                        callback(amount.ToString());
                    }

                    LevelSelectGUI.GetInstance().ShowBundleIcon(bundleData.BundlePackageType, false);
                });
                BundlePackagemanager.PurchaseBundle(bundleData.BundlePackageType);
            }
        }, Analytics.ScreenType.PermaShopScreen);
    }

    void updatePrices() {
        Debug.LogWarning("StarterPackagePopup updatePrices");

        if(bundleData == null)
            return;

        // The pack is matched by the bundle's ItemVirtualId. The label is set only when both the
        // pack and the market item for the bundle's ProductId are found; otherwise it keeps its
        // earlier text.
        virtualProduct = PPLSDK.GoldStore.GetVirtualCurrencyPacks().FirstOrDefault(p => p.ItemId == bundleData.ItemVirtualId);
        if (virtualProduct != null)
        {
            Debug.LogWarning("StarterPackagePopup Virtual Product Item ID: " + virtualProduct.ItemId + " ProductId: " + virtualProduct.CurrencyItemId);
            MarketItem marketItem = PPLSDK.GoldStore.GetMarketItemForProductId(bundleData.ProductId);
            if (marketItem != null)
            {
                Debug.LogWarning("StarterPackagePopup marketItem Price: " + marketItem.MarketPriceAndCurrency);
                BuyButtonText.Text = "Buy now!! "+marketItem.MarketPriceAndCurrency;
            }
        }
    }

    /// <summary>
    /// These overloads match the store and gold-change event signatures, so one name can be
    /// subscribed to both and each call ends in the parameterless version.
    /// </summary>
    void updateGold(PurchasableVirtualItem item, string payload, Dictionary<string, string> extra) {
        updateGold();
    }
    void updateGold(int gold) {
        updateGold();
    }
    void updateGold() {
    }

	void Update () {
        updateTimeInterval(); 
        CheckSceneStateMessage();
    }

    private void CheckSceneStateMessage() {
        // Only messages addressed to this popup's scene state are read. The list is cleared after
        // the loop, so each Close is acted on once.
        List<MessageData> messageList = SceneStateManager.GetMessageDataListFromDestination((int)SceneStateManager.SceneStateType.StarterPackagePopup);
        if(messageList != null && messageList.Count > 0) {
            Utils.LogWarning("StarterpaclPopup.CheckSceneStateMessage() MSG.Count: " + messageList.Count);
            foreach(MessageData msg in messageList) {
                if(msg.EventType == (int) SceneStateManager.SceneEvent.Close) {
                    Utils.LogWarning("StarterpaclPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");
                    closePopup();
                }
            }
            SceneStateManager.ClearMessageDataFromDestination((int)SceneStateManager.SceneStateType.StarterPackagePopup);
        }
    }
}
