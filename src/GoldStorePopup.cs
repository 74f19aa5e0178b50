/*
 * Shows the gold store as a popup. Start asks the store manager for offers, wires buy clicks to
 * the manager, sets up the close button, shows the gold balance, logs a screen view and records
 * this popup as the scene state. Each offer arrives as a product ID, a price lookup and a map of
 * visual settings. Those are parsed into one slot placed in a vertical list. Input goes to the
 * close button, then each slot, then the base popup, and is refused while an order is processing.
 * Every frame the popup also polls scene state messages for a close request.
 */
using System.Collections.Generic;
using UnityEngine;
using Soomla.Store;

public class GoldStorePopup : SnapCenterPopup
{

    [SerializeField]
    private Transform slotPrefab;

    [SerializeField]
    private Transform contentGrp;

    [SerializeField]
    private Button2D closeButton;

    [SerializeField]
    private TextMesh goldAmount;

    /// <summary>
    /// Kept in the order the slots were added; ProcessInput tests them in that order, and the first
    /// hit wins.
    /// </summary>
    private readonly List<GoldStoreSlot> itemSlots = new List<GoldStoreSlot>();

    /// <summary>
    /// Maps a product ID to its displayed price text.
    /// </summary>
    public delegate string GetProductPriceText(string productId);

    public UnityEngine.Events.UnityAction<string> OnBuyButtonClicked;

    public override void Start()
    {
        base.Start();
        GoldStoreManager.Instance.PopulateOffers(this);
        // Clicks reach the manager even when the popup was spawned without OpenPopup, which is the
        // other place this callback is set.
        this.OnBuyButtonClicked = GoldStoreManager.Instance.OnBuyItem;
        this.closeButton.Start();
        this.closeButton.EnableButton(true);
        this.closeButton.Initialize();
        // The balance is read once, when the popup starts.
        this.goldAmount.text = PPLSDK.GoldStore.GetGoldLeft().ToString();
        AdsEventCenter.GetInstance().ViewedScreen("GoldScreen");

        SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.GoldStorePopup);
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        // While an order is processing, all input returns false before reaching the close button,
        // the slots or the base popup, so the store can't be closed or used mid-purchase.
        if(GoldStoreManager.Instance.IsProcessignOrder)
        {
            return false;
        }

        // The close button is tested before any slot, so it wins when both report a hit.
        if (closeButton.ProcessInput(pressed, hold, released, ray))
        {
            this.closePopup();
            return true;
        }

        foreach (GoldStoreSlot slot in itemSlots)
        {
            if(slot.Button.ProcessInput(pressed, hold, released, ray))
            {
                this.OnBuyButtonClicked(slot.ProductId);
                return true;
            }
        }
        // Input that hit neither the close button nor a slot goes to the base popup.
        return base.ProcessInput(pressed, hold, released, ray);
    }

    private void closePopup()
    {
        // The previous scene state is restored first; the popup is then despawned and the promo
        // manager is told the gold shop closed.
        SceneStateManager.SwitchToPreviousScene();
        PopupInSceneManager.inst.DespawnPopup (this, crossfade: false, isAutoClose: false);
        AdsPromoManager.GetInstance().TriggerCloseGoldShop();
    }

    public void AddOfferItem(string productId, int goldAmount, string mainImgKey, string bonusGrpKey, string bonusColorKey, string bonusTextColorHex, string bonusTextString, string promotionGrpKey, string promotionColorKey, string promotionTextColorHex, string promotionTextString, string buttonColorKey, string price, string oldPrice, string discountTagString, bool doLeadingButton, bool doEmphasize)
    {
        Transform newSlot = GameObject.Instantiate (this.slotPrefab) as Transform;
        // Passing false keeps the prefab's local transform under the new parent, so the position
        // set next is relative to contentGrp.
        newSlot.SetParent(this.contentGrp, false);
        // childCount already includes the new slot, so the first slot lands at y -50, the second
        // at -180 and the third at -310; any other child of contentGrp also pushes later slots
        // down by 130.
        newSlot.localPosition = new Vector3(250f, -50 + (this.contentGrp.childCount - 1) * -130, 0);
        newSlot.GetComponent<GoldStoreSlot>().SetupSlot(productId, goldAmount, mainImgKey, bonusGrpKey, bonusColorKey, bonusTextColorHex, bonusTextString, promotionGrpKey, promotionColorKey, promotionTextColorHex, promotionTextString, buttonColorKey, price, oldPrice, discountTagString, doLeadingButton, doEmphasize);

        this.itemSlots.Add(newSlot.GetComponent<GoldStoreSlot>());
    }

    /// <summary>
    /// Every visual value starts at an empty or false default and goldAmount at 0, so settings
    /// missing from the map keep those defaults. Keys not named in the switch are ignored.
    /// </summary>
    public void AddOfferItem(string productId, GetProductPriceText getPrice, Dictionary<string, string> visualSettings)
    {
        int goldAmount = 0;
        string mainImgKey = string.Empty;
        string bonusGrpKey = string.Empty;
        string bonusColorKey = string.Empty;
        string bonusTextColorHex = string.Empty;
        string bonusTextString = string.Empty;
        string promotionGrpKey = string.Empty;
        string promotionColorKey = string.Empty;
        string promotionTextColorHex = string.Empty;
        string promotionTextString = string.Empty;
        string buttonColorKey = string.Empty;
        // The price always comes from the offer's own product ID, whatever the settings say.
        string price = getPrice(productId);
        string oldPrice = string.Empty; 
        string discountTagString = string.Empty;
        bool doLeadingButton = false;
        bool doEmphasize = false;
        
        foreach (KeyValuePair<string, string> pair in visualSettings)
        {
            
            switch (pair.Key)
            { // just expect these to parse correctly :-P
                case "GoldAmount":
                    // TryParse always assigns its out argument, so a value that fails to parse
                    // leaves goldAmount at 0; the success flag is not read.
                    bool success = int.TryParse(pair.Value, out goldAmount);
                    break;
                case "MainImgKey":
                    mainImgKey = pair.Value;
                    break;
                case "BonusGrpKey":
                    bonusGrpKey = pair.Value;
                    break;
                case "BonusColorKey":
                    bonusColorKey = pair.Value;
                    break;
                case "BonusTextColorHex":
                    bonusTextColorHex = pair.Value;
                    break;
                case "BonusTextString":
                    bonusTextString = pair.Value;
                    break;
                case "PromotionGrpKey":
                    promotionGrpKey = pair.Value;
                    break;
                case "PromotionColorKey":
                    promotionColorKey = pair.Value;
                    break;
                case "PromotionTextColorHex":
                    promotionTextColorHex = pair.Value;
                    break;
                case "PromotionTextString":
                    promotionTextString = pair.Value;
                    break;
                case "ButtonColorKey":
                    buttonColorKey = pair.Value;
                    break;
                case "CrossedOutProductId":
                    // The crossed-out price is the price text of another product; a null or empty
                    // ID shows no old price.
                    if (string.IsNullOrEmpty(pair.Value))
                    {
                        oldPrice = string.Empty;
                    } else
                    {
                        oldPrice = getPrice(pair.Value);
                    }
                    break;
                case "DiscountTagString":
                    discountTagString = pair.Value;
                    break;
                case "DoLeadingButton":
                    // Accepts "true" or "false" in any letter case; anything else leaves the flag
                    // false.
                    bool.TryParse(pair.Value, out doLeadingButton);
                    break;
                case "DoEmphasize":
                    bool.TryParse(pair.Value, out doEmphasize);
                    break;
            }
        }
        this.AddOfferItem(productId, goldAmount, mainImgKey, bonusGrpKey, bonusColorKey, bonusTextColorHex, bonusTextString, promotionGrpKey, promotionColorKey, promotionTextColorHex, promotionTextString, buttonColorKey, price, oldPrice, discountTagString, doLeadingButton, doEmphasize);
    }

    public override void Update()
    {
        base.Update();
        this.CheckSceneStateMessage();
    }

    /// <summary>
    /// Polled every frame from Update. Each Close message closes the popup, and the whole queue for
    /// this destination is cleared after the loop, so a message is handled on one frame only.
    /// </summary>
    private void CheckSceneStateMessage()
    {
        List<MessageData> MSG = SceneStateManager.GetMessageDataListFromDestination(SceneStateManager.SceneStateType.GoldStorePopup);
        if (MSG != null && MSG.Count > 0)
        {
            Utils.LogWarning("GoldStorePopup.CheckSceneStateMessage() MSG.Count: " + MSG.Count);
            foreach (MessageData msg in MSG)
            {
                if (msg.EventType == SceneStateManager.SceneEvent.Close)
                {
                    Utils.LogWarning("GoldStorePopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");
                    this.closePopup();
                }
            }
            SceneStateManager.ClearMessageDataFromDestination(SceneStateManager.SceneStateType.GoldStorePopup);
        }
    }
}
