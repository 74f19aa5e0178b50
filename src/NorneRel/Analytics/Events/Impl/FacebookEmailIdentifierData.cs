/*
 * Supplies an email address under the fixed name facebook_email, which SetUserDataIdentity stores
 * as the identifiers.facebook_email user-data key.
 */
using NorneRel.Analytics.Events.Api;

namespace NorneRel.Analytics.Events.Impl {
	// Wrapper for the Facebook Email address
	public class FacebookEmailIdentifierData : IAnalyticsIdentifierData {
		private string email, identifierName = "facebook_email";
		
		public FacebookEmailIdentifierData(string email) {
			this.email = email;
		}
		
		public string GetIdentifierName() {
			return identifierName;
		}
		
		public string GetIdentifierValue() {
			return email;
		}
	}
}
