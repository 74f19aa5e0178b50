using System.Collections.Generic;

namespace NorneRel.Analytics.Events.Impl {
	// User properties from one provider, sent as "<provider>.<key>" user data
	public interface IAnalyticsUserPropertesData {
		Dictionary<string, object> GetUserPropertiesData();
		string GetUserDataProvider();
	}
}
