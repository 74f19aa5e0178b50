using UnityEngine;

/// <summary>
/// Where a popup sends a piece of its GUI to appear once it is up: the piece is switched on and
/// its "Anim" Animator plays "ToShowing".
/// </summary>
public class ToShowList
{
	public static void Add(Component item)
	{
		if (item == null)
		{
			return;
		}
		item.gameObject.SetActive(true);
		Transform anim = item.transform.FindChild("Anim");
		Animator animator = anim != null ? anim.GetComponent<Animator>() : null;
		if (animator != null)
		{
			animator.SetTrigger("ToShowing");
		}
	}
}
