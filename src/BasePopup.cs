using System;
using UnityEngine;

/// <summary>
/// A popup that PopupInSceneManager spawns and despawns. Init gets the spawner's argument before
/// Start; setting toShow plays the show animation on the next Update; DespawnPopup starts the close
/// and the manager destroys the popup once IsFinishedDestroy says so.
/// </summary>
public class BasePopup : MonoBehaviour
{
	// The PopupType it was spawned as.
	public string popupName;
	public Action<string> callback;
	public bool toShow;
	public bool toDestroy;
	// The node whose legacy animation destroyAnimName plays on close; the popup sets it.
	[HideInInspector]
	public Transform node;
	public string destroyAnimName;

	// The ads promotion code keeps the spawned popup as its GameObject.
	public static implicit operator GameObject(BasePopup popup)
	{
		return popup == null ? null : popup.gameObject;
	}

	public virtual void Init(string param)
	{
	}

	public virtual void Update()
	{
		if (toShow)
		{
			toShow = false;
			Animator animator = AnimAnimator();
			if (animator != null)
			{
				animator.SetTrigger("Show");
			}
		}
	}

	public virtual void DidBecomeActive()
	{
	}

	public virtual void DidBecomeDeactive()
	{
	}

	/// <summary>
	/// The popup on top gets the input; it returns true when it used it.
	/// </summary>
	public virtual bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		return false;
	}

	public virtual void DespawnPopup()
	{
		toDestroy = true;
		Animation closing = ClosingAnimation();
		if (closing != null)
		{
			closing.Play(destroyAnimName);
			return;
		}
		Animator animator = AnimAnimator();
		if (animator != null)
		{
			animator.SetTrigger("Destroy");
		}
	}

	public virtual bool IsFinishedDestroy()
	{
		if (!toDestroy)
		{
			return false;
		}
		Animation closing = ClosingAnimation();
		return closing == null || !closing.isPlaying;
	}

	public virtual void SetAllText()
	{
	}

	private Animation ClosingAnimation()
	{
		if (node == null || string.IsNullOrEmpty(destroyAnimName))
		{
			return null;
		}
		return node.GetComponent<Animation>();
	}

	private Animator AnimAnimator()
	{
		Transform anim = transform.FindChild("Anim");
		return anim != null ? anim.GetComponent<Animator>() : null;
	}
}
