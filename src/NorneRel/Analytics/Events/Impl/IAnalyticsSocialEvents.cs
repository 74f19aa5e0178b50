/*
 * Social network activity, each event tied to the screen it came from: login, logout, shares,
 * invites sent, messages sent, accepted or declined, and the rate-app prompt being shown, accepted
 * or declined.
 */
namespace NorneRel.Analytics.Events.Impl {
	public interface IAnalyticsSocialEvents {
		/// <summary>
		/// Sets the network name and the user's id on it, for the social events.
		/// </summary>
		void SetSocialInfo(IAnalyticsSocialIdentifierData socialNetworkInfo);
		void SendSocialLoginEvent(string screenId);
		void SendSocialLogoutEvent(string screenId);
		void SendSocialShareEvent(string screenId, string storyId);
		void SendSocialInviteSentEvent(string screenId, int friendInviteSentCount, string levelId = null);
		/// <summary>
		/// messageType and levelId may be left null.
		/// </summary>
		void SendSocialMessageSentEvent(string screenId, string messageId, int messageSentCount, string messageType = null, string levelId = null);
		void SendSocialMessageAcceptedEvent(string screenId, string messageId, string messageType = null);
		void SendSocialMessageDeclinedEvent(string screenId, string messageId, string messageType = null);
		void SendSocialRateAppPresentedEvent(string screenId, string levelId);
		void SendSocialRateAppAcceptedEvent(string screenId);
		void SendSocialRateAppDeclinedEvent(string screenId);
	}
}
