/*
 * Runs the gold store purchase flow as a scene singleton. Awake publishes the instance and creates
 * the shop config manager and both events; Init and OnDestroy forward to that manager, and
 * OpenPopup spawns the store popup and fills it with offers. A buy request first shows a reconnect
 * popup. Only a "connected" status locks ordering, logs analytics, maps the market product ID to a
 * currency pack item and starts the purchase. The store answers through two callbacks:
 * verifyPurchase raises OnVerifySuccess, and purchaseSuccessful shows the reward, raises
 * OnGoldAdded and releases the order lock.
 */
using System.Collections.Generic;
using UnityEngine;
using static PPLSDK;
using Soomla;
using Soomla.Store;
using UnityEngine.Events;


public class GoldStoreManager : MonoBehaviour
{
    /// <summary>
    /// Awake sets this to the latest instance, so it stays null until then; GoldStorePopup reaches
    /// the manager through it.
    /// </summary>
    public static GoldStoreManager Instance { get; private set; }

    public class OnGoldAddedEvent : UnityEvent<string, int> { }
    public OnGoldAddedEvent OnGoldAdded;

    public class OnVerifySuccessEvent : UnityEvent<string> { }
    public OnVerifySuccessEvent OnVerifySuccess;

    private ShopConfigManager shopConfigManager;

    private GoldStorePopup goldStorePopup;

    private Dictionary<string, string> visualSettings = new Dictionary<string, string>();

    /// <summary>
    /// Set when a connected buy starts and cleared when purchaseSuccessful runs. While it is set,
    /// OnBuyItem ignores requests and GoldStorePopup refuses all input.
    /// </summary>
    public bool IsProcessignOrder { get; private set; }

    void Awake()
    {
        Instance = this;

        this.shopConfigManager = new ShopConfigManager();
        this.OnGoldAdded = new OnGoldAddedEvent();
        this.OnVerifySuccess = new OnVerifySuccessEvent();
    }

    void Start()
    {
    }

    public void Init()
    {
       this.shopConfigManager.Init();
    }

    void Update()
    {
    }


    void OnDestroy()
    {
        this.shopConfigManager.Destroy();
    }

    public void OpenPopup()
    {
        this.goldStorePopup = createGoldStorePopup();
        this.goldStorePopup.OnBuyButtonClicked = this.OnBuyItem;
        PopulateOffers();
    }

    public void OnBuyItem(string productId)
    {
        // Drops the request while an earlier order is still waiting for its purchase result.
        if (this.IsProcessignOrder)
            return;
        
        PopupInSceneManager.inst.SpawnPopup(
            PopupType.BuyGoldReconnectPopup, 
            string.Empty, 
            (string status) => {
                // Any other status only logs, so the order lock stays clear and the user can try
                // again.
                if (status == "connected") {
                    this.IsProcessignOrder = true;
                    AnalyticsHelper.getInstance().SelectGold(productId);
                    AdsEventCenter.GetInstance().ViewedContent("Gold", productId, (float)this.shopConfigManager.GetPrice(productId));
                    // The store buys by currency pack item ID, while the popup and config use
                    // market product IDs.
                    string itemId = this.GetItemIdFromProductId(productId);
                    GoldStore.BuyItem (itemId, this.purchaseSuccessful, this.verifyPurchase);
                } else {
                    Debug.LogWarning("connection failed: " + status);
                    return;
                }
            }
        );


    }

    /// <summary>
    /// Returns the item ID of the first currency pack bought through the market whose product ID
    /// matches; packs bought another way are skipped, and no match gives null.
    /// </summary>
    private string GetItemIdFromProductId(string productId)
    {
        VirtualCurrencyPack[] packs = GoldStore.StoreAssets.GetCurrencyPacks();
        foreach (var pack in packs)
        {
            PurchaseWithMarket purchaseType = pack.PurchaseType as Soomla.Store.PurchaseWithMarket;
            if (purchaseType != null && purchaseType.MarketItem.ProductId == productId)
            {
                return pack.ItemId;
            }
        }
        return null;
    }
    private void mockPurchase()
    {

        GoldStore.GiveGold (560);
        GoldStore.GoldSyncController.reportAddGold (560, "Editor Debug");
        var goldItem = new SoomlaGoldItem(560, "hard.currency." + 560, 0.0, new Dictionary<string, string>());

        PurchaseResult result = PurchaseResultFactory.CreateSuccess(goldItem);
        purchaseSuccessful(result);
    }

    /// <summary>
    /// When price is above 0, extraData must hold a "token" key, or the indexer throws
    /// KeyNotFoundException before OnVerifySuccess is raised. A price of 0 skips purchase reporting
    /// but still raises the event.
    /// </summary>
    private void verifyPurchase(int amount, string productId, double price, Dictionary<string, string> extraData)
    {
        Debug.LogWarning("GoldStoreManager.verifyPurchase Price: " + price + " Amount: " + amount);
        if (price > 0)
        {
            AdsEventCenter.GetInstance().Purchase(extraData["token"],productId, price);
        }
        this.OnVerifySuccess.Invoke(productId);
    }

    /// <summary>
    /// Only SUCCESS shows the reward popup, which despawns the store popup from its callback, and
    /// raises OnGoldAdded; CANCELED and ERROR only log.
    /// </summary>
    private void purchaseSuccessful(PurchaseResult result)
    {
        Debug.LogWarning("GoldStoreManager.purchaseSuccessful Result: " + result);
        switch (result.status)
        {
            case PurchaseStatus.SUCCESS:
                PopupInSceneManager.inst.SpawnPopup(
                    PopupType.BuyGoldRewardPopup, 
                    result.goldItem.CurrencyAmount.ToString(), 
                    (string x) => {
                        PopupInSceneManager.inst.DespawnPopup(this.goldStorePopup, crossfade:false, isAutoClose:false);
                    }
                );
                this.OnGoldAdded.Invoke(result.goldItem.ProductId, result.goldItem.CurrencyAmount);
                break;
            case PurchaseStatus.CANCELED:
                Debug.LogWarning("buy gold canceled");
                break;
            case PurchaseStatus.ERROR:
                Debug.LogWarning("buy gold error");
                break;
            default:
                break;

        }

        // Reached for every status, so the lock set in OnBuyItem is released once any result
        // arrives.
        this.IsProcessignOrder = false;
    }

    private GoldStorePopup createGoldStorePopup()
    {
        return PopupInSceneManager.inst.SpawnPopup("GoldStorePopup") as GoldStorePopup;
    }

    /// <summary>
    /// A non-null popup replaces the stored one that the slots are added to; GoldStorePopup.Start
    /// passes itself here.
    /// </summary>
    public void PopulateOffers(GoldStorePopup popup = null)
    {
        if (popup != null)
            this.goldStorePopup = popup;
        
        foreach (ShopConfigData.OfferItem item in this.shopConfigManager.ShopConfig.OfferItems)
        {
            // int.MaxValue stands for no limit. With TimeLimit or PurchaseLimit at 0 or below, no
            // lookup is made and that limit never hides the offer.
            int timeRemaining = int.MaxValue;
            if(item.TimeLimit > 0)
            {
                timeRemaining = this.shopConfigManager.GetSecondsUntilOfferExpired(item.ProductId);
            }

            int purchaseLeft = int.MaxValue;
            if (item.PurchaseLimit > 0)
            {
                purchaseLeft = this.shopConfigManager.GetRemainingPurchaseLimit(item.ProductId);
            }

            // this effectively hide the offer item if it run out of time
            // or if it has reached the limit of purchase

            if (timeRemaining == 0 || purchaseLeft == 0)
                continue;
            // One dictionary is shared by all offers, which works because AddOfferItem copies
            // every entry into locals before returning. Add throws ArgumentException if an offer
            // lists the same Element twice.
            this.visualSettings.Clear();
            
            foreach (ShopConfigData.VisualSetting visualSetting in item.VisualSettings)
            {
                this.visualSettings.Add(visualSetting.Element, visualSetting.Value);

            }
            // GetPriceText is passed as a method, so the popup resolves both the price and any
            // crossed-out price through the config manager.
            this.goldStorePopup.AddOfferItem(
                item.ProductId,
                this.shopConfigManager.GetPriceText,
                this.visualSettings
            );
        }
    }
}
