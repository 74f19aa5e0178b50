using UnityEngine;

/// <summary>
/// A level node on the map: its id comes from its name ("Level12" is node 12); its saved stars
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

	// Shows the level's saved stars ("Anim/Star/Star1" to "Star3"); a node not won has none.
	public void SetStar(bool show)
	{
		UserProgressController progress = UserProgressHandler.GetInstance().Controller;
		int stars = show && progress != null ? progress.GetLevelStar(NodeId) : 0;
		Transform star = transform.FindChild("Anim/Star");
		if (star == null)
		{
			return;
		}
		star.gameObject.SetActive(stars > 0);
		for (int i = 1; i <= 3; i++)
		{
			Transform one = star.FindChild("Star" + i);
			if (one != null)
			{
				one.gameObject.SetActive(i <= stars);
			}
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
