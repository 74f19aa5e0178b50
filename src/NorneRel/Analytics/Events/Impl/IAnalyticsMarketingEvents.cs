/*
 * Ad views, started and completed per ad network id, and accepted push notifications; the
 * publisher id and push text may be left null.
 */
namespace NorneRel.Analytics.Events.Impl {
	public interface IAnalyticsMarketingEvents {
		void StartMarketingAdEvent(string networkId, string adType, string publisherId = null);
		void CompleteMarketingAdEvent(string networkId);
		void SendMarketingPushNotificationAcceptedEvent(string pushId, string pushText = null);
	}
}
