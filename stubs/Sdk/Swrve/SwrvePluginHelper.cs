// Stand-in for the Swrve plugin helper: keeps every event, user update and purchase it is sent, to be read back; serves the user resources of Swrve/UserResources.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using NorneRel.Analytics.Events.Impl;
using Newtonsoft.Json;
using Swrve.IAP;
using UnityEngine;

public class SwrvePluginHelper : ISwrveWrapper
{
    private static SwrvePluginHelper inst;

    public static SwrvePluginHelper GetInstance()
    {
        if (inst == null)
        {
            inst = new SwrvePluginHelper();
        }
        return inst;
    }

    // Raised when Swrve has the user resources: on the frame after Init.
    public event Action OnResourcesUpdate;
    // resource id -> its attributes
    private Dictionary<string, Dictionary<string, string>> resources = new Dictionary<string, Dictionary<string, string>>();

    public string UserId;
    public List<KeyValuePair<string, Dictionary<string, string>>> Events = new List<KeyValuePair<string, Dictionary<string, string>>>();
    public Dictionary<string, string> UserAttributes = new Dictionary<string, string>();
    // One line a purchase: "<store> <product> <price> <currency> <reward currency> <amount>".
    public List<string> Purchases = new List<string>();

    public void Init(int appId, string apiKey, string appVersion, object config)
    {
        Debug.Log("[Swrve] Init " + appId + " version " + appVersion);
        string file = Path.Combine(AppContext.BaseDirectory, "Swrve", "UserResources.json");
        resources = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file));
        Engine.FrameStarted += resourcesArrived;
    }

    private void resourcesArrived()
    {
        Engine.FrameStarted -= resourcesArrived;
        Debug.Log("[Swrve] " + resources.Count + " user resources");
        try
        {
            if (OnResourcesUpdate != null)
                OnResourcesUpdate();
        }
        catch (Exception e)
        {
            // The plugin calls listeners from its own update: an exception is logged, not thrown on.
            Debug.LogError(e.ToString());
        }
    }

    public Dictionary<string, string> GetResourceAttributes(string resourceId)
    {
        Dictionary<string, string> attributes;
        if (!resources.TryGetValue(resourceId, out attributes))
            return new Dictionary<string, string>();
        return new Dictionary<string, string>(attributes);
    }

    public void SendEvent(string name)
    {
        NamedEvents(name, new Dictionary<string, string>());
    }

    public void SendEventWithPayload(string name, Dictionary<string, string> payload)
    {
        NamedEvents(name, payload);
    }

    public ISwrveWrapper GetSwrveWrapper()
    {
        return this;
    }

    public void ChangeUserId(string userId)
    {
        UserId = userId;
    }

    public void NamedEvents(string name, Dictionary<string, string> payload)
    {
        Debug.Log("[Swrve] event " + name);
        Events.Add(new KeyValuePair<string, Dictionary<string, string>>(name, new Dictionary<string, string>(payload)));
    }

    public void UserUpdate(Dictionary<string, string> attributes)
    {
        foreach (KeyValuePair<string, string> attribute in attributes)
        {
            UserAttributes[attribute.Key] = attribute.Value;
        }
    }

    public void IapApplePurchase(string productId, double productPrice, string currency, IapRewards rewards, IapReceipt receipt, string transactionId)
    {
        // The receipt and transaction id are ignored; only the fields written to Purchases are
        // kept.
        RecordPurchase("apple", productId, productPrice, currency, rewards);
    }

    public void IapGooglePurchase(string productId, double productPrice, string currency, IapRewards rewards, string purchaseData, string dataSignature)
    {
        // The purchase data and signature are ignored here, as with the other purchase kinds.
        RecordPurchase("google", productId, productPrice, currency, rewards);
    }

    public void IapPurchase(string productId, double productPrice, string currency, IapRewards rewards)
    {
        RecordPurchase("other", productId, productPrice, currency, rewards);
    }

    private void RecordPurchase(string store, string productId, double productPrice, string currency, IapRewards rewards)
    {
        Purchases.Add(string.Join(" ", new string[] { store, productId, productPrice.ToString(CultureInfo.InvariantCulture), currency, rewards.ToString() }));
    }
}
