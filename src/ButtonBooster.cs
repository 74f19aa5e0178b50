using UnityEngine;

/// <summary>
/// A booster's button before and during a level: its icon (by booster type), its state shown
/// by the Animator ("BoosterState"), and the tutorial's copy of it where there is one.
/// </summary>
public class ButtonBooster : Button2D
{
	public Button2D ButtonTutorial;

	public BoosterTypeDef BoosterType;
	public BoosterState CurrentState;

	public void SetupSprite()
	{
		Transform icon = transform.FindChild("Anim/Sprite");
		SwitchSprite sprite = icon != null ? icon.GetComponent<SwitchSprite>() : null;
		if (sprite != null)
		{
			sprite.ChangeSprite(BoosterType.ToString());
		}
	}

	// In play the buttons come in with the game's GUI.
	public void PlayInitialAnimation(bool inGame = false)
	{
		Animator animator = AnimAnimator();
		if (animator != null)
		{
			animator.SetBool("InGame", inGame);
			animator.SetTrigger("Initial");
		}
	}

	public void DisplayAnimationfromBoosterState()
	{
		Animator animator = AnimAnimator();
		if (animator != null)
		{
			animator.SetInteger("BoosterState", (int)CurrentState);
		}
	}

	public void ResetBoosterButtonDefaultValue()
	{
		CurrentState = BoosterState.Idle;
		DisplayAnimationfromBoosterState();
	}

	// A tap selects the booster, or deselects it; the brief and the game hear of it through
	// BoosterManager's callbacks.
	protected override void OnClicked()
	{
		BoosterManager.inst.SetSelectedStartGameBooster(BoosterType);
	}

	// The tutorial's copy stands for this button: a tap on it selects the booster too.
	public bool ProcessInputTutorialButton(bool pressed, bool hold, bool released, Ray ray)
	{
		if (ButtonTutorial == null || !ButtonTutorial.ProcessInput(pressed, hold, released, ray))
		{
			return false;
		}
		OnClicked();
		return true;
	}

	public void HideBoosterIcon()
	{
		ShowIcon(false);
	}

	public void DisplayBoosterIcon()
	{
		ShowIcon(true);
	}

	private void ShowIcon(bool show)
	{
		Transform icon = transform.FindChild("Anim/Sprite");
		if (icon != null)
		{
			icon.gameObject.SetActive(show);
		}
	}
}
