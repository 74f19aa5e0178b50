/*
 * Shows the player's gold balance and a row of in-app gold packs, and starts a store purchase when
 * a pack button is pressed. Start subscribes to store and gold events, fills the gold and price
 * labels, and prepares the idle coin animations that Update then cycles. A pack press first opens
 * the reconnect popup, and only its "connected" answer sets the wait flag and calls
 * tryPurchaseGold. goldPurchaseSuccessful clears that flag for any outcome. On success it spawns a
 * reward popup, and closing that popup despawns this one and passes the product id to the
 * inherited callback. OnDestroy removes the same three handlers that Start adds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JungleCubes;
using static CYROTO;
using Soomla.Store;
using UnityEngine;

public class BuyGoldPopup : SnapCenterPopup
{
    public Button2D buttonClose;
    public List<Button2D> IABButtons;
    public TextCtrl GoldText;
    public List<TextCtrl> PriceTexts;
    public Animation[] GoldAnimations;
    /// <summary>
    /// Animation clip names, one per GoldAnimations entry in the same order, used to test whether a
    /// clip is still playing.
    /// </summary>
    private List<string> animNameList;
    /// <summary>
    /// Packs in the order of the price labels and buttons, as filtered and sorted by
    /// manualSortVirtualPack.
    /// </summary>
    private List<VirtualCurrencyPack> productList;
    const string EXCLUDE_GOLD_PACKAGE = "gold_starter";
    const string EXCLUDE_HEART_PACKAGE = "gold_heart";
    /// <summary>
    /// Seconds between the end of one random coin animation and the start of the next.
    /// </summary>
    const float RANDOM_INTERVAL = 0.5f;
    float randomAnimationCurrentCountTime = 0;
    bool isCurrentlyPlayRandomAnim = false;
    int currentPlayRandomAnimationIndex = -1;
    /// <summary>
    /// Indices played in the current cycle; it is cleared once every animation has played, so none
    /// repeats within a cycle.
    /// </summary>
    List<int> randomAnimationThatAlreadyPlayed;

    /// <summary>
    /// True from the reconnect popup's "connected" answer until the purchase result arrives; while
    /// it is true, ProcessInput ignores all input.
    /// </summary>
    bool isWaitForPurchaseCallBack = false;

    public delegate void ReleaseMouse(bool isReleaseBecauseTimeUp);
    /// <summary>
    /// Static, so the callback set through SetupReleaseMouseCallBack is shared by every instance
    /// and stays set after a popup is destroyed.
    /// </summary>
    static ReleaseMouse releaseDragMouse;

    /// <summary>
    /// Popup type passed to Init; it decides whether closing gives boosters back and releases the
    /// drag.
    /// </summary>
    string callFrom = string.Empty;
    

    public override void Start()
    {
        base.Start();

        toShow = true;

        StoreEvents.OnSoomlaStoreInitialized += updatePrices;
        StoreEvents.OnMarketPurchase += updateGold;
        CYROTO.GoldStore.OnGoldChanged += updateGold;

        updateGold(null, null, null);
        updatePrices();

        randomAnimationCurrentCountTime = 0;
        isCurrentlyPlayRandomAnim = false;
        currentPlayRandomAnimationIndex = -1;
        randomAnimationThatAlreadyPlayed = new List<int>();

        animNameList = new List<string>();
        initAnimNameList();

        AdsEventCenter.GetInstance().ViewedScreen(nameof(Analytics.ScreenType.GoldScreen));
        
    }

    public override void Init(string param)
    {
        base.Init(param);
        callFrom = param;
    }

    public static void SetupReleaseMouseCallBack(ReleaseMouse callBack)
    {
        releaseDragMouse = callBack;
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        if (isWaitForPurchaseCallBack)
        {
            return false;
        }
        
        if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
        {
            PopupInSceneManager.inst.DespawnPopup(this);
            // When opened from the brief popup, boosters and the drag callback are left alone; any
            // other caller gets boosters re-enabled and the drag released with true.
            if (callFrom != PopupType.BriefPopup)
            {
                BoosterManager.inst.EnableAllBooster();
                if (releaseDragMouse != null)
                {
                    releaseDragMouse(true);
                }
            }
            AdsPromoManager.GetInstance().TriggerCloseGoldShop();
            return true;
        }
        
        for (int i = 0; i < IABButtons.Count; i++)
        {
            if (IABButtons[i] != null && IABButtons[i].ProcessInput(pressed, hold, released, ray))
            {
                // The loop returns right after this, so the lambda's captured i keeps the pressed
                // button's index. The purchase starts only if the reconnect popup answers
                // "connected"; a "cancelled" answer leaves the wait flag false.
                PopupInSceneManager.inst.SpawnPopup(PopupType.BuyGoldReconnectPopup,string.Empty
                ,(status) => { if(status == "connected") {isWaitForPurchaseCallBack = true; tryPurchaseGold(i);}});
                return true;
            }
        }
        
        return false;
    }

    void tryPurchaseGold(int itemIndex)
    {
        // Button index i maps to productList[i], the i-th pack by ascending currency amount; the
        // pack must be bought through the market for these casts to give a product id.
        AnalyticsHelper.getInstance().SelectGold(((productList[itemIndex].PurchaseType as PurchaseWithMarket).MarketItem.ProductId));
        AdsEventCenter.GetInstance().ViewedContent("Gold", productList[itemIndex].ItemId, (float)(productList[itemIndex].PurchaseType as PurchaseWithMarket).MarketItem.Price);
        if (productList != null)
        {
            CYROTO.GoldStore.BuyItem(productList[itemIndex].ItemId, goldPurchaseSuccessful, goldVerify);
        }
    }

    void goldVerify(int amount, string productId, double price, Dictionary<string, string> extraData)
    {
        // Needs a "token" entry in extraData; a missing key throws KeyNotFoundException.
        string transactionId = extraData["token"];
        Debug.Log("Gold Verify Amount: " + amount +" TransactionID : "+transactionId);
        // Only purchases with a positive price are reported to the ads event center.
        if (price > 0)
        {
            AdsEventCenter.GetInstance().Purchase(transactionId, productId, price);
        }
    }

    void goldPurchaseSuccessful(PurchaseResult result)
    {
        if (PurchaseStatus.SUCCESSFUL == result.status)
        {
            Debug.LogWarning("BuyGoldPopup:goldPurchaseSuccessful");

            AudioManager.inst.PlaySound(1010, 0.0f);

            // The gold amount goes to the reward popup as its Init string, and this popup waits
            // until that one closes before despawning.
            PopupInSceneManager.inst.SpawnPopup(PopupType.BuyGoldRewardPopup, result.goldItem.CurrencyAmount.ToString(),
                (x) =>
                {
                    PopupInSceneManager.inst.DespawnPopup(this);
                    if (callback != null)
                    {
                        callback(result.goldItem.ProductId);
                    }

                }
           );
            
        }
        else if (result.status == PurchaseStatus.CANCELED)
        {
            Debug.LogWarning("BuyGoldPopup:purchase cancel buy user");
        }
        else
        {
            Debug.LogWarning("BuyGoldPopup:market error");
        }

        // Reached on success, cancel and error alike, so input comes back whatever the store
        // returns.
        isWaitForPurchaseCallBack = false;
    }

    /// <summary>
    /// There are three overloads so that one refresh can be attached to the market purchase event
    /// and to the gold changed event, whose signatures differ; Start calls this one with nulls.
    /// </summary>
    void updateGold(PurchasableVirtualItem item, string payload, Dictionary<string, string> extra)
    {
        updateGold();
    }

    void updateGold(int gold)
    {
        updateGold();
    }

    void updateGold()
    {
        GoldText.Text = CYROTO.GoldStore.GetGoldLeft().ToString();
    }

    void updatePrices()
    {
        // Rebuilt each time the store reports that it is initialized, so the labels follow the
        // current pack list.
        productList = manualSortVirtualPack(CYROTO.GoldStore.GetVirtualCurrencyPacks());

        // Label i shows pack i, so the filtered list needs at least PriceTexts.Count packs. A
        // label keeps its old text when no market item is found.
        for (int i = 0; i < PriceTexts.Count; i++)
        {
            string bundleProductID = (productList[i].PurchaseType as PurchaseWithMarket).MarketItem.ProductId;
            Debug.LogWarning("BuyGoldPopup:updatePrices bundleProductID: " + bundleProductID);

            MarketItem currencyPack = CYROTO.GoldStore.GetMarketItemForProductId(bundleProductID);

            if (currencyPack != null)
            {
                PriceTexts[i].Text = currencyPack.MarketPriceAndCurrency;
            }
        }
    }

    void OnDestroy()
    {
        StoreEvents.OnSoomlaStoreInitialized -= updatePrices;
        StoreEvents.OnMarketPurchase -= updateGold;
        CYROTO.GoldStore.OnGoldChanged -= updateGold;
    }

    void initAnimNameList()
    {
        // Names start at 1: GoldAnimations[0] is checked against "Gold1_Animation" and
        // GoldAnimations[1] against "Gold2_Animation".
        for (int i = 1; i <= GoldAnimations.Length; i++)
        {
            string animName = "Gold" + i + "_Animation";
            animNameList.Add(animName);
        }
    }

    void updateTimeInterval()
    {
        if (randomAnimationThatAlreadyPlayed == null)
        {
            return;
        }

        randomAnimationCurrentCountTime += Time.deltaTime;
        // A new clip starts only when RANDOM_INTERVAL seconds have passed since the last one
        // finished and none is playing.
        if (randomAnimationCurrentCountTime >= RANDOM_INTERVAL && isCurrentlyPlayRandomAnim == false
            && GoldAnimations.Length > 0)
        {
            int animIndex = UnityEngine.Random.Range(0, GoldAnimations.Length);
            // Redraws until it gets an unplayed index. The list is cleared as soon as its count
            // reaches GoldAnimations.Length, so an unplayed index always remains when this runs.
            // With three clips, each plays once in random order before the cycle restarts.
            while (randomAnimationThatAlreadyPlayed.Contains(animIndex))
            {
                animIndex = UnityEngine.Random.Range(0, GoldAnimations.Length);
            }
            randomAnimationThatAlreadyPlayed.Add(animIndex);

            GoldAnimations[animIndex].Play();
            isCurrentlyPlayRandomAnim = true;
            currentPlayRandomAnimationIndex = animIndex;
        }
    }

    void checkIfRandomAnimationIsFinish()
    {
        if (isCurrentlyPlayRandomAnim)
        {
            // The clip counts as finished once the clip named for this index stops playing; only
            // then does the timer restart from zero.
            if (GoldAnimations[currentPlayRandomAnimationIndex].IsPlaying(animNameList[currentPlayRandomAnimationIndex]) == false)
            {
                isCurrentlyPlayRandomAnim = false;
                randomAnimationCurrentCountTime = 0;
                currentPlayRandomAnimationIndex = -1;

                if (randomAnimationThatAlreadyPlayed.Count == GoldAnimations.Length)
                {
                    randomAnimationThatAlreadyPlayed.Clear();
                }
            }
        }
    }

    /// <summary>
    /// Drops the starter and heart packs, then bubble-sorts the rest by CurrencyAmount ascending,
    /// making one pass per element. Amounts 500, 100, 300 become 100, 500, 300 after the first pass
    /// and 100, 300, 500 after the second. Equal amounts are never swapped, so they keep their
    /// input order.
    /// </summary>
    List<VirtualCurrencyPack> manualSortVirtualPack(List<VirtualCurrencyPack> data)
    {
        //sort ascending based
        var sortedList = data.Where(p => p.ItemId != EXCLUDE_GOLD_PACKAGE && p.ItemId != EXCLUDE_HEART_PACKAGE).ToList();

        List<int> index = new List<int>();

        for (int j = 0; j < sortedList.Count; j++)
        {
            for (int i = 0; i < sortedList.Count - 1; i++)
            {
                if (sortedList[i].CurrencyAmount > sortedList[i + 1].CurrencyAmount)
                {
                    VirtualCurrencyPack tmp = sortedList[i];
                    VirtualCurrencyPack tmp1 = sortedList[i + 1];

                    sortedList[i] = null;
                    sortedList[i + 1] = null;

                    sortedList[i] = tmp1;
                    sortedList[i + 1] = tmp;
                }
            }
        }

        foreach (VirtualCurrencyPack val in sortedList)
        {
            Debug.LogWarning("manualSortVirtualPack " + val.CurrencyAmount);
        }

        return sortedList;
    }

    void Update()
    {
        base.Update();

        updateTimeInterval();
        checkIfRandomAnimationIsFinish();
    }
}
