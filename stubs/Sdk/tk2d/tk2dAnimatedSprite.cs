// Stand-in for 2D Toolkit's tk2dAnimatedSprite: keeps the clip last played (clips have no frames here, so it is done at once).
using UnityEngine;

public class tk2dAnimatedSprite : tk2dSprite
{
	[SerializeField] string clipName = "";

	public string CurrentClipName
	{
		get { return clipName; }
	}

	public void Play(string name)
	{
		clipName = name;
	}
}
