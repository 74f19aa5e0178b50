/*
 * Sends AppsFlyer tracking calls through static helpers. Init registers the Google Play dev key
 * and then reports the launch, so it has to run before any other call here. The Track methods send
 * their named events only in non-editor, non-debug builds, so nothing reaches AppsFlyer during
 * development. Purchase tracking turns a store product ID into a readable name and a fixed price
 * using two private switch tables that list the same IDs, with and without the "jncs." prefix.
 */
using UnityEngine;
using System;

public class AppsFlyerUtil {
	public const string JNCS_DEVKEY_IOS = "YOUR_APPSFLYER_DEV_KEY";
	public const string JNCS_DEVKEY_GP = "YOUR_APPSFLYER_DEV_KEY";
	private const string JNCS_IOS_APPID = "YOUR_IOS_APP_ID";
	public static void Init()
	{
		Debug.LogWarning("AppsFlyerUtil:Init GP");
		// The key is set before trackAppLaunch so the launch is reported under this key.
		AppsFlyer.setAppsFlyerKey(JNCS_DEVKEY_GP);
		AppsFlyer.trackAppLaunch();
	}
	
	/// <summary>
	/// Builds the event name from "Purchase_Product_" plus the mapped name and sends the mapped
	/// price as text. For "jncs.hard.currency.50" that is "Purchase_Product_50 Gold Pieces" with
	/// "4.99". An unknown ID still sends an event, named just "Purchase_Product_" with price "0".
	/// </summary>
	public static void TrackPurchaseEvent(string packageTitle , string goldAmound)
	{
        Debug.LogWarning("AppsFlyerUtil:TrackPurchaseEvent ID: " + packageTitle);
		if(!Application.isEditor && !Debug.isDebugBuild)
		{
            string productName = convertProductIDToSimpleName (packageTitle);
            Debug.LogWarning("AppsFlyerUtil:TrackPurchaseEvent Name: " + productName);

			float value = getPricefromPriductId(packageTitle);
            Debug.LogWarning("AppsFlyerUtil:TrackPurchaseEvent Price: " + value);

            string price = value.ToString();
			
			AppsFlyer.trackEvent("Purchase_Product_" + productName , price);
		}
	}

	public static void TrackSendMove()
	{
		if(!Application.isEditor && !Debug.isDebugBuild)
		{
			AppsFlyer.trackEvent("SendMove" , String.Empty);
		}
	}

	public static void TrackSendHeart()
	{
		if(!Application.isEditor && !Debug.isDebugBuild)
		{
			AppsFlyer.trackEvent("SendHeart" , String.Empty);
		}
	}

	public static void TrackSendGate()
	{
		if(!Application.isEditor && !Debug.isDebugBuild)
		{
			AppsFlyer.trackEvent("SendGate" , String.Empty);
		}
	}

	public static void TrackRequestGate()
	{
		if(!Application.isEditor && !Debug.isDebugBuild)
		{
			AppsFlyer.trackEvent("RequestGate" , String.Empty);
		}
	}

	public static void TrackRecieveGate()
	{
		if(!Application.isEditor && !Debug.isDebugBuild)
		{
			AppsFlyer.trackEvent("RecieveGate" , String.Empty);
		}
	}

	public static void TrackRequestHeart()
	{
		if(!Application.isEditor && !Debug.isDebugBuild)
		{
			AppsFlyer.trackEvent("RequestHeart" , String.Empty);
		}
	}

	public static void TrackFinishTutorial()
	{
		Debug.LogWarning("AppsFlyerUtil:TrackFinishTutorial");
		if(!Application.isEditor && !Debug.isDebugBuild)
		{
			AppsFlyer.trackEvent("FinishTutorial" , String.Empty);
		}
	}
	
	/// <summary>
	/// Maps the bare and the "jncs."-prefixed form of each product ID to one display name. Any
	/// other ID, including null, matches no case and returns an empty string.
	/// </summary>
	private static string convertProductIDToSimpleName(string productID) {
		string productName = string.Empty;

		switch (productID) {
            case "hard.currency.15":
            case "jncs.hard.currency.15":
				productName = "15 Gold Pieces";
				break;
            case "hard.currency.50":
            case "jncs.hard.currency.50":
				productName = "50 Gold Pieces";
				break;
            case "hard.currency.210":
            case "jncs.hard.currency.210":
				productName = "210 Gold Pieces";
				break;
            case "hard.currency.560":
            case "jncs.hard.currency.560":
				productName = "560 Gold Pieces";
				break;
            case "hard.currency.1200":
            case "jncs.hard.currency.1200":
				productName = "1200 Gold Pieces";
				break;
            case "hard.currency.starter":
            case "jncs.hard.currency.starter":
				productName = "Starter Gold Pack";
				break;
            case "hard.currency.heartbundle":
            case "jncs.hard.currency.heartbundle":
				productName = "Heart Pack";
				break;
		}

		return productName;
	}
		
	/// <summary>
	/// Returns the hard-coded price for the same IDs as convertProductIDToSimpleName, so the two
	/// tables have to change together. Unknown IDs give 0. The starter pack shares the 1.99 price
	/// of the 15-gold pack.
	/// </summary>
	private  static float getPricefromPriductId(string productID) {
		float price = 0.0f;
		switch (productID) {
            case "hard.currency.15":
            case "jncs.hard.currency.15":
				price = 1.99f;
				break;
            case "hard.currency.50":
            case "jncs.hard.currency.50":
				price = 4.99f;
				break;
            case "hard.currency.210":
            case "jncs.hard.currency.210":
				price = 19.99f;
				break;
            case "hard.currency.560":
            case "jncs.hard.currency.560":
				price = 49.99f;
				break;
            case "hard.currency.1200":
            case "jncs.hard.currency.1200":
				price = 99.99f;
				break;
            case "hard.currency.starter":
            case "jncs.hard.currency.starter":
				price = 1.99f;
				break;
            case "hard.currency.heartbundle":
            case "jncs.hard.currency.heartbundle":
				price = 17.99f;
				break;
		}
		
		return price;
	}
}
