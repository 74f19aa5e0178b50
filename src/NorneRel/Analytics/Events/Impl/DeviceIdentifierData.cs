/*
 * Supplies the device id under the fixed name device_id, which SetUserDataIdentity in the base
 * converter stores as the identifiers.device_id user-data key.
 */
using NorneRel.Analytics.Events.Api;

namespace NorneRel.Analytics.Events.Impl {
	// Wrapper for the deviceId
	public class DeviceIdentifierData : IAnalyticsIdentifierData {
		private string identifierValue, identifierName = "device_id";
		
		public DeviceIdentifierData(string id) {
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
