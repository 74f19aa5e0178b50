/*
 * Gates rewarded video ads using config and saved status. InitData loads the ad config and the
 * per-ad status file, adds missing status entries and sets the next daily reset. Each trigger
 * point maps to the first configured ad for it. That ad is ready only when the ad provider has a
 * video, its cooldown has passed, its own daily count and the global daily total are under their
 * limits, and, for non-repeatable ads, the given value has not been used. Triggering records the
 * use and cooldown before the video plays, and OnRecieveReward carries the reward name once the
 * provider's callback reports a reward.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.Events;
using JsonFx.Json;

public class VideoAdsController : MonoBehaviour
{
    #region Data
    private VideoAdControllerData controllerData;
    private VideoAdOverallStatus adStatusData;
    private static VideoAdsController instance;
    /// <summary>
    /// Raised with the reward name from the config, such as the value of VideoAdData.Reward.
    /// </summary>
    public class OnRecieveRewardEvent : UnityEvent<string> { }
    public OnRecieveRewardEvent OnRecieveReward;
    private string activateRewardType = string.Empty;
    /// <summary>
    /// Reward of the most recently activated ad, read by rewardItemCallback; a second activation
    /// before the callback replaces it.
    /// </summary>
    private string rewardType = string.Empty;
    #endregion

    private void Start()
    {
        // The instance is set only in Start, so GetInstance returns null before this component's
        // Start has run.
        instance = this;
    }

    #region Init
    public void InitData()
    {
        adStatusData = new VideoAdOverallStatus();
        // controllerData is the shop config's own instance.
        controllerData = ShopConfigManager.GetInstance().LoadedData.VideoAdControlData;
        string statusData = FileManager.LoadUserFile("VideoAdStatus.xml");
        if (statusData != string.Empty)
        {
            adStatusData = XML.DeserializeObject<VideoAdOverallStatus>(statusData);
        }
        // Status entries are generated for any configured ad that does not have one yet, including
        // ads added to the config after the status file was saved.
        if(controllerData.VideoAdDataList.Any(x => getVideoStatus(x.Name) == null))
        {
            generateDefaultStatusData();
        }

        // Runs after loading so a saved reset time is kept, and a new one is set only when the
        // value is -1.
        initResetTime();
        // The event is created here, so listeners added before InitData are lost.
        OnRecieveReward = new OnRecieveRewardEvent();
    }

    public void InitLoadingData()
    {
        controllerData = ShopConfigManager.GetInstance().LoadedData.VideoAdControlData;
    }
    #endregion

    public static VideoAdsController GetInstance()
    {
        return instance;
    }

    #region Trigger Function
    /// <summary>
    /// Returns true only when the video was actually requested. Each failed check returns false
    /// before any status is changed.
    /// </summary>
    public bool TriggerVideoAds(string triggerPoint, string value)
    {
        Debug.LogWarning("VideoAdsController:TriggerVideoAds TriggerPoint:" + triggerPoint +" Value: "+value);
        if (!FyberAdsManager.Instance.IsRewardVideoAvailable)
        {
            Debug.LogWarning("VideoAdsController:TriggerVideoAds FyberFAIL TriggerPoint:" + triggerPoint + " Value: " + value);
            return false;
        }
        VideoAdData videoAdData = getVideoDataFromTriggerPoint(triggerPoint);
        if (videoAdData == null)
        {
            return false;
        }
        if (!isVideoAdsReady(videoAdData, value))
        {
            return false;
        }
        Debug.LogWarning("VideoAdsController:TriggerVideoAds Finish All Condition Check TriggerPoint:" + triggerPoint + " Value: " + value);
        return activateVideoReward(videoAdData, value);
    }

    /// <summary>
    /// Runs the same checks as TriggerVideoAds without activating anything; the default value "0"
    /// is what non-repeatable ads compare against.
    /// </summary>
    public bool IsVideoAdReady(string triggerPoint,string levelId="0")
    {
        Debug.LogWarning("VideoAdsController:IsVideoAdReady TriggerPoint:" + triggerPoint);
        if (!FyberAdsManager.Instance.IsRewardVideoAvailable)
        {
            return false;
        }
        Debug.LogWarning("VideoAdsController:IsVideoAdReady IsRewardVideoAvailable" );
        VideoAdData videoAdData = getVideoDataFromTriggerPoint(triggerPoint);
        if (videoAdData == null)
        {
            return false;
        }
        Debug.LogWarning("VideoAdsController:IsVideoAdReady data !=NULL" );
        return isVideoAdsReady(videoAdData, levelId);
    }

    #endregion

    #region Reset Function
    public void ResetAllAdsStatus()
    {
        Debug.LogWarning("VideoAdsController:ResetAllAdsStatus!!!!!!!!!!!!!!!");
        foreach (VideoAdStatus status in adStatusData.AdStatusList)
        {
            // DataValue is not cleared here, so a non-repeatable ad stays blocked for a used value
            // across daily resets.
            status.CurrentAdsTriggerTime = 0;
            status.StartTime = -1;
            status.EndTime = -1;
        }
        // The next reset is midnight UTC of the day after the previous reset time: a reset at
        // midnight on the 5th moves to midnight on the 6th, whatever the current time is.
        DateTime date = new DateTime(adStatusData.ResetTime).AddDays(1);
        date = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0, DateTimeKind.Utc);

        Debug.LogWarning("VideoAdsController:ResetAllAdsStatus NewReset Day: " + date.Day + " Month: " + date.Month + " Year: " + date.Year);
        adStatusData.ResetTime = date.Ticks;
    }
    #endregion

    #region Private Function
    private bool isVideoAdsReady(VideoAdData adData, string value)
    {
        // The checks run in order: status exists, cooldown passed, per-ad and global daily limits,
        // then value reuse.
        VideoAdStatus videoAdStatus = getVideoStatus(adData.Name);
        if (videoAdStatus == null)
        {
            return false;
        }
        if (!checkTimeAvaliable(videoAdStatus))
        {
            return false;
        }
        if (isCurrentTriggerTimeExceedLimit(adData, videoAdStatus))
        {
            return false;
        }
        if (!isTriggerValueAvaliable(adData, videoAdStatus, value))
        {
            return false;
        }
        return true;
    }
    #endregion

    #region Unity Function
    void Update()
    {
        // Update does nothing until InitData has created the status.
        if(adStatusData==null)
        {
            return;
        }
        // Each pass past ResetTime advances it by one day. After an absence of several days, the
        // reset repeats on successive frames until ResetTime is ahead of now.
        if (DateTime.UtcNow.Ticks > adStatusData.ResetTime)
        {
            ResetAllAdsStatus();
        }
    }
    #endregion

    #region Self Function
    /// <summary>
    /// Each configured ad without an entry gets a fresh one with no cooldown (-1) and an empty value
    /// list, and the result is saved at once.
    /// </summary>
    private void generateDefaultStatusData()
    {
        foreach (VideoAdData data in controllerData.VideoAdDataList)
        {
            if (getVideoStatus(data.Name) != null)
            {
                continue;
            }
            VideoAdStatus status = new VideoAdStatus();
            status.AdName = data.Name;
            status.CurrentAdsTriggerTime = 0;
            status.DataValue = new List<string>();
            status.StartTime = -1;
            status.EndTime =-1;
            status.IsAvaliable = true;
            adStatusData.AdStatusList.Add(status);
        }
        // Saving here keeps the new entries even if the game ends before a normal save.
        SaveStatusDataWhenQuit();
    }

    private void createDebugData()
    {
        VideoAdData data1 = new VideoAdData();
        data1.Name = "HeartRefill";
        data1.CooldownTime = 6;
        data1.Reward = "1Heart";
        data1.ShowAmountPerday = 2;
        data1.TriggerPoint = "HeartRefillPopup";

        VideoAdData data2 = new VideoAdData();
        data2.Name = "FailPopup";
        data2.CooldownTime = 2;
        data2.Reward = "FiveMoreMove";
        data2.ShowAmountPerday = 4;
        data2.TriggerPoint = "FailConfirmPopup";

        VideoAdData data3 = new VideoAdData();
        data3.Name = "ChapterGate";
        data3.CooldownTime = 0;
        data3.Reward = "MapPiece";
        data3.ShowAmountPerday = 1;
        data3.TriggerPoint = "NewChapterGatePopup";
        data3.IsRepeatable = false;

        controllerData.VideoAdDataList.Add(data1);
        controllerData.VideoAdDataList.Add(data2);
        controllerData.VideoAdDataList.Add(data3);

        FileManager.SaveJson(controllerData, "VideoAdController", false);
    }


    #region GetData
    private VideoAdData getVideoDataFromTriggerPoint(string triggerPoint)
    {
        // Uses the first configured ad with this trigger point, or null when none matches.
        return controllerData.VideoAdDataList.Where(x => x.TriggerPoint == triggerPoint).FirstOrDefault();
    }

    private VideoAdStatus getVideoStatus(string name)
    {
        return adStatusData.AdStatusList.Where(x => x.AdName == name).FirstOrDefault();
    }

    private int getCurrentGlobalTriggerAmount()
    {
        // The total of all ads' counts since the last reset, compared with the global daily limit.
        return adStatusData.AdStatusList.Sum(x => x.CurrentAdsTriggerTime);
    }
    #endregion

    private bool isCurrentTriggerTimeExceedLimit(VideoAdData adData, VideoAdStatus status)
    {
        // With ShowAmountPerday 2, a second use blocks the ad. The global total blocks every ad
        // once the sum of all counts reaches TotalTriggerAmountPerday.
        if (status.CurrentAdsTriggerTime >= adData.ShowAmountPerday
            || getCurrentGlobalTriggerAmount() >= controllerData.TotalTriggerAmountPerday)
        {
            return true;
        }
        return false;
    }

    private bool isTriggerValueAvaliable(VideoAdData adData, VideoAdStatus status, string value)
    {
        if (adData.IsRepeatable)
        {
            return true;
        }
        // For non-repeatable ads, each value, for example a level id, can be rewarded only once.
        if (status.DataValue.Contains(value))
        {
            return false;
        }
        return true;
    }

    #region Time
    private bool checkTimeAvaliable(VideoAdStatus status)
    {
        Debug.LogWarning("VideoAdsController:checkTimeAvaliable StartTime: "+status.StartTime);
        // StartTime -1 means no cooldown is pending. Otherwise the ad is ready only once EndTime
        // is strictly in the past.
        if (status.StartTime != -1)
        {
            long current = DateTime.UtcNow.Ticks;
            if (status.EndTime >= current)
            {
                return false;
            }
        }
        return true;
    }

    private void initResetTime()
    {
        if (adStatusData.ResetTime == -1)
        {
            // The first reset is the next UTC midnight after now.
            DateTime date = DateTime.UtcNow.AddDays(1);
            date = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0, DateTimeKind.Utc);
            adStatusData.ResetTime = date.Ticks;
        }
    }
    #endregion

    private bool activateVideoReward(VideoAdData adData, string value)
    {
        Debug.LogWarning("VideoAdsController:ActivateVideoReward " + adData.Name);
        VideoAdStatus status= getVideoStatus(adData.Name);
        if(status==null)
        {
            Debug.LogWarning("VideoAdsController:ActivateVideoReward status==null");
            return false;
        }
        // The cooldown runs from activation, so with CooldownTime 6 the ad is blocked for six
        // hours even if the video gives no reward.
        status.StartTime = DateTime.UtcNow.Ticks;
        DateTime date = DateTime.UtcNow.AddHours(adData.CooldownTime);
        status.EndTime = date.Ticks;
        status.CurrentAdsTriggerTime += 1;
        if (!adData.IsRepeatable)
        {
            // The value is recorded before the video plays, so it counts as used even when no
            // reward follows.
            status.DataValue.Add(value);
        }
        rewardType = adData.Reward;
        // The reward arrives later through rewardItemCallback.
        FyberAdsManager.Instance.PlayRewardVideo(null, rewardItemCallback);
        StandardEventWrapper.GetInstance().MarketingVideoAdsPresentStart("fyber");
        Debug.LogWarning("VideoAdsController:ActivateVideoReward DONE");
        return true;
    }

    private void rewardItemCallback(bool hasVideoReward)
    {
        Debug.LogWarning("VideoAdsController:rewardItemCallback "+hasVideoReward);
        // Nothing is raised when no reward was activated or when the provider reports no reward.
        if (string.IsNullOrEmpty(rewardType) || !hasVideoReward)
        {
            return;
        }
        Debug.LogWarning("VideoAdsController:rewardItemCallback Reward: " + rewardType);
        OnRecieveReward.Invoke(rewardType);
    }


    public void SaveStatusDataWhenQuit()
    {
        if(adStatusData==null)
        {
            return;
        }
        Debug.LogWarning("AdsPromoManager:SaveStatusDataWhenQuit");

        // The whole status is written, including the reset time and each ad's used values.
        string saveData = XML.SerializeObject(adStatusData);
        FileManager.SaveUserFile("VideoAdStatus.xml", saveData, false);
    }
    #endregion
}
