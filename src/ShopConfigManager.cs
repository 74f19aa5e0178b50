/*
 * Holds the client config for shop offers, promotion packages and video ads, starting from a
 * bundled JSON file and replacing it when remote resources arrive. Init builds a
 * ServerConfigManager, listens for its OnReceivedNewData, and falls back to the file default. On
 * every resource update, ServerConfigManager rebuilds a config from the file, overwrites three
 * sections from SwrvePluginHelper attributes and raises the event. UpdateConfigData then swaps
 * LoadedData and asks the ad managers to reload. Offer start times and purchase counts are kept in
 * PersistentStorage under keys built from the product id. The config properties read LoadedData,
 * so they yield nothing useful before Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using JsonFx;
using JsonFx.Json;

public class ShopConfigManager
{   
    ServerConfigManager serverConfigManager;
    /// <summary>
    /// Set by the constructor, so GetInstance returns the most recently constructed manager, or
    /// null before any exists.
    /// </summary>
    private static ShopConfigManager instance;

    /// <summary>
    /// ShopConfig, PromotionPackageData and VideoAdControlData are all views into LoadedData, so
    /// they change together when it is replaced.
    /// </summary>
    public ShopConfigData ShopConfig
    {
        get
        {
            return LoadedData.ShopConfig;
        }
    }

    public PromotionPackage PromotionPackageData
    {
        get
        {
            return LoadedData.PromotionPackageData;
        }
    }

    public VideoAdControllerData VideoAdControlData
    {
        get
        {
            return LoadedData.VideoAdControlData;
        }
    }

    public ClientConfigData LoadedData
    {
        get;
        private set;
    }

    public ShopConfigManager()
    {
        instance = this;
    }

    public static ShopConfigManager GetInstance()
    {
        return instance;
    }

    public void Init()
    {
        serverConfigManager = new ServerConfigManager();
        // The listener is added before Init so that no update raised after subscription is missed.
        serverConfigManager.OnReceivedNewData.AddListener(UpdateConfigData);
        serverConfigManager.Init();
        // Only fills LoadedData while it is still null, so a config already received through
        // UpdateConfigData is not overwritten by the file default.
        if (LoadedData == null)
            LoadedData = serverConfigManager.DefaultConfig;
        // Counts every verified purchase under its product id, whether or not that id is an offer
        // item.
        GoldStoreManager.Instance.OnVerifySuccess.AddListener(CountPurchase);
    }

    public void Destroy()
    {
        serverConfigManager.OnReceivedNewData.RemoveListener(UpdateConfigData);
        serverConfigManager.Destroy();
    }

    /// <summary>
    /// LoadedData is assigned first so the two reload calls that follow run after the new config is
    /// in place.
    /// </summary>
    private void UpdateConfigData()
    {
        LoadedData = serverConfigManager.CurrentConfig;
        UnityEngine.Debug.LogWarning("ShopConfigManager:UpdateConfigData");

        AdsPromoManager.GetInstance().InitLoadingData();
        VideoAdsController.GetInstance().InitLoadingData();
    }

    /// <summary>
    /// Falls back in two steps: no market item gives a fixed text, and a missing localized string
    /// gives the bare numeric price.
    /// </summary>
    public string GetPriceText(string productId)
    {
        var marketItem = CYROTO.GoldStore.GetMarketItemForProductId(productId);
        if (marketItem == null)
            return "EDITOR PRICE";
        else if (marketItem.MarketPriceAndCurrency == null) // could not fetch currency symbol,
            return marketItem.Price.ToString(); // return numerical price
        else
            return marketItem.MarketPriceAndCurrency;
    }

    public double GetPrice(string productId)
    {
        var marketItem = CYROTO.GoldStore.GetMarketItemForProductId(productId);
        // Without a market item a fixed 0.99 is returned in place of a real price.
        if (marketItem == null)
            return 0.99;
        else
            return marketItem.Price;
    }

    /// <summary>
    /// The offer's clock starts the first time it is asked for, when the offer is first listed,
    /// and is kept on the device. TimeLimit is in hours, like the other limits of this config.
    /// </summary>
    public int GetSecondsUntilOfferExpired(string productId)
    {
        // Only the first call stores the start, so later calls measure from the first listing.
        PersistentStorage.SetStringIfNotExist("OfferStart:" + productId, DateTime.UtcNow.Ticks.ToString());
        DateTime start = new DateTime(long.Parse(PersistentStorage.GetString("OfferStart:" + productId)), DateTimeKind.Utc);
        // Find yields null for a product id with no offer item, which makes this line throw.
        // Example: TimeLimit 48 with a start 50 hours ago leaves minus 2 hours.
        TimeSpan left = start.AddHours(ShopConfig.OfferItems.Find(x => x.ProductId == productId).TimeLimit).Subtract(DateTime.UtcNow);
        // Clamped so an expired offer gives 0, never a negative count.
        return Math.Max(0, (int)left.TotalSeconds);
    }

    public int GetRemainingPurchaseLimit(string productId)
    {
        // Example: PurchaseLimit 3 with 1 counted purchase leaves 2; with 5 counted, the clamp
        // returns 0 instead of -2.
        return Math.Max(0, ShopConfig.OfferItems.Find(x => x.ProductId == productId).PurchaseLimit - PersistentStorage.GetInt("OfferPurchases:" + productId));
    }

    private void CountPurchase(string productId)
    {
        PersistentStorage.SetInt("OfferPurchases:" + productId, PersistentStorage.GetInt("OfferPurchases:" + productId) + 1);
    }

    /// <summary>
    /// Builds ClientConfigData instances from the bundled JSON file and from remote resource
    /// attributes.
    /// </summary>
    public class ServerConfigManager
    {
        const string DEFAULT_CONFIG_FILE = "ClientConfigData.json";

        public ClientConfigData DefaultConfig
        {
            get;
            private set;
        }


        public ClientConfigData CurrentConfig
        {
            get;
            private set;
        }

        /// <summary>
        /// Raised once CurrentConfig has been fully rebuilt; ShopConfigManager listens for it to
        /// take the new config.
        /// </summary>
        public UnityEvent OnReceivedNewData = new UnityEvent();

        public void Init()
        {
            // The default is loaded before subscribing, so it exists before any update can arrive.
            DefaultConfig = LoadDefaultConfig();
            SwrvePluginHelper.GetInstance().OnResourcesUpdate += OnResourceUpdate;
        }

        public void Destroy()
        {
            SwrvePluginHelper.GetInstance().OnResourcesUpdate -= OnResourceUpdate;
        }

        /// <summary>
        /// Starts from a fresh copy of the file config, so any part the three Process methods do
        /// not replace keeps its file value. The Process methods write into CurrentConfig, so they
        /// must run after it is assigned, and the event is raised last.
        /// </summary>
        void OnResourceUpdate()
        {
            UnityEngine.Debug.LogWarning("ServerConfigManager:OnResourceUpdate");
            CurrentConfig = LoadDefaultConfig();

            ProcessShopConfigData();
            ProcessPromotionPackageData();
            ProcessVideoAdControlData();

            OnReceivedNewData.Invoke();
        }

        /// <summary>
        /// Uses the lowercase key slotCount, with 1-based slots: a count of 2 reads slot1.productId
        /// and slot2.productId. Each slot's visualSettings value names another resource, and each
        /// of its key/value pairs becomes one VisualSetting. Only ProductId and VisualSettings are
        /// set on each item.
        /// </summary>
        void ProcessShopConfigData()
        {
            var attributes = SwrvePluginHelper.GetInstance().GetResourceAttributes("GoldStoreConfig_v1");

            ShopConfigData data = new ShopConfigData();
            // int.Parse throws on missing or non-numeric text, and a missing key throws from the
            // Dictionary indexer, so a malformed resource aborts the whole update.
            var offerCount = int.Parse(attributes["slotCount"]);
            data.OfferItems = new List<ShopConfigData.OfferItem>();
            for (int i = 1; i <= offerCount; i++)
            {
                var item = new ShopConfigData.OfferItem();
                item.ProductId = attributes[string.Format("slot{0}.productId", i)];
                var visualSettingID = attributes[string.Format("slot{0}.visualSettings", i)];

                var visualSettings = SwrvePluginHelper.GetInstance().GetResourceAttributes(visualSettingID);
                item.VisualSettings = new List<ShopConfigData.VisualSetting>();
                foreach (var visualSetting in visualSettings)
                {
                    var setting = new ShopConfigData.VisualSetting();
                    setting.Element = visualSetting.Key;
                    setting.Value = visualSetting.Value;
                    item.VisualSettings.Add(setting);                    
                }

                data.OfferItems.Add(item);
            }

            CurrentConfig.ShopConfig = data;
        }

        void ProcessPromotionPackageData()
        {
            // Unlike the shop config, the keys here are capitalized (SlotCount, Slot1...), and
            // each slot holds the id of another resource with that package's settings.
            var attributes = SwrvePluginHelper.GetInstance().GetResourceAttributes("PromotionConfig_V1");

            PromotionPackage data = new PromotionPackage();
            var promoCount = int.Parse(attributes["SlotCount"]);
            data.PromoDataList = new List<PromopackageData>();

            UnityEngine.Debug.LogWarning("ShopConfigManager:ProcessPromotionPackageData SlotCount: " + promoCount);

            for (int i = 1; i <= promoCount; i++)
            {
                PromopackageData promoData = new PromopackageData();
                var promoSettingID = attributes[string.Format("Slot{0}", i)];

                UnityEngine.Debug.LogWarning("ShopConfigManager:ProcessPromotionPackageData slotID: " + i + " " + promoSettingID);

                var promoSetting = SwrvePluginHelper.GetInstance().GetResourceAttributes(promoSettingID);

                promoData = convertPromoSettingToPromopackageData(promoSetting);

                data.PromoDataList.Add(promoData);

            }

            CurrentConfig.PromotionPackageData = data;

            UnityEngine.Debug.LogWarning("ShopConfigManager:ProcessPromotionPackageData promoPackageData Count: " + data.PromoDataList.Count);
        }

        void ProcessVideoAdControlData()
        {
            // Same slot layout as the promotion config, plus a daily total read directly from this
            // resource.
            var attributes = SwrvePluginHelper.GetInstance().GetResourceAttributes("VideoAdControlConfig_V1");

            VideoAdControllerData data = new VideoAdControllerData();
            var promoCount = int.Parse(attributes["SlotCount"]);
            data.TotalTriggerAmountPerday = int.Parse(attributes["TotalTriggerAmountPerday"]);
            data.VideoAdDataList = new List<VideoAdData>();

            for (int i = 1; i <= promoCount; i++)
            {
                VideoAdData videoAdData = new VideoAdData();
                var videoAdSettingID = attributes[string.Format("Slot{0}", i)];

                var videoAdSetting = SwrvePluginHelper.GetInstance().GetResourceAttributes(videoAdSettingID);

                videoAdData = convertVideoSettingToVideoData(videoAdSetting);

                data.VideoAdDataList.Add(videoAdData);
            }

            CurrentConfig.VideoAdControlData = data;
        }

        /// <summary>
        /// Returns a new object on every call; the text is trimmed before JsonFx deserializes it.
        /// </summary>
        public ClientConfigData LoadDefaultConfig()
        {
            string fileText = FileManager.LoadAppFile(DEFAULT_CONFIG_FILE);
            JsonReader jsonReader = new JsonReader(fileText.Trim());
            ClientConfigData data = jsonReader.Deserialize<ClientConfigData>();

            return data;
        }

        /// <summary>
        /// Every key read here must exist or the indexer throws. Boolean fields whose text does not
        /// parse as true or false keep their default values, while TimeLimitInHour must parse as an
        /// int.
        /// </summary>
        PromopackageData convertPromoSettingToPromopackageData(Dictionary<string, string> data)
        {
            PromopackageData returnData = new PromopackageData();
            returnData.Name = data["Name"];
            returnData.ActionType = data["ActionType"];
            returnData.ButtonText = data["ButtonText"];
            returnData.CounterActionSource = data["CounterActionSource"];

            bool enableBlackOverlay;
            if (bool.TryParse(data["EnableBlackOverlay"], out enableBlackOverlay))
            {
                returnData.EnableBlackOverlay = enableBlackOverlay;
            }
            returnData.TriggerPoint = data["TriggerPoint"];
            returnData.ExternalImageURL = data["ExternalImageURL"];

            bool forceOpen;
            if (bool.TryParse(data["ForceOpen"], out forceOpen))
            {
                returnData.ForceOpen = forceOpen;
            }
            returnData.IconType = data["IconType"];
            returnData.PopupType = data["PopupType"];
            returnData.TimeLimitInHour = int.Parse(data["TimeLimitInHour"]);

            return returnData;
        }

        /// <summary>
        /// CooldownTime and ShowAmountPerday must parse as ints; IsRepeatable keeps its default
        /// value when the text is not a boolean.
        /// </summary>
        VideoAdData convertVideoSettingToVideoData(Dictionary<string, string> data)
        {
            VideoAdData returnData = new VideoAdData();
            returnData.Name = data["Name"];
            returnData.CooldownTime = int.Parse(data["CooldownTime"]);
            returnData.Reward = data["Reward"];
            bool isRepeatable;
            if (bool.TryParse(data["IsRepeatable"], out isRepeatable))
            {
                returnData.IsRepeatable = isRepeatable;
            }
            returnData.ShowAmountPerday = int.Parse(data["ShowAmountPerday"]);
            returnData.TriggerPoint = data["TriggerPoint"];

            return returnData;

        }
    }
}
