namespace NorneRel.Analytics.Events.Impl {
	// One event group of AnalyticsGenericEventHelper, subscribing the plugins that implement it
	public interface IAnalyticsPluginEventHandler {
		void RegisterPlugin(IAnalyticsPlugin analyticsPlugin);
	}
}
