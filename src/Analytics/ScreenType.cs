namespace Analytics
{
	/// <summary>
	/// The screens analytics events name as where something happened.
	/// </summary>
	public enum ScreenType
	{
		LoadingScreen,
		MapScreen,
		GameScreen,
		BriefScreen,
		GoldScreen,
		NewChapterGatePopup,
		GateUnlockScreen,
		ChapterGatePopup,
		ComingSoonScreen,
		LevelEndScreen,
		HeartRefillScreen,
		PermaShopScreen
	}
}
