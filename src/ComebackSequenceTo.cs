/// <summary>
/// Where a returning player is sent on start: straight into the level, to its brief, or the usual
/// way (None).
/// </summary>
public enum ComebackSequenceTo
{
	None,
	BriefPopup,
	GameScene
}
