using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// The time-limited offers: defined in the app file BundleEventData.json, each started once when
/// its level is reached, running DurationHours, and done when bought or when its end has been
/// shown to the player ("last visit"). Their state is kept in the user file BundleStatus.json.
/// </summary>
public class BundlePackagemanager
{
	private const string BUNDLE_FILE = "BundleEventData.json";
	private const string STATUS_FILE = "BundleStatus";

	public class BundleStatus
	{
		public BundleEventData.BundleType BundlePackageType;
		public long StartTicks;
		public bool IsFinished;
		public bool IsLastVisitDone;
		public bool IsPurchased;
	}

	private static List<BundleEventData> bundles = new List<BundleEventData>();
	private static List<BundleStatus> statuses = new List<BundleStatus>();

	public static void Init()
	{
		string text = FileManager.LoadAppFile(BUNDLE_FILE);
		BundleEventData[] loaded = string.IsNullOrEmpty(text) ? null : JsonReader.Deserialize<BundleEventData[]>(text);
		bundles = loaded == null ? new List<BundleEventData>() : new List<BundleEventData>(loaded);

		string saved = FileManager.LoadUserFile(STATUS_FILE + ".json");
		BundleStatus[] savedStatuses = string.IsNullOrEmpty(saved) ? null : JsonReader.Deserialize<BundleStatus[]>(saved);
		statuses = savedStatuses == null ? new List<BundleStatus>() : new List<BundleStatus>(savedStatuses);
	}

	public static void SaveStatusDataWhenQuit()
	{
		FileManager.SaveJson(statuses.ToArray(), STATUS_FILE, false);
	}

	/// <summary>
	/// The offer that the reaching of this level starts, if it has not started yet.
	/// </summary>
	public static BundleEventData GetExistBundleFromCurrentLevel(int levelId)
	{
		foreach (BundleEventData bundle in bundles)
		{
			if (bundle.StartLevel == levelId && getStatus(bundle.BundlePackageType) == null)
			{
				return bundle;
			}
		}
		return null;
	}

	/// <summary>
	/// The offer of this type unless it is done, or null; the map spawns an offer's popup just before
	/// it starts it.
	/// </summary>
	public static BundleEventData GetExistBundleFromType(BundleEventData.BundleType type)
	{
		BundleStatus status = getStatus(type);
		if (status != null && isDone(status))
		{
			return null;
		}
		return getBundle(type);
	}

	public static void StartBundle(BundleEventData.BundleType type)
	{
		if (getStatus(type) != null || getBundle(type) == null)
		{
			return;
		}
		BundleStatus status = new BundleStatus();
		status.BundlePackageType = type;
		status.StartTicks = DateTime.UtcNow.Ticks;
		statuses.Add(status);
		SaveStatusDataWhenQuit();
	}

	/// <summary>
	/// The time the offer still runs; zero or less once it is over (or was never started).
	/// </summary>
	public static TimeSpan GetTimeDifferentFromStartTime(BundleEventData.BundleType type)
	{
		BundleStatus status = getStatus(type);
		BundleEventData bundle = getBundle(type);
		if (status == null || bundle == null)
		{
			return TimeSpan.Zero;
		}
		DateTime end = new DateTime(status.StartTicks, DateTimeKind.Utc).AddHours(bundle.DurationHours);
		return end - DateTime.UtcNow;
	}

	/// <summary>
	/// Marks an offer whose time is over as finished; when the player is looking at it (isVisit),
	/// its end has now been shown.
	/// </summary>
	public static void CheckTimeAndUpdateStatus(BundleEventData.BundleType type, bool isVisit)
	{
		BundleStatus status = getStatus(type);
		if (status == null || GetTimeDifferentFromStartTime(type).TotalSeconds > 0)
		{
			return;
		}
		status.IsFinished = true;
		if (isVisit)
		{
			status.IsLastVisitDone = true;
		}
	}

	public static bool GetLastVisitIsDoneStatus(BundleEventData.BundleType type)
	{
		BundleStatus status = getStatus(type);
		return status != null && status.IsLastVisitDone;
	}

	/// <summary>
	/// Offers that are over but whose end the player has not seen.
	/// </summary>
	public static List<BundleEventData.BundleType> GetAllFinishEvenBundleWithoutLastVisit()
	{
		List<BundleEventData.BundleType> types = new List<BundleEventData.BundleType>();
		foreach (BundleStatus status in statuses)
		{
			CheckTimeAndUpdateStatus(status.BundlePackageType, false);
			if (status.IsFinished && !isDone(status))
			{
				types.Add(status.BundlePackageType);
			}
		}
		return types;
	}

	/// <summary>
	/// Started offers not done yet.
	/// </summary>
	public static List<BundleEventData.BundleType> GetAllAvaliableBundleInSaveData()
	{
		List<BundleEventData.BundleType> types = new List<BundleEventData.BundleType>();
		foreach (BundleStatus status in statuses)
		{
			if (!isDone(status))
			{
				types.Add(status.BundlePackageType);
			}
		}
		return types;
	}

	public static void PurchaseBundle(BundleEventData.BundleType type)
	{
		BundleStatus status = getStatus(type);
		if (status == null)
		{
			Debug.LogWarning("BundlePackagemanager: " + type + " was never started");
			return;
		}
		status.IsPurchased = true;
		SaveStatusDataWhenQuit();
	}

	private static bool isDone(BundleStatus status)
	{
		return status.IsPurchased || status.IsLastVisitDone;
	}

	private static BundleStatus getStatus(BundleEventData.BundleType type)
	{
		return statuses.Find(s => s.BundlePackageType == type);
	}

	private static BundleEventData getBundle(BundleEventData.BundleType type)
	{
		return bundles.Find(b => b.BundlePackageType == type);
	}
}
