using NorneRel.Analytics.Events.Api;

namespace NorneRel.Analytics.Events.Impl {
	// The calls every analytics plugin takes: the user id, custom events and user data
	public interface IAnalyticsPlugin {
		void SetId(string userId);
		void SendCustomEvent(CustomEventData eventData);
		void UpdateUserData(UserData userData);
	}
}
