using UnityEngine;

/// <summary>
/// One effect SFXManager has spawned from its pools. An effect plays for a fixed time from
/// PlaySFX; SFXManager despawns it once IsSFXPlaying turns false. SFXManager picks the pool by the
/// class name, so these classes keep their names and stay in the global namespace.
/// </summary>
public abstract class AbstractGameSFXObject
{
	private float startTime;

	public Transform SFXObject { get; private set; }
	public bool IsPlayEffectTrigger { get; private set; }

	protected AbstractGameSFXObject(Transform sfxObject)
	{
		SFXObject = sfxObject;
	}

	// Seconds the effect's animation runs.
	protected virtual float Duration
	{
		get { return 0.5f; }
	}

	protected float ElapsedTime
	{
		get { return Time.time - startTime; }
	}

	public virtual void PlaySFX()
	{
		startTime = Time.time;
		IsPlayEffectTrigger = true;
		if (SFXObject == null)
			return;
		SFXObject.gameObject.SetActive(true);
		Animator animator = SFXObject.GetComponentInChildren<Animator>();
		if (animator != null)
			animator.Play(AnimationName);
	}

	// The animator state the effect plays.
	protected virtual string AnimationName
	{
		get { return "Play"; }
	}

	public bool IsSFXPlaying()
	{
		return IsPlayEffectTrigger && ElapsedTime < Duration;
	}
}

public class StreakFXObject : AbstractGameSFXObject
{
	public STREAK_FX_TYPE SfxType;

	public StreakFXObject(Transform sfxObject) : base(sfxObject)
	{
	}

	protected override string AnimationName
	{
		get { return SfxType.ToString(); }
	}
}

public class BossFxObject : AbstractGameSFXObject
{
	public BOSS_FX_TYPE SfxType;

	public BossFxObject(Transform sfxObject) : base(sfxObject)
	{
	}

	protected override float Duration
	{
		get { return 1f; }
	}
}

public class BombBlastFXObject : AbstractGameSFXObject
{
	public BombBlastFXObject(Transform sfxObject) : base(sfxObject)
	{
	}
}

public class BlockerBreakFXObject : AbstractGameSFXObject
{
	public BlockerBreakFXObject(Transform sfxObject) : base(sfxObject)
	{
	}
}

public class BlastBlockerFXObject : AbstractGameSFXObject
{
	public BlastBlockerFXObject(Transform sfxObject) : base(sfxObject)
	{
	}
}

/// <summary>
/// The combo banner; it shows the combo count in its text.
/// </summary>
public class TotalCombinationFXObject : AbstractGameSFXObject
{
	private int totalCombo;

	public TotalCombinationFXObject(Transform sfxObject, int totalCombo) : base(sfxObject)
	{
		this.totalCombo = totalCombo;
	}

	protected override float Duration
	{
		get { return 1.5f; }
	}

	public override void PlaySFX()
	{
		base.PlaySFX();
		if (SFXObject == null)
			return;
		tk2dTextMesh text = SFXObject.GetComponentInChildren<tk2dTextMesh>();
		if (text != null)
		{
			text.text = totalCombo.ToString();
			text.Commit();
		}
	}
}

/// <summary>
/// A booster's effect on one tile. It has two halves: the booster acts on the tile when the effect
/// reaches its second state (half way), and the effect ends at its full duration.
/// </summary>
public class BoosterFXObject : AbstractGameSFXObject
{
	public BOOSTER_FX_TYPE SfxType;
	// "x:y" of PositionInBoard: SFXManager finds a tile's effect by it.
	public string BoosterKey;
	public Vector2 PositionInBoard;
	// The cube a warp-in effect brings with it, CubeType.None for none.
	public CubeType AttachCubeType;

	public BoosterFXObject(Transform sfxObject) : base(sfxObject)
	{
	}

	protected override float Duration
	{
		get { return 0.6f; }
	}

	public bool IsReachState2()
	{
		return IsPlayEffectTrigger && ElapsedTime >= Duration / 2f;
	}
}
