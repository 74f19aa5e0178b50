using UnityEngine;

/// <summary>
/// A piece of GUI that its owner shows (Initialize) and hides (Destroy), through the Animator of its
/// "Anim" child.
/// </summary>
public class Element : MonoBehaviour
{
	// Not shown on start: owners show it when they mean to (the win popup's badge only above the best).
	public virtual void Start()
	{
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
