using UnityEngine;

/// <summary>
/// A level node on the map: its id comes from its name ("Level12" is node 12); its stars
/// ("Anim/Star") can be shown, hidden or played in; disabling it changes its look through
/// setButtonDisable.
/// </summary>
public class BaseButtonWithStar : Button2D
{
	protected bool _disabled;

	public int NodeId { get; private set; }

	public override bool disabled
	{
		get { return _disabled; }
		set
		{
			_disabled = value;
			base.disabled = value;
			setButtonDisable(value);
		}
	}

	// The map reads a node's id before it sets the node up.
	void Awake()
	{
		NodeId = IdFromName(name);
	}

	public override void Initialize()
	{
		NodeId = IdFromName(name);
		base.Initialize();
		updateNodeSprite(NodeId);
	}

	public void SetStar(bool show)
	{
		Transform star = transform.FindChild("Anim/Star");
		if (star != null)
		{
			star.gameObject.SetActive(show);
		}
	}

	// Plays the stars in after the level is won.
	public void ShowingStar()
	{
		SetStar(true);
		Animator animator = AnimAnimator();
		if (animator != null)
		{
			animator.SetTrigger("ShowStar");
		}
	}

	protected virtual void updateNodeSprite(int id)
	{
	}

	protected virtual void setButtonDisable(bool isDisabled)
	{
	}

	// The digits in the name; 0 when there are none.
	private static int IdFromName(string nodeName)
	{
		string digits = string.Empty;
		foreach (char c in nodeName)
		{
			if (char.IsDigit(c))
			{
				digits += c;
			}
		}
		int id;
		int.TryParse(digits, out id);
		return id;
	}
}
