/// <summary>
/// A lazily created singleton that supplies LocalNotificationManager's texts. The interval text
/// looks up the key "Notification" plus the hours, for example 24 gives "Notification24". The
/// heart-full and action texts come from fixed keys through Localization.T, and the title is a
/// fixed string.
/// </summary>
public class TALRORALocalNotificationManager : LocalNotificationManager 
{
	static TALRORALocalNotificationManager instance = null;
	
	public static TALRORALocalNotificationManager GetInstance()
	{
		if(null == instance)
		{
			instance = new TALRORALocalNotificationManager();
		}
		
		return instance;
	}

	protected override string getTextForInterval(int hours)
	{
		string key = "Notification" + hours;
		return Localization.T(key);
	}
	
	protected override string getTextForHeartFull()
	{
		string key = "NotificationHeartFull";
		return Localization.T(key);
	}
	
	protected override string getTextAction()
	{
		string key = "NotificationActionForLottoResult";
		return Localization.T(key);
	}
	
	protected override string getTextTitle()
	{
		return "Jungle Cubes";
	}
}
