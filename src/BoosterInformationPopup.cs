/*
 * Explains one booster in a popup and lets the player close it or pick that booster. Init maps the
 * string parameter to a BoosterType, shows the matching icon, hides Buy for permanent boosters and
 * records whether the booster is already selected. Start then fills the title, body, price and
 * sprite from that type and sets the booster-explanation scene state. Each frame, queued Close
 * messages for that scene close the popup. Closing returns to the previous scene and requests
 * despawn, and DespawnPopup selects the booster only if Buy was pressed and it was not already
 * selected.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoosterInformationPopup : SnapCenterPopup
{
    // Buttons UI Reference
    public Button2D buttonClose = null;
    public Button2D buttonBuy = null;
    public TextCtrl titleText = null;
    public TextCtrl bodyText = null;
    public TextCtrl priceText = null;

    public Transform Icon_PlusMaxHeart = null;
    public Transform Icon_GoldIdol = null;
    public Transform Icon_DiamondIdol = null;
    public Transform Icon_FastHeartCoolDown = null;
    public Transform Icon_Rnd_Line = null;
    public Transform Icon_Rnd_Surround = null;
    public Transform Icon_Rnd_Color = null;
    public SwitchSprite BoosterSprite = null;

    /// <summary>
    /// Set by closePopup and read in DespawnPopup to tell a Buy close from any other close.
    /// </summary>
    private bool isPressBuy = false;
    /// <summary>
    /// True when the booster was already Selected as Init ran; a Buy press then does not select it
    /// again.
    /// </summary>
    private bool isPressActivateToClosePopup = false;

    /// <summary>
    /// Set only by Init; an unrecognised parameter leaves it at the enum's default value.
    /// </summary>
    public BoosterTypeDef BoosterType
    {
        get;
        set;
    }

    public override void Start()
    {
        base.Start();
        this.toShow = true;

        // Reads BoosterType, so Init must have run before Start for the right texts and sprite to
        // appear.
        setupTextToPopup();

        SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.BoosterExplanationScene);
    }

    public override void Init(string param)
    {
        base.Init(param);

        switch (param)
        {
            case "Random_Color_Tilebombs": BoosterType = BoosterTypeDef.Random_Color_Tilebombs; Icon_Rnd_Color.gameObject.SetActive(true); break;
            case "Random_Surround_Tilebombs": BoosterType = BoosterTypeDef.Random_Surround_Tilebombs; Icon_Rnd_Surround.gameObject.SetActive(true); break;
            case "Random_Line_Tilebombs": BoosterType = BoosterTypeDef.Random_Line_Tilebombs; Icon_Rnd_Line.gameObject.SetActive(true); break;
            case "PlusMaxHeart": BoosterType = BoosterTypeDef.PlusMaxHeart; Icon_PlusMaxHeart.gameObject.SetActive(true); break;
            case "GoldIdol": BoosterType = BoosterTypeDef.GoldIdol; Icon_GoldIdol.gameObject.SetActive(true); break;
            case "DiamondIdol": BoosterType = BoosterTypeDef.DiamondIdol; Icon_DiamondIdol.gameObject.SetActive(true); break;
            case "FastHeartCooldown": BoosterType = BoosterTypeDef.FastHeartCooldown; Icon_FastHeartCoolDown.gameObject.SetActive(true); break;
        }

        // Both lookups use the type chosen by the switch above; either result may be null, and
        // each check below tolerates that.
        BoosterStatus boosterStatus = BoosterManager.inst.GetBoosterStatus(BoosterType);
        Booster currentBooster = BoosterManager.inst.GetBooster(BoosterType);

        // A permanent booster cannot be chosen here, so its Buy button is hidden.
        if (currentBooster != null && currentBooster.UsageType == BoosterUsageTypeDef.PermanantBooster)
        {
            buttonBuy.gameObject.SetActive(false);
        }
        if (boosterStatus != null && boosterStatus.CurrentState == BoosterState.Selected)
        {
            isPressActivateToClosePopup = true;
        }
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        // Close is checked before Buy, so at most one button acts per call; returning true reports
        // the input as handled.
        if (buttonClose != null)
        {
            if (buttonClose.ProcessInput(pressed, hold, released, ray) == true)
            {
                closePopup(false);
                return true;
            }
        }
        if (buttonBuy != null)
        {
            if (buttonBuy.ProcessInput(pressed, hold, released, ray) == true)
            {
                closePopup(true);
                return true;
            }
        }
        return false;
    }

    private void closePopup(bool isBuy)
    {
        // The previous scene is restored before despawn, undoing the scene state set in Start.
        SceneStateManager.SwitchToPreviousScene();
        isPressBuy = isBuy;
        PopupInSceneManager.inst.DespawnPopup(this, false, false);
    }

    private void setupTextToPopup()
    {
        // If any text reference is unassigned, nothing is filled, the sprite included.
        if (titleText == null || bodyText == null || priceText == null)
            return;

        // The same cost is shown for every booster type; only the localisation keys differ between
        // cases.
        int costBooster = BoosterManager.inst.GetCostFromBoosterType(this.BoosterType);

        setupSpriteIcon();

        switch (BoosterType)
        {
            case BoosterTypeDef.Random_Color_Tilebombs:
                titleText.Text = Localization.T("StartBoosterColorTitle");
                bodyText.Text = Localization.T("StartBoosterColorDesc");
                priceText.Text = costBooster.ToString();
                break;
            case BoosterTypeDef.Random_Line_Tilebombs:
                titleText.Text = Localization.T("StartBoosterLineTitle");
                bodyText.Text = Localization.T("StartBoosterLineDesc");
                priceText.Text = costBooster.ToString();
                break;
            case BoosterTypeDef.Random_Surround_Tilebombs:
                titleText.Text = Localization.T("StartBoosterSurroundTitle");
                bodyText.Text = Localization.T("StartBoosterSurroundDesc");
                priceText.Text = costBooster.ToString();
                break;
            case BoosterTypeDef.PlusMaxHeart:
                titleText.Text = Localization.T("PermanantBoosterPlusMaxHeartTitle");
                bodyText.Text = Localization.T("PermanantBoosterPlusMaxHeartDesc");
                priceText.Text = costBooster.ToString();
                break;
            case BoosterTypeDef.GoldIdol:
                titleText.Text = Localization.T("PermanantBoosterGoldIdolTitle");
                bodyText.Text = Localization.T("PermanantBoosterGoldIdolDesc");
                priceText.Text = costBooster.ToString();
                break;
            case BoosterTypeDef.DiamondIdol:
                titleText.Text = Localization.T("PermanantBoosterDiamondIdolTitle");
                bodyText.Text = Localization.T("PermanantBoosterDiamondIdolDesc");
                priceText.Text = costBooster.ToString();
                break;
            case BoosterTypeDef.FastHeartCooldown:
                titleText.Text = Localization.T("PermanantBoosterFastHeartCooldownTitle");
                bodyText.Text = Localization.T("PermanantBoosterFastHeartCooldownDesc");
                priceText.Text = costBooster.ToString();
                break;
        }
    }

    private void setupSpriteIcon()
    {
        // The sprite name is built from the enum name, for example GoldIdol gives
        // "Booster_GoldIdol"; NONE returns before any change.
        string nameSprite = "Booster_" + BoosterType.ToString();
        if (BoosterType == BoosterTypeDef.NONE)
            return;

        if (BoosterSprite != null)
        {
            BoosterSprite.ChangeSprite(nameSprite);
        }
    }

    public override void DespawnPopup()
    {
        base.DespawnPopup();
    
        // Buy from a booster that was already Selected ends with no further change.
        if (isPressBuy == true && isPressActivateToClosePopup == false)
        {
            BoosterManager.inst.SetSelectedStartGameBooster(this.BoosterType);
        }
    }

    public override void Update()
    {
        base.Update();

        CheckSceneStateMessage();
    }

    /// <summary>
    /// Polls messages addressed to the booster-explanation scene once per frame from Update.
    /// </summary>
    private void CheckSceneStateMessage()
    {
        List<MessageData> msgList = SceneStateManager.GetMessageDataListFromDestination((int)MessageData.ENUMSCENE.BoosterExplanationScene);

        if (msgList != null && msgList.Count > 0)
        {
            Utils.LogWarning("BoosterInformationPopup.CheckSceneStateMessage() MSG.Count: " + msgList.Count);

            foreach (MessageData msg in msgList)
            {
                // Only Close events act, and they close without buying; other event types are read
                // and dropped.
                if (msg.EventType == (int)MessageData.EVENTTYPE.Close)
                {
                    Utils.LogWarning("BoosterInformationPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");
                    this.closePopup(false);
                }
            }

            // The queue is cleared after the loop so the same messages are not handled again on
            // the next frame.
            SceneStateManager.ClearMessageDataFromDestination((int)MessageData.ENUMSCENE.BoosterExplanationScene);
        }
    }
}
