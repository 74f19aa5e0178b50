/*
 * Forwards game events to an analytics helper, tagging most of them with the current scene ID. The
 * constructor publishes itself as the static instance, initializes the helper with the game prefix
 * and adds a converter plugin. It then sets the backend user ID and records the install referrer
 * from stored attribution data. Setting SceneID closes the previous screen view and opens the next
 * one. Login takes two steps: SetSocialInfo starts a Facebook user property query, and
 * fbPropertiesResult records age, identity and gender on success and then sends the login event.
 * The other methods each send one event, or one per message ID, and log a warning line.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using JsonFx.Json;
using NorneRel.Analytics.Events.Api;
using Facebook;

public class StandardEventWrapper 
{   

    private const string SOCIAL_NETWORK_TYPE = "facebook";
    private const string TOTAL_SPENT_KEY = "TotalMoneySpent";
    /// <summary>
    /// Set by the constructor, so GetInstance returns the most recently constructed wrapper, or
    /// null before the first one exists.
    /// </summary>
    private static StandardEventWrapper instance;
    /// <summary>
    /// Created in SetSocialInfo and read again in fbPropertiesResult, so the identity sent with the
    /// properties comes from the latest login request.
    /// </summary>
    private NorneRel.Analytics.Events.Impl.FacebookIdentifierData identifierData;
    /// <summary>
    /// An empty value tells the SceneID setter that no screen view is open yet.
    /// </summary>
    private string sceneID = string.Empty;

    public StandardEventWrapper() 
    {
        instance = this;

        NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().Init(Main.GAME_PREFIX);
        NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().AddPlugin(
        new SwrvePluginConverter(SwrvePluginHelper.GetInstance().GetSwrveWrapper()));
        NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().SetId(PPLSDK.BackendHandler.GetUserID());
        setAppFlyersData();
    }

    public string SceneID
    {
        get
        {
            return this.sceneID;
        }
        set
        {
            // The first assignment only starts a view; later ones finish the old view first.
            // Setting the same ID again finishes and restarts its view.
            if (this.sceneID != string.Empty)
            {
                this.FinishScreenView(this.sceneID);
            }
            // StartScreenView and FinishScreenView read this field. Finish therefore runs while it
            // still holds the old ID, and Start runs after it holds the new one.
            this.sceneID = value;
            this.StartScreenView(this.sceneID);
        }
    }

    private void setAppFlyersData()
    {
        Debug.LogWarning("StandardEventWrapper:setAppFlyersData Start");
        string appFlyersDataString = PersistentStorage.GetString("AppsFlyerConversionData");
        // When the stored string does not deserialize to a dictionary, the as-cast gives null and
        // the organic branch runs.
        Dictionary<string, object> appsFlyerData = JsonReader.Deserialize(appFlyersDataString) as Dictionary<string, object>;
        UserData pUserData = new UserData();

        // A non-organic referrer needs all three conditions: af_status equal to "Non-Organic", and
        // both campaign and media_source present. For example, af_status "Organic" or a missing
        // campaign key goes to the organic call.
        if (appsFlyerData != null && appsFlyerData.ContainsKey("af_status") &&
            appsFlyerData["af_status"].Equals("Non-Organic") &&
            appsFlyerData.ContainsKey("campaign") &&
            appsFlyerData.ContainsKey("media_source"))
        {
            Debug.LogWarning("StandardEventWrapper:setAppFlyersData media_source: " + appsFlyerData["media_source"]);
            Debug.LogWarning("StandardEventWrapper:setAppFlyersData campaign: " + appsFlyerData["campaign"]);
            NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().UserData.SetUserDataReferrerId(appsFlyerData["media_source"].ToString(), appsFlyerData["campaign"].ToString());
        }
        else
        {
            Debug.LogWarning("StandardEventWrapper:setAppFlyersData SetUserDataReferrerIdOrganic");
            NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().UserData.SetUserDataReferrerIdOrganic();
        }
    }

    public void SetSocialInfo()
    {
        // The identifier is built before the query starts because the reply handler reads it.
        // Social info is set right away, without waiting for the Facebook reply.
        this.identifierData = new NorneRel.Analytics.Events.Impl.FacebookIdentifierData(PPLSDK.SocialUserId);
        FB.API(NorneRel.Analytics.Events.Impl.FacebookUserProperties.GetAPIUserPropertyQuery(), Facebook.HttpMethod.GET, fbPropertiesResult, null);
        NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().Social.SetSocialInfo(this.identifierData);
        Debug.LogWarning("StandardEventWrapper:SetSocialInfo");
    }

    void fbPropertiesResult(FBResult result)
    {
        // On an error reply nothing is recorded and no login event is sent; only the final log
        // line runs.
        if (result.Error == null)
        {
            NorneRel.Analytics.Events.Impl.FacebookUserProperties fbProperties = new NorneRel.Analytics.Events.Impl.FacebookUserProperties(result.Text);
            NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().UserData.SetUserPropertiesData(fbProperties);
            foreach (KeyValuePair<string, object> data in fbProperties.GetUserPropertiesData())
            {
                Debug.LogWarning("StandardEventWrapper:fbPropertiesResult Key[" + data.Key + "] : " + data.Value);
            }
            // The age is sent only for a "birthday" key in "yyyy-MM-dd" form. Without one,
            // identity, gender and the login event are still sent.
            object birthday;
            DateTime dateTime;
            // Both checks must pass. A missing key, or a value not in the exact form such as a
            // year alone, skips age but nothing else.
            if (fbProperties.GetUserPropertiesData().TryGetValue("birthday", out birthday)
                && DateTime.TryParseExact(birthday.ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
            {
                Debug.LogWarning("StandardEventWrapper:fbPropertiesResult Birth Date (d/m/y) :" + dateTime.ToString("dd/MM//yyyy"));
                Debug.LogWarning("StandardEventWrapper:fbPropertiesResult Current Year :" + DateTime.Now.Year);
                TimeSpan timeSpan = DateTime.Now.Subtract(dateTime);
                // Counts whole years of 365.25 days, rounded down: 7305 days since birth gives
                // 20.0 and age 20, while 7300 days gives about 19.99 and age 19.
                double age = System.Math.Floor(timeSpan.TotalDays / 365.25);
                Debug.LogWarning("StandardEventWrapper:fbPropertiesResult Age :" + age);
                NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().UserData.SetUserAge((int)age);
            }
            NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().UserData.SetUserDataIdentity(this.identifierData);
            NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().UserData.SetUserGender(fbProperties.GetGender());
            // Sent last, after identity and gender, and tagged with whatever scene is current when
            // the reply arrives.
            NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().Social.SendSocialLoginEvent(this.SceneID);
            Debug.LogWarning("StandardEventWrapper:fbPropertiesResult Get FB Profile");

        }
        Debug.LogWarning("StandardEventWrapper:fbPropertiesResult");
    }

    public static StandardEventWrapper GetInstance()
    {
        return instance;
    }

    public void SetFurthestLevel()
    {
        Debug.LogWarning("StandardEventWrapper:SetFurthestLevel : " + this.SceneID);
        // Reports the last unlocked node ID from the progress controller as the current level;
        // SceneID appears only in the log line.
        NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().UserData.SetUserCurrentLevel(UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false));
    }

    public void LoginEvent()
    {
        // Only starts the Facebook query. The login event itself comes later from
        // fbPropertiesResult, and only after a successful reply.
        this.SetSocialInfo();
        Debug.LogWarning("StandardEventWrapper:LoginEvent : " + this.SceneID);
    }

    public void LogoutEvent()
    {
        // Logout is sent at once with the current scene, unlike login, which waits for the
        // Facebook reply.
        NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().Social.SendSocialLogoutEvent(this.SceneID);
        Debug.LogWarning("StandardEventWrapper:LogoutEvent : " + this.SceneID);
    }

    public void FacebookShare(string story)
    {
        NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().Social.SendSocialShareEvent(this.SceneID, story);
        Debug.LogWarning("StandardEventWrapper:FacebookShare : " + this.SceneID + " Story : " + story);
    }

    public void SendInvite(int friendInviteCount, string levelID="")
    {
        // Only the empty string, the default, picks the overload without a level. Any other value,
        // null included, is passed on as levelID.
        if (levelID == string.Empty)
        {
            NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().Social.SendSocialInviteSentEvent(this.SceneID, friendInviteCount);
        }
        else
        {
            NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().Social.SendSocialInviteSentEvent(this.SceneID, friendInviteCount, levelID);
        }
        Debug.LogWarning("StandardEventWrapper:friendInviteCount : " + this.SceneID + " LevelID : " + levelID);
    }

    public void SendMessage(string[] messageIdList, string type)
    {
        // A null array throws here on Length before any event is sent.
        Debug.LogWarning("StandardEventWrapper:SendMessage SceneID: " + this.SceneID + " MessageIdList Count: " + messageIdList.Length);
        foreach (string messageId in messageIdList)
        {
            // One event per message ID, each with a count of 1, tagged with the social user ID
            // rather than the scene.
            NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().Social.SendSocialMessageSentEvent(PPLSDK.SocialUserId, messageId, 1, type);
        }
    }

    public void AcceptMessages(string[] messageIdList, string type)
    {
        Debug.LogWarning("StandardEventWrapper:AcceptMessages SceneID: " + this.SceneID + " MessageIdList Count: " + messageIdList.Length);
        foreach (string messageId in messageIdList)
        {
            // One accepted event per message ID, tagged with the social user ID and the given
            // type.
            NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().Social.SendSocialMessageAcceptedEvent(PPLSDK.SocialUserId, messageId, type);
        }
    }

    public void RateAppPresnet(string levelID)
    {
        NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().Social.SendSocialRateAppPresentedEvent(this.SceneID, levelID);
        Debug.LogWarning("StandardEventWrapper:RateAppPresnet : " + this.SceneID + " LevelID : " + levelID);
    }

    public void RateUsAccept()
    {
        NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().Social.SendSocialRateAppAcceptedEvent(this.SceneID);
        Debug.LogWarning("StandardEventWrapper:RateUsAccept : " + this.SceneID);
    }

    public void RateUsDecline()
    {
        NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().Social.SendSocialRateAppDeclinedEvent(this.SceneID);
        Debug.LogWarning("StandardEventWrapper:RateUsDecline : " + this.SceneID);
    }

    public void TutorialStart(string tutorialID)
    {
        NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().Tutorial.StartTutorialEvent(tutorialID);
        Debug.LogWarning("StandardEventWrapper:TutorialStart : " + this.SceneID + " TutorialID : " + tutorialID);
    }

    public void TutorialComplete(string tutorialID)
    {
        NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().Tutorial.CompleteTutorialEvent(tutorialID);
        Debug.LogWarning("StandardEventWrapper:TutorialComplete : " + this.SceneID + " TutorialID : " + tutorialID);
    }

    public void TutorialSkip(string tutorialID)
    {
        NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().Tutorial.SkipTutorialEvent(tutorialID);
        Debug.LogWarning("StandardEventWrapper:TutorialSkip : " + this.SceneID + " TutorialID : " + tutorialID);
    }

    public void SpecialOfferPresent(string offerId)
    {
        // The presented event carries the scene ID, while accept and decline below carry the
        // remaining time instead.
        NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().VirtualEconomy.SendIapSpecialOfferPresentedEvent(offerId, this.SceneID);
        Debug.LogWarning("StandardEventWrapper:SpecialOfferPresent : " + this.SceneID + " OfferID : " + offerId);
    }

    public void SpecialOfferAccept(string offerId, int timeRemain)
    {
        NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().VirtualEconomy.SendIapSpecialOfferAcceptedEvent(offerId, timeRemain);
        Debug.LogWarning("StandardEventWrapper:SpecialOfferAccept : " + this.SceneID + " Time Remain : " + timeRemain);
    }

    public void SpecialOfferDecline(string offerId,int timeRemain)
    {
        NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().VirtualEconomy.SendIapSpecialOfferDeclinedEvent(offerId, timeRemain);
        Debug.LogWarning("StandardEventWrapper:SpecialOfferDecline : " + this.SceneID + " Time Remain : " + timeRemain);
    }

    public void SpeciaVirtuallOfferPresent(string offerId)
    {
        // All three virtual item offer events carry the scene ID, unlike the IAP accept and
        // decline events.
        NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().VirtualEconomy.SendVirtualItemSpecialOfferPresentedEvent(offerId, this.SceneID);
        Debug.LogWarning("StandardEventWrapper:SpeciaVirtuallOfferPresent : " + this.SceneID + " OfferID : " + offerId);
    }

    public void SpecialVirtualOfferAccept(string offerId)
    {
        NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().VirtualEconomy.SendVirtualItemSpecialOfferAcceptedEvent(offerId, this.SceneID);
        Debug.LogWarning("StandardEventWrapper:SpecialVirtualOfferAccept : " + this.SceneID + " OfferID : " + offerId);
    }

    public void SpecialVirtualOfferDecline(string offerId)
    {
        NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().VirtualEconomy.SendVirtualItemSpecialOfferDeclinedEvent(offerId, this.SceneID);
        Debug.LogWarning("StandardEventWrapper:SpecialVirtualOfferDecline : " + this.SceneID + " OfferID : " + offerId);
    }

    public void MarketingStaticAdsPresentStart(string networkID)
    {
        // Static and video ads differ only in the "graphic" or "video" type tag; completion below
        // carries just the network ID.
        NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().Marketing.StartMarketingAdEvent(networkID, "graphic");
        Debug.LogWarning("StandardEventWrapper:MarketingStaticAdsPresentStart : " + this.SceneID + " NetworkID : " + networkID);
    }

    public void MarketingVideoAdsPresentStart(string networkID)
    {
        NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().Marketing.StartMarketingAdEvent(networkID, "video");
        Debug.LogWarning("StandardEventWrapper:MarketingVideoAdsPresentStart : " + this.SceneID + " NetworkID : " + networkID);
    }

    public void MarketingAdsPresentComplete(string networkID)
    {
        NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().Marketing.CompleteMarketingAdEvent(networkID);
        Debug.LogWarning("StandardEventWrapper:MarketingAdsPresentComplete : " + this.SceneID + " NetworkID : " + networkID);
    }

    public void StartScreenView(string screenID)
    {
        // Uses the field that the SceneID setter has already updated, so the view is started for
        // the new scene.
        NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().Interaction.StartScreenViewEvent(this.sceneID);
        Debug.LogWarning("StandardEventWrapper:StartScreenView : " + this.SceneID);
    }

    public void FinishScreenView(string screenID)
    {
        // The setter calls this before reassigning the field, so the finished view is the scene
        // being left.
        NorneRel.Analytics.Events.Impl.AnalyticsGenericEventHelper.GetInstance().Interaction.FinishScreenViewEvent(this.sceneID);
        Debug.LogWarning("StandardEventWrapper:FinishScreenView : " + this.SceneID);
    }
}
