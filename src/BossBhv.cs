using UnityEngine;

/// <summary>
/// A boss on the board: takes a hit for each of its cubes collected, shows how beaten it is on its
/// health bar, and attacks when its BossManager says so.
/// </summary>
public class BossBhv : MonoBehaviour
{
	// Share of the way to the shown progress the health bar covers each frame.
	private const float BAR_FOLLOW_RATE = 0.2f;

	public Animator animator;
	public Transform HealthBar;

	private float progress;
	private float shownProgress;

	protected virtual void Start()
	{
		if (animator == null)
			animator = GetComponentInChildren<Animator>();
	}

	public virtual void Damage()
	{
		if (animator != null)
			animator.SetTrigger("Damaged");
	}

	public virtual void Attack()
	{
		if (animator != null)
			animator.SetTrigger("Attack");
	}

	// percent runs from 0 (untouched) to 1 (beaten).
	public virtual void SetProgress(float percent)
	{
		progress = Mathf.Clamp(percent, 0f, 1f);
		if (progress >= 1f && animator != null)
			animator.SetBool("IsDefeated", true);
	}

	protected virtual void Update()
	{
		shownProgress = Mathf.Lerp(shownProgress, progress, BAR_FOLLOW_RATE);
		if (HealthBar != null)
			HealthBar.localScale = new Vector3(1f - shownProgress, HealthBar.localScale.y, HealthBar.localScale.z);
	}

	public virtual void Reset()
	{
		progress = 0f;
		shownProgress = 0f;
		if (animator == null)
			animator = GetComponentInChildren<Animator>();
		if (animator != null)
		{
			animator.SetBool("IsDefeated", false);
			animator.Play("Idle");
		}
	}
}
