/*
 * Sets facts about the user for analytics: identity, provider properties, the install referrer or
 * an organic install, the referrer cost, current level, installed games, age, location and gender.
 */
namespace NorneRel.Analytics.Events.Impl {
	public interface IAnalyticsUserData {
		void SetUserDataIdentity(IAnalyticsIdentifierData identifierData);
		void SetUserPropertiesData(IAnalyticsUserPropertesData userPropertiesData);
		void SetUserDataReferrerId(string publisherName, string campaignName);
		void SetUserDataReferrerIdOrganic();
		void SetUserDataReferrerCost(double cost = 0);
		void SetUserCurrentLevel(int level);
		void SetUserDataIxrarexGamesInstalled(string[] bundleId);
		void SetUserAge(int age);
		void SetUserLocation(string location);
		void SetUserGender(string gender);
	}
}
