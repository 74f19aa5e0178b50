/*
 * Screen and popup views, each reported by a start call and a finish call, and item clicks on a
 * screen.
 */
namespace NorneRel.Analytics.Events.Impl {
	public interface IAnalyticsInteractionEvent {
		void StartScreenViewEvent(string screenId);
		/// <summary>
		/// gestureCount stays -1, the default, when the caller passes no count.
		/// </summary>
		void FinishScreenViewEvent(string screenId, int gestureCount = -1);
		void SendItemClickedEvent(string itemId, string screenId);
		void StartPopupViewEvent(string popupId, string screenId);
		void FinishPopupViewEvent(string popupId, string screenId);
	}
}
