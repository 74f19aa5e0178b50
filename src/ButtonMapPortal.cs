using System.Collections;
using UnityEngine;

/// <summary>
/// The map's button to the next or previous world; it flies out while the map changes and in
/// again after, each a coroutine that ends when its Animator is in that state.
/// </summary>
public class ButtonMapPortal : Button2D
{
	public bool _disabled;

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (_disabled)
		{
			return false;
		}
		return base.ProcessInput(pressed, hold, released, ray);
	}

	public IEnumerator PlayFlyOutAnimation()
	{
		return Fly(global::GUIMainState.FlyOut.ToString());
	}

	public IEnumerator PlayFlyInAnimation()
	{
		return Fly(global::GUIMainState.FlyIn.ToString());
	}

	private IEnumerator Fly(string stateName)
	{
		Animator animator = AnimAnimator();
		if (animator == null)
		{
			yield break;
		}
		animator.Play(stateName);
		yield return null;
		while (animator != null && !animator.GetCurrentAnimatorStateInfo(0).IsName(stateName))
		{
			yield return null;
		}
	}
}
