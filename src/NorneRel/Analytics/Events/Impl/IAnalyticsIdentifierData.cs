namespace NorneRel.Analytics.Events.Impl {
	// A user identifier, sent as "identifiers.<name>" user data
	public interface IAnalyticsIdentifierData {
		string GetIdentifierName();
		string GetIdentifierValue();
	}
}
