using System.Collections.Generic;

/// <summary>
/// A message from one scene or popup to another. To, From and EventType are plain ints, so that
/// every caller's own id and event enums (cast to int) share them.
/// </summary>
public class MessageData
{
	// Scene ids, the numbering the senders' literals use: 4 the game scene, 5 the map, 6 a popup.
	public enum ENUMSCENE
	{
		GameScene_Talrora = 4,
		BriefMessagePopup = 6,
		BoosterExplanationScene = SceneStateManager.SceneStateType.BoosterExplanationScene
	}

	public enum EVENTTYPE
	{
		Close = 1,
		Closed = 2
	}

	public int To;
	public int From;
	public int EventType;
	public List<object> Data = new List<object>();
}
