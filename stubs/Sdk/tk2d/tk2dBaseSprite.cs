// Stand-in for 2D Toolkit's tk2dBaseSprite: keeps the sprite's name and id, colour and scale (nothing is drawn).
using System.Collections.Generic;
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	// Stands in for the sprite collection: a name gets the next id the first time it is set.
	static List<string> spriteNames = new List<string>();

	[SerializeField] Color _color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	[SerializeField] Vector3 _scale = Vector3.one;
	[SerializeField] int _spriteId = 0;
	[SerializeField] string _spriteName = "";

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; }
	}

	public int spriteId
	{
		get { return _spriteId; }
		set
		{
			_spriteId = value;
			_spriteName = value >= 0 && value < spriteNames.Count ? spriteNames[value] : "";
		}
	}

	public string CurrentSpriteName
	{
		get { return _spriteName; }
	}

	public void SetSprite(string newSpriteName)
	{
		if (!spriteNames.Contains(newSpriteName))
			spriteNames.Add(newSpriteName);
		_spriteId = spriteNames.IndexOf(newSpriteName);
		_spriteName = newSpriteName;
	}
}
