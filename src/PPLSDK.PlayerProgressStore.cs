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
	}
}
