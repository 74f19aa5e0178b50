/*
 * Creates the named Chartboost locations once, when the class is first used, so the controller
 * caches and shows interstitials, More Apps and the heart refill video against the same location
 * objects.
 */
using UnityEngine;
using ChartboostSDK;

public sealed class JNCCBLocation
{
	public static readonly CBLocation IngamePauseScreen = CBLocation.locationFromName("CB_PauseScreen_TALRORA_Android3");
	public static readonly CBLocation FailConclusion = CBLocation.locationFromName("CB_Pub1_TALRORA_Android3");
	public static readonly CBLocation QuiteGame = CBLocation.locationFromName("CB_Pub2_TALRORA_Android3");
	public static readonly CBLocation MoreApp = CBLocation.locationFromName("CB_MoreApps_TALRORA_Android3");
	public static readonly CBLocation MoreAppDebug = CBLocation.locationFromName("CB_MoreApps_Debug_TALRORA_Android3");
	public static readonly CBLocation HeartRefillVideo = CBLocation.locationFromName("CB_HeartRefill_Video_TALRORA_Android3");
}
