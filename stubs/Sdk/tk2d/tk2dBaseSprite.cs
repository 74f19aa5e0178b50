// Stand-in for 2D Toolkit's tk2dBaseSprite: keeps the sprite's name and colour (nothing is drawn).
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField] Color _color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	[SerializeField] string _spriteName = "";

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public string CurrentSpriteName
	{
		get { return _spriteName; }
	}
}
