/*
 * Carries one Facebook id for two roles. It is an identifier named facebook_id for user data. It
 * is also the social id with network name facebook, which SetSocialInfo stores so that social
 * events get names like pl.social.facebook.login.
 */
using NorneRel.Analytics.Events.Api;

namespace NorneRel.Analytics.Events.Impl {
	// Wrapper for Facebook UID
	public class FacebookIdentifierData: IAnalyticsIdentifierData, IAnalyticsSocialIdentifierData {
		private string socialId, socialNetworkName = "facebook", identifierType = "facebook_id";
		
		public FacebookIdentifierData(string socialId) {
			this.socialId = socialId;
		}

		public string GetIdentifierName() {
			return identifierType;
		}
		
		public string GetIdentifierValue() {
			return socialId;
		}

		public string GetSocialNetworkName() {
			return socialNetworkName;
		}

		public string GetSocialNetworkId() {
			return socialId;
		}
	}
}
