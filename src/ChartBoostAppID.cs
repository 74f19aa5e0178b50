/*
 * Holds Chartboost app IDs and app secrets as constants, one release and one debug pair for each
 * of the AMS, iOS and Google Play stores. Because they are const, their values are compiled into
 * any code that reads them.
 */
using UnityEngine;
using ChartboostSDK;

public class ChartBoostAppID
{
	public const string AMS_APPID = "YOUR_CHARTBOOST_AMS_APP_ID";
	public const string AMS_APPID_Debug = "YOUR_CHARTBOOST_AMS_DEBUG_APP_ID";
	public const string IOS_APPID = "YOUR_CHARTBOOST_IOS_APP_ID";
	public const string IOS_APPID_Debug = "YOUR_CHARTBOOST_IOS_APP_ID";	
	public const string GP_APPID = "YOUR_CHARTBOOST_GP_APP_ID";
	public const string GP_APPID_Debug = "YOUR_CHARTBOOST_GP_DEBUG_APP_ID";
	public const string AMS_APPSECRET = "YOUR_CHARTBOOST_AMS_APP_SECRET";
	public const string AMS_APPSECRET_Debug = "YOUR_CHARTBOOST_AMS_DEBUG_APP_SECRET";
	public const string IOS_APPSECRET = "YOUR_CHARTBOOST_IOS_APP_SECRET";
	public const string IOS_APPSECRET_Debug = "YOUR_CHARTBOOST_IOS_APP_SECRET";
	public const string GP_APPSECRET = "YOUR_CHARTBOOST_GP_APP_SECRET";
	public const string GP_APPSECRET_Debug = "YOUR_CHARTBOOST_GP_DEBUG_APP_SECRET";
}
