/*
 * Tracks timed promotion popups. The constructor loads saved per-promotion status from
 * AdsPromoStatus.xml. InitLoadingData takes the promotion list from the shop config and builds a
 * status dictionary keyed by name, where saved entries replace fresh defaults. A trigger method
 * picks the first promotion configured for its trigger point, spawns its popup, stamps start and
 * end times and shows its level-select icon; a promotion whose start time is set is not shown
 * again. Queries read remaining time and flags from the same static dictionary, and
 * SaveStatusDataWhenQuit writes the started entries back to the file.
 */
using UnityEngine;
using JsonFx.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

/// <summary>
/// Holds the configured promotion list; the constructor makes it an empty list rather than null, so
/// code that walks it before config loading finds no entries.
/// </summary>
public class PromotionPackage
{
    public List<PromopackageData> PromoDataList;

    public PromotionPackage()
    {
        PromoDataList = new List<PromopackageData>();
    }
}

public class AdsPromoManager
{
    #region ValueData
    /// <summary>
    /// Starts as an empty package and is replaced by the shop config's package in InitLoadingData;
    /// every name and trigger-point lookup reads this list.
    /// </summary>
    public PromotionPackage PromotionData { get; private set; }
    #endregion

    #region Local Data From File
    /// <summary>
    /// Entries read from the status file; updateBundleStatus clears and refills it before each
    /// save, so at save time it holds only started entries.
    /// </summary>
    private static List<PromoPackageStatusData> statusDataToSave;
    /// <summary>
    /// One status entry per configured promotion name: the saved entry when one exists, else a
    /// default with StartTime and EndTime at -1.
    /// </summary>
    private static Dictionary<string, PromoPackageStatusData> startTimeDic;
    #endregion

    #region Instance
    private static AdsPromoManager instance;
    #endregion

    public AdsPromoManager()
    {
        Debug.LogWarning("AdsPromoManager:AdsPromoManager");
        // The static instance is the last constructed manager, which GetInstance returns.
        instance = this;
        PromotionData = new PromotionPackage();

        string data = FileManager.LoadUserFile("AdsPromoStatus.xml");
        statusDataToSave = new List<PromoPackageStatusData>();
        startTimeDic = new Dictionary<string, PromoPackageStatusData>();
        // Empty content means no saved status, and the list stays empty.
        if (data != string.Empty)
        {
            statusDataToSave = XML.DeserializeObject<List<PromoPackageStatusData>>(data);
        }
        // PromotionData is still the empty package here, so the dictionary stays empty until
        // InitLoadingData runs this again.
        setupStartTimeFromFile();
    }

    #region Setup
    public void InitLoadingData()
    {
        PromotionData = ShopConfigManager.GetInstance().LoadedData.PromotionPackageData;
        // Running this again keeps keys already present and reapplies the saved entries to them.
        setupStartTimeFromFile();
    }
    #endregion

    #region Instance Function
    public static AdsPromoManager GetInstance()
    {
        return instance;
    }

    public void TriggerOutofHeart()
    {
        // Only the first promotion with this trigger point is considered; if it has already
        // started, no other promotion for the same point is tried.
        PromopackageData data = getPromoDataFromTriggerPoint(PromopackageData.TRIGGERPOINT_OUTOFHEART);
        if(data==null)
        {
            return;
        }
        if (IsPromoAlreadyActivate(data.Name))
        {
            return;
        }
        AdsPromotionPopup popup=spawnPopupAndGetComponent(data);
        popup.SetupPromoData(data);
        StartPromo(data.Name);

        LevelSelectGUI.GetInstance().ShowPromoIcon(data.Name, true);
        LevelSelectGUI.GetInstance().ActivateNewPromoIcon(data.Name);
    }

    public void TriggerCloseGoldShop()
    {
        // Same flow as TriggerOutofHeart for the gold-shop trigger point, with logging on each
        // early return.
        PromopackageData data = getPromoDataFromTriggerPoint(PromopackageData.TRIGGERPOINT_GOLDSHOP);
        if (data == null)
        {
            Debug.LogWarning("AdsPromoManager:TriggerCloseGoldShop Data==null");
            return;
        }
        if (IsPromoAlreadyActivate(data.Name))
        {
            Debug.LogWarning("AdsPromoManager:TriggerCloseGoldShop PromoAlreadyActivate: "+data.Name);
            return;
        }
        AdsPromotionPopup popup = spawnPopupAndGetComponent(data);
        popup.SetupPromoData(data);
        StartPromo(data.Name);

        LevelSelectGUI.GetInstance().ShowPromoIcon(data.Name, true);
        LevelSelectGUI.GetInstance().ActivateNewPromoIcon(data.Name);
    }

    /// <summary>
    /// A promotion counts as active once StartTime is set, and it stays active after expiry or
    /// purchase because nothing in this class writes -1 back. Unknown names and null entries count
    /// as inactive.
    /// </summary>
    public bool IsPromoAlreadyActivate(string promoName)
    {
        if (!startTimeDic.ContainsKey(promoName))
        {
            return false;
        }
        if (startTimeDic[promoName]==null)
        {
            return false;
        }
        return startTimeDic[promoName].StartTime != -1;
    }

    /// <summary>
    /// Sets StartTime to now and EndTime to now plus TimeLimitInHour, both as UTC ticks; a 24-hour
    /// promotion started at 10:00 UTC ends at 10:00 the next day. A 0-hour limit gives EndTime
    /// equal to StartTime. Names missing from the dictionary are ignored.
    /// </summary>
    public void StartPromo(string promoName)
    {
        if (startTimeDic.ContainsKey(promoName))
        {
            startTimeDic[promoName].StartTime = DateTime.UtcNow.Ticks;
            DateTime date = new DateTime(startTimeDic[promoName].StartTime, DateTimeKind.Utc);
            PromopackageData data=GetExistPromotionDataFromType(promoName);
            date=date.AddHours(data.TimeLimitInHour);
            startTimeDic[promoName].EndTime = date.Ticks;
        }
    }

    /// <summary>
    /// Setting both flags removes the promotion from both list queries below. StartTime is left
    /// unchanged, so IsPromoAlreadyActivate still reports it active.
    /// </summary>
    public void PurchasePromo(string promoName)
    {
        if (startTimeDic.ContainsKey(promoName))
        {
            startTimeDic[promoName].IsEventFinish = true;
            startTimeDic[promoName].IsLastVisitDone = true;
        }
    }

    public bool GetLastVisitIsDoneStatus(string promoName)
    {
        if (startTimeDic.ContainsKey(promoName))
        {
            return startTimeDic[promoName].IsLastVisitDone;
        }
        // Unknown promotions report their last visit as done.
        return true;
    }

    /// <summary>
    /// Returns the time left until EndTime: positive while running, negative after expiry (an end
    /// one hour ago gives -1 h), and zero when the promotion is unknown or not started.
    /// </summary>
    public TimeSpan GetTimeDifferentFromStartTime(string promoName)
    {
        if (startTimeDic.ContainsKey(promoName) && startTimeDic[promoName].StartTime != -1 && startTimeDic[promoName].EndTime != -1)
        {
            DateTime endTime = new DateTime(startTimeDic[promoName].EndTime, DateTimeKind.Utc);
            return endTime.Subtract(DateTime.UtcNow);
        }
        return new TimeSpan(0, 0, 0);
    }

    /// <summary>
    /// Once the remaining time is zero or less, the event is marked finished. The last-visit flag
    /// is set only when asked, so a finished promotion can still appear in
    /// GetAllFinishPromotionWithoutLastVisit until that flag is set.
    /// </summary>
    public void CheckTimeAndUpdateStatus(string promoName,bool isSetLastVisitStatus)
    {
        if (startTimeDic.ContainsKey(promoName) && IsPromoAlreadyActivate(promoName))
        {
            if(GetTimeDifferentFromStartTime(promoName).TotalSeconds<=0)
            {
                startTimeDic[promoName].IsEventFinish = true;
                if(isSetLastVisitStatus)
                {
                    startTimeDic[promoName].IsLastVisitDone = true;
                }
            }
        }
    }

    public List<PromoPackageStatusData> GetAllAvaliableBundleInSaveData()
    {
        List<PromoPackageStatusData> datas = startTimeDic.Values.ToList();
        // Started entries whose last visit is not done, finished or not. The entries are the live
        // dictionary objects, so changes made by callers alter the saved status.
        return datas.Where(b => b.StartTime != -1 && !b.IsLastVisitDone).ToList();
    }

    public List<string> GetAllFinishPromotionWithoutLastVisit()
    {
        List<PromoPackageStatusData> datas = startTimeDic.Values.ToList();
        // Names of started, force-open, finished promotions whose last visit is still pending.
        List<string> data = datas.Where(b => b.StartTime != -1 && !b.IsLastVisitDone && b.IsForceOpen && b.IsEventFinish).Select(s => s.PromotionName).ToList();
        return data;
    }

    public void SaveStatusDataWhenQuit()
    {
        // Both collections are created in the constructor, so this returns early only if they were
        // cleared elsewhere.
        if (startTimeDic == null||statusDataToSave==null)
        {
            return;
        }
        Debug.LogWarning("AdsPromoManager:SaveStatusDataWhenQuit");
        // Entries never started are dropped by updateBundleStatus, so they come back as defaults
        // on the next load.
        updateBundleStatus(startTimeDic.Values.ToList());
        string saveData = XML.SerializeObject(statusDataToSave);
        FileManager.SaveUserFile("AdsPromoStatus.xml", saveData, false);
    }

    public PromopackageData GetExistPromotionDataFromType(string bundleName)
    {
        if (PromotionData == null || PromotionData.PromoDataList == null)
        {
            return null;
        }
        // Returns the first promotion with this name, or null when there is no package, no list or
        // no match.
        return PromotionData.PromoDataList.FirstOrDefault(b => b.Name == bundleName);
    }
    #endregion

    #region Private Function
    private AdsPromotionPopup spawnPopupAndGetComponent(PromopackageData data)
    {
        if (data == null)
        {
            return null;
        }
        Debug.LogWarning("AdsPromoManager:spawnPopupAndGetComponent : " + data.Name);
        // The popup prefab is chosen by the promotion's PopupType string.
        GameObject popupObject= PopupInSceneManager.inst.SpawnPopup(data.PopupType, string.Empty);

        return popupObject.transform.GetComponent<AdsPromotionPopup>();
    }

    private PromotionPackage GetAdsPromoData(string fileName)
    {
        // Reads a JSON file from the app files and deserialises it into a PromotionPackage with
        // JsonFx.
        string value = FileManager.LoadAppFile(fileName);
        JsonReader r = new JsonReader(value);
        PromotionPackage packageData = r.Deserialize<PromotionPackage>();
        Debug.Log("file loaded: " + fileName);
        return packageData;
    }

    private PromopackageData getPromoDataFromTriggerPoint(string triggerPoint)
    {
        Debug.LogWarning("AdsPromoManager:getPromoDataFromTriggerPoint : " + triggerPoint + " PromotionData.PromoDataList Count: " + PromotionData.PromoDataList.Count);
        return PromotionData.PromoDataList.Where(x => x.TriggerPoint == triggerPoint).FirstOrDefault();
    }

    private void setupStartTimeFromFile()
    {
        // First pass: every configured promotion without an entry gets a default built from its
        // config flags.
        foreach (var tempdata in PromotionData.PromoDataList)
        {
            if (!startTimeDic.ContainsKey(tempdata.Name))
            {
                PromoPackageStatusData data = new PromoPackageStatusData();
                data.PromotionName = tempdata.Name;

                // Promotions with no countdown (TimeLimitInHour 0 or less) or shown one time start
                // with their last visit done, so they never enter the pending-visit lists.
                if (!tempdata.EnableCounter || tempdata.IsShowOneTime)
                {
                    data.IsLastVisitDone = true;
                }
                // The status entry's IsForceOpen defaults to true, so only the false case needs
                // copying.
                if (!tempdata.IsForceOpen)
                {
                    data.IsForceOpen = false;
                }

                startTimeDic.Add(tempdata.Name, data);
            }
        }

        // Second pass: saved entries replace defaults only for names still configured. Saved
        // entries for removed promotions are left out of the dictionary and so are not written
        // again.
        foreach (var data in statusDataToSave)
        {
            if (startTimeDic.ContainsKey(data.PromotionName))
            {
                startTimeDic[data.PromotionName] = data;
            }
        }
    }

    private void updateBundleStatus( List<PromoPackageStatusData> currentStatusDatas)
    {
        // The save list is rebuilt from the live entries, which are the same objects loaded from
        // the file.
        statusDataToSave.Clear();
        DateTime current = DateTime.UtcNow;
        foreach (var data in currentStatusDatas)
        {
            if (data.EndTime == -1)
            {
                // An EndTime of -1 means the promotion never started, and it is not saved.
                continue;
            }
            DateTime endDate = new DateTime(data.EndTime, DateTimeKind.Utc);

            PromopackageData promoData = GetExistPromotionDataFromType(data.PromotionName);
            // Marks the event finished when the hours since EndTime reach TimeLimitInHour. With a
            // 24-hour limit, an end 30 hours ago sets the flag and an end 10 hours ago does not.
            if (current.Subtract(endDate).TotalHours >= promoData.TimeLimitInHour)
            {
                data.IsEventFinish = true;
            }
            statusDataToSave.Add(data);
        }

    }
    #endregion

    #region Block

    private void generateDebugData()
    {
        // Builds a client config from ShopConfig.json and two sample promotions, one for each
        // trigger point, and appends the samples to PromotionData.
        ClientConfigData clientdata = new ClientConfigData();
        string data = FileManager.LoadAppFile("ShopConfig.json");
        JsonReader r = new JsonReader(data);
        clientdata.ShopConfig = r.Deserialize<ShopConfigData>();

        PromopackageData data1 = new PromopackageData();
        data1.Name = "TestPromo1";
        data1.ActionType = PromopackageData.COUNTER_ACTION_LINK;
        data1.TimeLimitInHour = 24;
        data1.PopupType = PromopackageData.POPUPTYPE_WITHBUTTON;
        data1.ForceOpen = true;
        data1.ExternalImageURL = "https://assets.example/Test001.png";
        data1.CounterActionSource = "http://www.promo.example/";
        data1.IconType = PromopackageData.ICON_TYPE_GOLD;
        data1.TriggerPoint = PromopackageData.TRIGGERPOINT_GOLDSHOP;
        data1.ButtonText = "Purchase";
        data1.EnableBlackOverlay = true;

        PromopackageData data2 = new PromopackageData();
        data2.Name = "TestPromo2";
        data2.ActionType = PromopackageData.COUNTER_ACTION_LINK;
        data2.TimeLimitInHour = 0;
        data2.PopupType = PromopackageData.POPUPTYPE_WITHOUTBUTTON;
        data2.ForceOpen = false;
        data2.ExternalImageURL = "https://assets.example/Test001.png";
        data2.CounterActionSource = "http://www.promo.example/";
        data2.IconType = PromopackageData.ICON_TYPE_ADS;
        data2.TriggerPoint = PromopackageData.TRIGGERPOINT_OUTOFHEART;
        data2.ButtonText = "Purchase2";
        data2.EnableBlackOverlay = true;

        PromotionData.PromoDataList.Add(data1);
        PromotionData.PromoDataList.Add(data2);
        clientdata.PromotionPackageData = PromotionData;
    }
    #endregion
}

#region DataClass
/// <summary>
/// Saved status for one promotion. StartTime and EndTime hold UTC ticks, and -1 means not started.
/// </summary>
public class PromoPackageStatusData
{
    public string PromotionName;
    public bool IsEventFinish = false;
    public bool IsLastVisitDone = false;
    public long StartTime = -1;
    public long EndTime = -1;
    public bool IsForceOpen = true;
}

public class PromopackageData
{
    //Data
    public const string TRIGGERPOINT_GOLDSHOP = "GoldShop";
    public const string TRIGGERPOINT_OUTOFHEART = "OutOfHeart";

    public const string POPUPTYPE_WITHBUTTON = "PromoPopupWithButton";
    public const string POPUPTYPE_WITHOUTBUTTON = "PromoPopupWithoutButton";

    public const string COUNTER_ACTION_LINK = "LinkURL";
    public const string COUNTER_ACTION_PURCHASE = "Purchase";

    public const string ICON_TYPE_GOLD = "GoldIcon";
    public const string ICON_TYPE_BOOSTER = "BoosterIcon";
    public const string ICON_TYPE_ADS = "AdsIcon";

    public string Name;
    public float TimeLimitInHour;
    public bool ForceOpen;
    public string ExternalImageURL;
    public string ActionType;
    public string CounterActionSource;
    public string TriggerPoint;
    public bool EnableBlackOverlay;
    public string PopupType;
    public string IconType;
    public string ButtonText;

    /// <summary>
    /// A countdown exists only for a positive limit: 24 gives true, while 0 or -1 give false.
    /// </summary>
    public bool EnableCounter
    {
        get
        {
            return TimeLimitInHour>0;
        }
    }

    /// <summary>
    /// A 0-hour limit forces false regardless of ForceOpen; any other value, negative included,
    /// passes ForceOpen through.
    /// </summary>
    public bool IsForceOpen
    {
        get
        {
            if(TimeLimitInHour==0)
            {
                return false;
            }
            return ForceOpen;
        }
    }

    public bool IsShowOneTime
    {
        get
        {
            return TimeLimitInHour == 0;
        }
    }

}
#endregion
