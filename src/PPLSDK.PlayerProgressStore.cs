public partial class PPLSDK
{
	/// <summary>
	/// The player's progress as saved for the current account (the local one until a sign-in).
	/// </summary>
	public static class PlayerProgressStore
	{
		public static PlayerProgress GetPlayerProgress()
		{
			return LocalStorage.ForCurrentAccount().LoadUserData<PlayerProgress>("playerProgress");
		}

		/// <summary>
		/// Saves the progress; a signed-in player's furthest node also goes on their record on the
		/// SDK backend, where friends read it.
		/// </summary>
		public static void SaveProgress(PlayerProgress progress, int furthestNodeId)
		{
			LocalStorage.ForCurrentAccount().SaveUserData(progress, "playerProgress");
			if (IsLoggedIn)
			{
				callServer("users/{0}/level", "{\"level\":" + furthestNodeId + "}", NorneRel.IWWW2_HttpMethod.PUT, delegate(bool success, string body)
				{
					if (!success)
					{
						UnityEngine.Debug.LogWarning("[PPLSDK] Furthest level not kept: " + body);
					}
				});
			}
		}
	}
}
