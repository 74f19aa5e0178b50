using UnityEngine;

/// <summary>
/// A piece of GUI that shows itself when it starts and hides itself when destroyed, through the
/// Animator of its "Anim" child.
/// </summary>
public class Element : MonoBehaviour
{
	public virtual void Start()
	{
		Initialize();
	}

	public void Initialize()
	{
		Animator animator = AnimAnimator();
		if (animator != null)
		{
			animator.SetTrigger("ToShowing");
		}
	}

	/// <summary>
	/// Plays the hiding and removes the element at the end of the frame.
	/// </summary>
	public void Destroy()
	{
		Animator animator = AnimAnimator();
		if (animator != null)
		{
			animator.SetTrigger("ToHiding");
		}
		Destroy(gameObject);
	}

	private Animator AnimAnimator()
	{
		Transform anim = transform.FindChild("Anim");
		return anim != null ? anim.GetComponent<Animator>() : null;
	}
}
