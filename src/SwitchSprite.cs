using UnityEngine;

/// <summary>
/// Swaps its SpriteRenderer's sprite by name (from its own list, else the art of that name) and
/// drives its Animator's "MainState" and "SubState".
/// </summary>
public class SwitchSprite : MonoBehaviour
{
	public const string SPRITE_FOLDER = "Sprites/";

	public Sprite[] sprites;

	public string SpriteName { get; private set; }
	public GUIMainState MainState { get; private set; }
	public GUISubState SubState { get; private set; }

	public void ChangeSprite(string spriteName)
	{
		SpriteName = spriteName;
		Sprite found = null;
		if (sprites != null)
		{
			foreach (Sprite s in sprites)
			{
				if (s != null && s.name == spriteName)
				{
					found = s;
					break;
				}
			}
		}
		if (found == null)
		{
			found = Resources.Load<Sprite>(SPRITE_FOLDER + spriteName);
		}
		SpriteRenderer r = GetComponent<SpriteRenderer>();
		if (r != null)
		{
			r.sprite = found;
		}
	}

	// By place in the sprite list.
	public void ChangeSprite(int index)
	{
		Sprite found = sprites != null && index >= 0 && index < sprites.Length ? sprites[index] : null;
		SpriteName = found != null ? found.name : index.ToString();
		SpriteRenderer r = GetComponent<SpriteRenderer>();
		if (r != null)
		{
			r.sprite = found;
		}
	}

	public void SetGuiMainState(GUIMainState state)
	{
		MainState = state;
		SubState = GUISubState.None;
		Animator animator = GetComponentInChildren<Animator>();
		if (animator != null)
		{
			animator.SetInteger("MainState", (int)state);
		}
	}

	public void SetGuiSubState(GUISubState state)
	{
		SubState = state;
		Animator animator = GetComponentInChildren<Animator>();
		if (animator != null)
		{
			animator.SetInteger("SubState", (int)state);
		}
	}
}
