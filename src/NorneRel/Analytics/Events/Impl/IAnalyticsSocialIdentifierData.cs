namespace NorneRel.Analytics.Events.Impl {
	// The social network and the user's id on it, for social events
	public interface IAnalyticsSocialIdentifierData {
		string GetSocialNetworkName();
		string GetSocialNetworkId();
	}
}
