/*
 * A tutorial's start and its end, completed or skipped; gestureCount is -1 when not given.
 */
namespace NorneRel.Analytics.Events.Impl {
	public interface IAnalyticsTutorialEvent {
		void StartTutorialEvent(string tutorialId);
		void CompleteTutorialEvent(string tutorialId, int gestureCount = -1);
		void SkipTutorialEvent(string tutorialId, int gestureCount = -1);
	}
}
