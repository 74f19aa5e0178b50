/*
 * Base for popups animated by an Animator on the "Anim" child: despawning runs the
 * AfterFinishEvent hook and sets toDestroy, and destruction counts as finished once layer 0
 * reaches the "Destroy" state.
 */
using UnityEngine;

public class FoldingPopup : BasePopup
{
	public bool SkipInit;

	public bool SkipDestroy;

	public Animator mainAnimator;

	protected string param;

	public override void Init(string param)
	{
		base.Init(param);
		this.param = param;
	}

	public virtual void Start()
	{
		mainAnimator = ((Component)base.transform.FindChild("Anim")).GetComponent<Animator>();
	}

	public override void DespawnPopup()
	{
		base.DespawnPopup();
		AfterFinishEvent();
		toDestroy = true;
	}

	public override bool IsFinishedDestroy()
	{
		if (toDestroy)
		{
			return mainAnimator.GetCurrentAnimatorStateInfo(0).IsName("Destroy");
		}
		return false;
	}

	public virtual void AfterFinishEvent()
	{
	}
}
