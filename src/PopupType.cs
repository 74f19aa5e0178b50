/*
 * Maps the string names that popups are spawned by to the class that builds each one. ClassOf
 * looks a name up in the rename table, falling back to the name itself, then resolves that class
 * in the assembly holding PopupType. Any name whose class cannot be resolved there, or does not
 * derive from BasePopup, yields MessagePopup.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The names popups are spawned by. A popup is built from the class of its name; the table holds
/// the names whose class is called otherwise.
/// </summary>
public class PopupType
{
	/// <summary>
	/// Each value equals its constant's name, and ClassOf matches it case-sensitively, so
	/// "LastLevelPopUp" and "LastLevelPopup" are different names.
	/// </summary>
	public const string HeartRefillPopup = "HeartRefillPopup";
	public const string GoldShopPopup = "GoldShopPopup";
	public const string BriefPopup = "BriefPopup";
	public const string BuyGoldRewardPopup = "BuyGoldRewardPopup";
	public const string BuyGoldReconnectPopup = "BuyGoldReconnectPopup";
	public const string FakeShopPopup = "FakeShopPopup";
	public const string FailPopup = "FailPopup";
	public const string LogoutPopup = "LogoutPopup";
	public const string MessageCenterPopup = "MessageCenterPopup";
	public const string OptionPopup = "OptionPopup";
	public const string WinPopup = "WinPopup";
	public const string AssetBundleWarningPopup = "AssetBundleWarningPopup";
	public const string WorldTransitionPopup = "WorldTransitionPopup";
	public const string ComingSoonPopup = "ComingSoonPopup";
	public const string LastLevelPopUp = "LastLevelPopUp";
	public const string FreeGoldPrizePopup = "FreeGoldPrizePopup";
	public const string ChapterGatePopup = "ChapterGatePopup";
	public const string BoosterChestPopup = "BoosterChestPopup";
	public const string FirstFacebookPromptPopup = "FirstFacebookPromptPopup";
	public const string RateUsPopup = "RateUsPopup";
	public const string AdventIntroInAdventurePopup = "AdventIntroInAdventurePopup";
	public const string SocialReengagementPopup = "SocialReengagementPopup";
	public const string DebugPopup = "DebugPopup";
	public const string HowToPlayPopup = "HowToPlayPopup";
	public const string ShopPopup = "ShopPopup";
	public const string GiveupConfirmPopup = "GiveupConfirmPopup";
	public const string BoosterInformationPopUp = "BoosterInformationPopUp";
	public const string ShopConfirmPopup = "ShopConfirmPopup";

	/// <summary>
	/// Keys must all differ: a duplicate key throws while the type initialises. The two promotion
	/// names share AdsPromotionPopup.
	/// </summary>
	private static readonly Dictionary<string, string> classNames = new Dictionary<string, string>
	{
		{ GoldShopPopup, "GoldStorePopup" },
		{ FakeShopPopup, "BuyFreeGoldPopup" },
		{ FailPopup, "SummaryFailPopup" },
		{ WinPopup, "SummaryWinPopup" },
		{ OptionPopup, "OptionInGamePopup" },
		{ LastLevelPopUp, "CrossPromotePopup" },
		{ BoosterInformationPopUp, "BoosterInformationPopup" },
		{ PromopackageData.POPUPTYPE_WITHBUTTON, "AdsPromotionPopup" },
		{ PromopackageData.POPUPTYPE_WITHOUTBUTTON, "AdsPromotionPopup" }
	};

	/// <summary>
	/// The popup class for a name; a name with no class of its own (RateUsPopup, DebugPopup ...)
	/// gets a MessagePopup.
	/// </summary>
	public static Type ClassOf(string popupName)
	{
		string className;
		// A null name throws here, since the dictionary rejects null keys.
		if (!classNames.TryGetValue(popupName, out className))
		{
			className = popupName;
		}
		// GetType needs the full type name, so a class inside a namespace is not found and ends as
		// MessagePopup. For example, FailPopup resolves to SummaryFailPopup.
		Type type = typeof(PopupType).Assembly.GetType(className);
		// BasePopup itself passes this check, as does any subclass.
		if (type == null || !typeof(BasePopup).IsAssignableFrom(type))
		{
			return typeof(MessagePopup);
		}
		return type;
	}
}
