/*
 * Special offers presented, accepted or declined, both for virtual items and for in-app purchases;
 * levelId may be left null.
 */
namespace NorneRel.Analytics.Events.Impl {
	public interface IAnalyticsVirtualEconomyEvents {
		void SendVirtualItemSpecialOfferPresentedEvent(string offerId, string screenId, string levelId = null);
		void SendVirtualItemSpecialOfferAcceptedEvent(string offerId, string screenId, string levelId = null);
		void SendVirtualItemSpecialOfferDeclinedEvent(string offerId, string screenId, string levelId = null);
		void SendIapSpecialOfferPresentedEvent(string offerId, string screenId, string levelId = null);
		/// <summary>
		/// timeRemainingInSeconds is -1, the default, when the caller gives no time.
		/// </summary>
		void SendIapSpecialOfferAcceptedEvent(string offerId, int timeRemainingInSeconds = -1);
		void SendIapSpecialOfferDeclinedEvent(string offerId, int timeRemainingInSeconds = -1);
	}
}
