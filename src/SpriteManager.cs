using UnityEngine;

/// <summary>
/// Sprites by key, from the art folder of their category.
/// </summary>
public class SpriteManager
{
	public enum Category
	{
		Generic
	}

	public static Sprite GetSpriteByKey(string key, Category category)
	{
		return Resources.Load<Sprite>("Sprites/" + category + "/" + key);
	}
}
