using System.Collections;
using UnityEngine;

/// <summary>
/// A sprite button: ClickItem2D's click state (pressed on it, then released on it is a click,
/// which calls OnClicked), a disabled look, and a slide in or out (SetShow) after a delay.
/// </summary>
public class Button2D : ClickItem2D
{
	public static readonly Color DisabledTint = new Color(0.5f, 0.5f, 0.5f);

	private bool hidden;
	private Coroutine sliding;
	private bool doLeadingAnimation;

	// An attention animation, the Animator's "Leading" flag.
	public bool DoLeadingAnimation
	{
		get { return doLeadingAnimation; }
		set
		{
			doLeadingAnimation = value;
			Animator animator = AnimAnimator();
			if (animator != null)
			{
				animator.SetBool("Leading", value);
			}
		}
	}

	// Public: popups start their buttons themselves before the first frame.
	public virtual void Start()
	{
		Init();
		if (GetComponent<Collider2D>() == null)
		{
			Debug.LogWarning(name + ": a button without a collider takes no taps");
		}
	}

	/// <summary>
	/// Sets the button up again from its current enabled state.
	/// </summary>
	public virtual void Initialize()
	{
		Init();
		Reset();
		ShowEnabled(!disabled);
	}

	public virtual void EnableButton(bool enable)
	{
		disabled = !enable;
		holdTouch = false;
		touch = false;
		ShowEnabled(enable);
	}

	// A disabled button is greyed; an enabled one takes its own colour back.
	private void ShowEnabled(bool enable)
	{
		if (sprite == null)
		{
			return;
		}
		Color tint = enable ? new Color(1f, 1f, 1f) : DisabledTint;
		colorRGB = tint;
		Play(enable ? "up" : "disable");
	}

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (disabled || hidden || !gameObject.activeInHierarchy)
		{
			return false;
		}
		return base.ProcessInput(pressed, hold, released, ray);
	}

	/// <summary>
	/// Slides the button in (show) or out after delay seconds; a hidden button takes no input.
	/// </summary>
	public void SetShow(bool show, float delay)
	{
		if (sliding != null)
		{
			StopCoroutine(sliding);
			sliding = null;
		}
		if (delay <= 0f || !gameObject.activeInHierarchy)
		{
			ApplyShow(show);
			return;
		}
		sliding = StartCoroutine(Slide(show, delay));
	}

	private IEnumerator Slide(bool show, float delay)
	{
		yield return new WaitForSeconds(delay);
		sliding = null;
		ApplyShow(show);
	}

	private void ApplyShow(bool show)
	{
		hidden = !show;
		Animator animator = AnimAnimator();
		if (animator != null)
		{
			animator.Play(show ? "Show" : "Hide");
		}
	}

	public bool IsHidden()
	{
		return hidden;
	}

	protected Animator AnimAnimator()
	{
		Transform anim = transform.FindChild("Anim");
		return anim != null ? anim.GetComponent<Animator>() : null;
	}
}
