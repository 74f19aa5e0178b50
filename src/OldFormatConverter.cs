/*
 * Migrates a UserProgress saved under the fixed id NoId into a PlayerProgress saved under two
 * names, then deletes the old XML file; it does nothing when nothing loads or when at most one
 * level entry exists.
 */
using UnityEngine;

public class OldFormatConverter
{
    public static void checkAndConvertOldSaveData()
    {
        string uId = "NoId";
        var storage = new LocalStorage(uId);
        var oldUserProgress = storage.LoadUserData<UserProgress>(string.Empty, true);
        if(oldUserProgress == null || oldUserProgress.UserLevelList.Count <= 1)
            return;

        PlayerProgress playerProgress = oldUserProgress.ConvertToPlayerProgress();
        storage.SaveUserData(playerProgress, "playerProgress");
        storage.SaveUserData(playerProgress, "playerProgressQueue");

		FileManager.DeleteUserFile(uId + "/UserProgress.xml");
	}
}
