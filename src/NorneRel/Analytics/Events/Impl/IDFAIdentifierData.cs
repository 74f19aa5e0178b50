/*
 * Supplies the IDFA value under the fixed name idfa, which SetUserDataIdentity turns into the
 * identifiers.idfa user-data key.
 */
using NorneRel.Analytics.Events.Api;

namespace NorneRel.Analytics.Events.Impl
{
	// Wrapper for the Apple IDFA
	public class IDFAIdentifierData : IAnalyticsIdentifierData
	{
		private string identifierValue, identifierName = "idfa";
		
		public IDFAIdentifierData(string id) {
			this.identifierValue = id;
		}
		
		public string GetIdentifierName() {
			return identifierName;
		}
		
		public string GetIdentifierValue() {
			return identifierValue;
		}

	}
}
