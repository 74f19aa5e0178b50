using NorneRel.Analytics.Events.Api;
namespace NorneRel.Analytics.Events.Impl {
	// Wrapper for Ixrarex Id
	public class IxrarexIdentifierData : IAnalyticsIdentifierData {
		/// <summary>
		/// The name is fixed and becomes the "identifiers.ixrarex_id" user-data key.
		/// </summary>
		private string identifierValue, identifierName = "ixrarex_id";
		
		public IxrarexIdentifierData(string id) {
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
