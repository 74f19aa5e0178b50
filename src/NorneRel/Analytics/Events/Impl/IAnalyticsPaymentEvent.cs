/*
 * Reports one in-app purchase, described by a PurchaseEventData.
 */
using NorneRel.Analytics.Events.Api;

namespace NorneRel.Analytics.Events.Impl {
	public interface IAnalyticsPaymentEvent {
		void IapEvent(PurchaseEventData purchaseEventData);
	}
}
