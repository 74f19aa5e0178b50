/*
 * Holds each localized UI string as a public field whose name is its lookup key and whose
 * initializer is the built-in English text. XML deserialization fills the fields from a language
 * file. GetTextByName reads one field by name through reflection, and XmlTaglocalization does the
 * same for bracketed tags against the loaded Localization.res. Renaming a field therefore changes
 * its key for both lookups and for the XML element it is read from. A field absent from a language
 * file keeps its initializer.
 */
using System.Xml.Serialization;
using System;
using System.Reflection;

public class LocalizationResources {

	#region Module

	/// <summary>
	/// An empty value keeps Localization.Init on the first font in its list; a name selects the
	/// matching font and its size multiplier.
	/// </summary>
	public string FontName = string.Empty;

	public string InfoSandBriefing 			= "Clear all the sand!";
	public string InfoBringDownBriefing 	= "Bring down all the Buckets!";
	/// <summary>
	/// {0} is a slot for the score value, so the text shows the braces literally unless a format
	/// step fills it.
	/// </summary>
	public string InfoMoveScoreBriefing 	= "Reach {0} score!";
	public string InfoTimeScoreBriefing 	= "Reach {0} score!";
	public string InfoOrderBriefing 		= "Fill up the order items!";
	public string InfoBoss		 			= "This is a Boss Level";
	/// <summary>
	/// A longer companion to InfoBoss for the same boss notice.
	/// </summary>
	public string InfoBossDetail		 	= "Feed Boss with the ordered items to complete this level";
	public string InfoBossBriefing 			= "Feed Boss with the ordered items!";

	// Debriefing message for win/lose
	public string DebriefingWin 			= "Level completed, well done!";
	/// <summary>
	/// The counterpart of DebriefingWin above.
	/// </summary>
	public string DebriefingLose 			= "Level failed, you didn't reach the goal";

	// Header Text
	public string Level 	= "Level";
	/// <summary>
	/// Single words used as headers; each language's XML supplies its own.
	/// </summary>
	public string Continue 	= "Continue";
	public string Loading 	= "Loading";
	public string Download  = "Download";
	
	//OPTION SCREEN HEADER
	public string OptionTitle 				= "Options";
	/// <summary>
	/// The options screen has one title per context (generic, welcome screen and MGS), and the quit
	/// labels likewise differ between level select and MGS.
	/// </summary>
	public string OptionTitleOnWelcomeScreen= "Settings";
	public string OptionTitleOnMGS 			= "Pause";
	public string OptionQuitOnLevelSelect 	= "Leave Map";
	public string OptionQuitOnMGS 			= "End Level";
	
	//FAIL CONFIRM SCREEN
	public string FailQuit 					= "You pressed the Quit button";
	/// <summary>
	/// Gives one failure reason per goal type, mirroring the briefing strings at the top.
	/// </summary>
	public string FailShuffle 				= "No more combination possible!";
	public string YouFailed 				= "You Failed";
	public string FailSand 					= "You did not cleared all the sand!";
	public string FailBringDown 			= "You did not bring down all the Buckets!";
	public string FailMoveScore 			= "You did not reach the target score!";
	public string FailTimeScore 			= "You did not reach the target score in time!";
	public string FailOrder 				= "You did not complete the Order!";

	//Ask Send Message
	public string AskMoreMove 				= "Ask More Move!";
	public string AskHeart 					= "Ask You To Send A Heart!";
	public string AskMapPiece				= "Needs Companions to Adventure Forth!";
	/// <summary>
	/// {0} takes a level number here; SendMapPiece below also takes one {0} value.
	/// </summary>
	public string SendMoreMove 				= "Sends Extra Move For Level {0}";
	public string SendHeart 				= "Gave You A Heart!";
	public string SendMapPiece				= "Gave You A Map For {0}";

	/// <summary>
	/// Both Ask titles share the same text, but they remain separate keys, so a language file can
	/// word them differently.
	/// </summary>
	public string AskTicketRequestTitle		= "These friends can help you out!";
	public string AskPassportRequestTitle	= "These friends can help you out!";
	public string SendTicketRequestTitle 	= "Gave a heart to your friend!";
	public string SendPassportRequestTitle 	= "Here is your passport!";
	
	/// <summary>
	/// The numeric suffix is part of each key; a chapter number with no field here gets an empty
	/// string from GetTextByName.
	/// </summary>
	public string Chapter10001				= "Banana Templa";
	public string Chapter10002				= "Angkor Wat";
	public string Chapter10003				= "Dragon Hoard";
	public string Chapter10004				= "Totem Cube Dig";
	public string Chapter10005				= "Shroom Glade";
	public string Chapter10006				= "Hoplites Rally";
	public string Chapter10007				= "Grotan Grove";
	public string Chapter10008				= "Driftwood Deluge";
	
	public string Languages = "Languages";
	public string News = "NEWS";
	
	public string FailBombDetail			= "You let a Time Bomb Explode!";
	public string IntroScore				= "Reach Score";
	/// <summary>
	/// Short lead-in labels, one per goal type.
	/// </summary>
	public string IntroMud					= "Clear all";
	public string IntroOrder				= "Collect all";
	public string IntroBoss					= "Feed Boss with";
	public string IntroDrop				    = "Collect the following items";
	
	public string FirstFacebookTitle2 = "Connect to Facebook!";
	/// <summary>
	/// The \n breaks and leading asterisks produce a three-line list as plain text.
	/// </summary>
	public string FirstFacebookBody2  = "* Play with friends\n* Get free gifts from friends\n* Compete for Highscore";
	

	//New for Cubefortress Fantasy
	public string YourGold = "Your Gold";
	/// <summary>
	/// {0} takes one value.
	/// </summary>
	public string GetMorePercent			= "get {0} more";
	
	public string OutOfMoves				= "Out of moves!";
	/// <summary>
	/// The \n splits the label over two lines; several strings below use the same trick.
	/// </summary>
	public string ContinuePlaying 			= "Continue\nPlaying?";
	/// <summary>
	/// Unlike the FailConfirmation strings further down, the count here is a {0} slot rather than
	/// fixed text.
	/// </summary>
	public string AddMovesForGold 			= "Add +{0} Moves for";
	
	public string RefillHeartsToKeepPlaying = "Refill all hearts to\nkeep playing!";
	public string RefillForGold = "Refill for";
	public string PlusOneHeartIn = "+1 heart in";
	
	public string OutOfHearts = "OUT OF HEARTS!";
	

	public string FillUpHearts 				= "FILL UP HEARTS!";
	public string FacebookLogoutConfirm 	= "Do you really want to\nlog out of Facebook?";
	/// <summary>
	/// Companion warning text to FacebookLogoutConfirm.
	/// </summary>
	public string FacebookLogoutWarning 	= "All progress will be only saved\nlocally and might be lost."; 
	public string UnlockForGold 			= "Unlock for";
	public string SearchForHelp 			= "SEARCH FOR HELP";
	public string AskFriendsForChapterUnlock= "Ask as many friends as you can or get \ninstant access by using Gold Bars!";
	/// <summary>
	/// Together with the next field, this forms one sentence split across two keys.
	/// </summary>
	public string GetHelpFromYourFriendsTo 	= "Get help from your friends to";
	public string ProgressToTheNextChapter 	= "progress to the next chapter.";
	
	public string UnlockTheNewChapter 		= "UNLOCK THE NEW CHAPTER";
	public string ComingSoon 				= "Coming Soon!";
	
	public string ConnectToGetAllUpdates 	= "Connect with us and\nget all the latest updates"; 
	
	public string Invite 					= "Invite";
	public string Friend 					= "Friend";
	public string Welcome 					= "Welcome";
	
	public string CollectAndHelpAll 		= "Select & Help all";
	
	/// <summary>
	/// Text for an empty message list.
	/// </summary>
	public string MessageCenterNoMessage 	= "You have no messages.";
	//New For Fantasy 2	
	
	public string HowToPlay				= "HowToPlay";
	/// <summary>
	/// The value equals the key name, so the key itself is displayed unless the loaded XML supplies
	/// text; many fields below follow this pattern.
	/// </summary>
	public string HowToPlay1			= "HowToPlay1";
	public string HowToPlay2			= "HowToPlay2";
	public string HowToPlay3			= "HowToPlay3";
	public string HowToPlay4			= "HowToPlay4";
	public string HowToPlay5			= "HowToPlay5";
	
	/// <summary>
	/// These six description and title fields share one placeholder value, so all of them show the
	/// same text until a language file replaces them.
	/// </summary>
	public string StartBoosterSurroundDesc= "StartBooster_Desc";
	public string StartBoosterLineDesc= "StartBooster_Desc";
	public string StartBoosterColorDesc= "StartBooster_Desc";
	
	
	public string StartBoosterSurroundTitle = "StartBooster_Desc";
	public string StartBoosterLineTitle = "StartBooster_Desc";
	public string StartBoosterColorTitle = "StartBooster_Desc";
	
	
	/// <summary>
	/// {0} takes one value.
	/// </summary>
	public string GetPermenantBooster = "Get {0}";
	
	
	/// <summary>
	/// Each booster has a Title field and a Desc field with matching middle names.
	/// </summary>
	public string PermanantBoosterPlusMaxHeartTitle = "Heart Bucket";
	public string PermanantBoosterGoldIdolTitle = "Golden Idol";
	public string PermanantBoosterDiamondIdolTitle = "Diamond Idol";
    public string PermanantBoosterFastHeartCooldownTitle = "Heart Cooldown";
    public string PermanantBoosterPlusMaxHeartDesc              = "Gives you 3 extra Heart slot! This will be with you forever!";
    public string PermanantBoosterGoldIdolDesc                  = "Add an extra second when you're dragging the cube around!";
    public string PermanantBoosterDiamondIdolDesc               = "Add another extra second when you're dragging the cube around";
    public string PermanantBoosterFastHeartCooldownDesc         = "Your heart refill much faster! Cut down wait time by 50%!";

    /// <summary>
    /// The action label is a separate key from the notification message.
    /// </summary>
    public string NotificationMessageForLottoResult             = "You have finished the search in Jungle Cubes!";
    public string NotificationActionForLottoResult              = "Play";
    public string NotificationHeartFull                         = "Your heart bar is full! Back to the Jungle!";


    /// <summary>
    /// The numeric suffix is part of each key, as with the chapter fields.
    /// </summary>
    public string Notification2                                 = "The Jungle Adventure awaits!";
    public string Notification24                                = "You're doing great! Keep it up!";
    public string Notification48                                = "Jewels await you! Time to check in!";
    public string Notification72                                = "The Jungle's in danger! Come save the day!";
    public string Notification168                              = "The Jungle Guardians need you! Play Jungle Cubes!";
    public string Thankyou                                      = "Thankyou";

    /// <summary>
    /// The \n breaks spread this text over four lines.
    /// </summary>
    public string BetaGreetingMessage                           = "Thanks for joining\nJungle Cubes Beta.\nFor discussion and suggestion\nplease join the community!";
    public string StartBoosterActivateButton                    = "Activate";
    public string BetaThankyouMessage                           = "BetaThankyouMessage"; 

    public string AdText = "AdText";

    public string Follow = "Follow";
    /// <summary>
    /// {0} takes a day count, and the newline breaks the line just before it.
    /// </summary>
    public string ReengageMoreMove                              = "Has been stuck for \n{0} days! Send help with extra moves!"; //not have this text ui to show as last level
    public string ReengageInvite                                = "Invite your friend to play with a nice Heart!";
    public string ReengageHeart                                 = "Send help by sending a Heart!";
    public string SupportYourFriends                            = "SupportYourFriends";

    public string ComingSoonMessage                             = "ComingSoonMessage";

    //Start Booster Tweek 1.06.3
    public string ShopIntroAdventureText1 = "More Special Boosters\nare available here,\nin the Jungle Store!";
    public string ShopIntroAdventureText2 = "These Special Boosters\npermanently stay with you\nfor the entire adventure!";
    public string ShopIntroAdventureText3 = "Tap on the '?' to see\nwhat each Special Booster\n can do for you!";
    public string ShopIntroFailText = "If you need extra help,\nremember you can\ngrab Special Boosters\nin the Jungle Store!";

    /// <summary>
    /// Each Newbie key pairs a number with a text index; only the combinations declared here
    /// resolve.
    /// </summary>
    public string Newbie2Text1 = "Newbie2Text1";
    public string Newbie2Text2 = "Newbie2Text2";
    public string Newbie2Text3 = "Newbie2Text3";
    public string Newbie2Text4 = "Newbie2Text4";
    public string Newbie2Text5 = "Newbie2Text5";
    public string Newbie1Text1 = "Newbie1Text1";
    public string Newbie1Text2 = "Newbie1Text2";
    public string Newbie3Text1 = "Newbie3Text1";
    public string Newbie3Text2 = "Newbie3Text2";
    public string Newbie5Text1 = "Newbie5Text1";
    public string Newbie4Text1 = "Newbie4Text1";
    public string Newbie4Text2 = "Newbie4Text2";
    public string Newbie13Text1 = "Newbie13Text1";
    public string Newbie13Text2 = "Newbie13Text2";
    public string Newbie13Text3 = "Newbie13Text3";
    public string Newbie13Text4 = "Newbie13Text4";
    public string Newbie15Text1 = "Newbie15Text1";
    public string Newbie15Text2 = "Newbie15Text2";
    public string Newbie15Text3 = "Newbie15Text3";
    public string Newbie66Text1 = "Newbie66Text1";
    public string Newbie66Text2 = "Newbie66Text2";
    public string Newbie66Text3 = "Newbie66Text3";
    public string Newbie66Text4 = "Newbie66Text4";
    /// <summary>
    /// These three build their amounts into the text, so changing an amount means editing every
    /// language file.
    /// </summary>
    public string FailConfirmationMoveType = "Add +5 Moves for";
    public string FailConfirmationTimeType="Add +10 Seconds for";
    public string FailConfirmationBombType="Add +5 to Bomb Timers";
    public string GiveupConfirmnationDetail="GiveupConfirmnationDetail";
    public string FailBoss="FailBoss";
    public string FailConfirmationTitleMoveType="FailConfirmationTitleMoveType";
    public string FailConfirmationTitleTimeType="FailConfirmationTitleTimeType";
    public string FailConfirmationTitleBombType="FailConfirmationTitleTimeType";
    public string AskMoreTime="Ask More Time!";
    public string SendMoreTime="Send Extra Time For Level {0}";
    public string AdsButtonFailConfirmMove="AdsButtonFailConfirmMove";
    public string AdsButtonFailConfirmTime="AdsButtonFailConfirmTime";
    /// <summary>
    /// As in ReengageMoreMove, {0} takes a day count.
    /// </summary>
    public string ReengageMoreTime="Has been stuck for \n{0} days! Send help with extra time!";
	public string GoogleAuthenticateFailedText="Login Failed";
	/// <summary>
	/// The detail line for the GoogleAuthenticateFailedText title.
	/// </summary>
	public string GoogleAuthenticateFailedDetailText="Google Play Services must be installed.";

    //For OfflineLogic
    public string NoConnectText = "Unable to Connect";
    /// <summary>
    /// The detail text for NoConnectText; OK is the shared button label.
    /// </summary>
    public string NoConnectDetailText = "Please check your internet connection and try again.";
    public string OK = "OK";

    #endregion
	
    #region main
	/// <summary>
	/// Looks up a public field by exact, case-sensitive name through reflection. An unknown name
	/// makes GetField return null, and a null name or a null field value also throws. Every such
	/// exception is caught and turned into an empty string, so "OK" gives "OK" and "ok" gives "".
	/// </summary>
	public string GetTextByName(string name) {
		try {
			return this.GetType().GetField(name).GetValue(this).ToString();
		}catch (Exception) {
			return string.Empty;
		}
	}
	
	#endregion
}

/// <summary>
/// Resolves tags such as "[OK]" against the currently loaded Localization.res.
/// </summary>
public static class XmlTaglocalization {
	public static string GetLocalizationTextFromTag(string tagName) {
		string result = string.Empty;
		// Every bracket is removed, not just the outer pair: "[[Level]]" and "[Level]" both become
		// "Level".
		tagName = tagName.Replace("[", string.Empty);
		tagName = tagName.Replace("]", string.Empty);
		
		// With no resources loaded, the result stays empty and nothing is logged.
		if (Localization.res != null) {
			try {
				result = Localization.res.GetType().GetField(tagName).GetValue(Localization.res).ToString();
			} catch {
				
				// An unknown tag or a field holding null is logged here and returns an empty
				// string.
				UnityEngine.Debug.Log("Cannot Find variable:[" + tagName + "] in Localization" );
			}
		}
		return result;
	}
}
