/*
 * End-of-level banner whose Init parameter is "Win" or another end type. Start plays the win or
 * lose music, hides the game GUI and starts a timer. After ShowTime, or through SkipAnimation, the
 * banner despawns and spawns the win popup or the fail popup with the end type. canSkip ensures
 * only the first of these runs.
 */
using System;
using System.Collections;
using UnityEngine;

public class LevelCompletePopup : BasePopup
{
    private TextMesh text1;
    public float ShowTime;
    private string endType;
    /// <summary>
    /// Set in Start and cleared by whichever of the timer or SkipAnimation runs first.
    /// </summary>
    private bool canSkip = false;
    public bool SkipInit = false;
    public bool SkipDestroy = false;
	public Animator mainAnimator;
	protected string param;

	public LevelCompletePopup ():base()
	{
	}

	public override void Init (string param)
	{
		base.Init (param);
		this.param = param;
		endType = param;
	}

	public virtual void Start ()
	{

		mainAnimator = transform.FindChild("Anim").GetComponent<Animator>();
		if (endType.Equals ("Win"))
		{
			AudioManager.inst.PlayBGM (BGM.WIN, true);	
		}
		else
		{
			AudioManager.inst.PlayBGM (BGM.LOSE, true);	
		}

		GameScenes.GameSceneManager.inst.SetShowGUI (false);

        StartCoroutine(TerminateMeSelf());
        canSkip = true;
	}

	public override void DespawnPopup ()
	{
		base.DespawnPopup ();
		AfterFinishEvent ();
        toDestroy = true;
	}

	public override bool IsFinishedDestroy()
	{
		if (toDestroy) {
			// Destruction counts as finished only once layer 0 reaches the final stage state.
			return mainAnimator.GetCurrentAnimatorStateInfo(0).IsName("LevelComplete_Stage4");
		}
		return false;
	}

	public virtual void AfterFinishEvent()
	{
	}

    private IEnumerator TerminateMeSelf()
    {
        yield return new WaitForSeconds(ShowTime);
        if (canSkip)
        {
            toDestroy = true;
            canSkip = false;
            PopupInSceneManager.inst.DespawnPopup(this, false, false);
			if (endType.Equals("Win"))
			{
				PopupInSceneManager.inst.SpawnPopup(PopupType.WinPopup,string.Empty);
			}
			else
			{
				PopupInSceneManager.inst.SpawnPopup(PopupType.FailPopup,endType);
			}
        }
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        // Consumes every input, so nothing beneath the banner receives touches.
        return true;
    }

    public void SkipAnimation()
    {
        if (canSkip)
        {
			canSkip = false;
            StopCoroutine("TerminateMeSelf");
            toDestroy = true;
			PopupInSceneManager.inst.DespawnPopup(this, false, false);
			if (endType.Equals("Win"))
			{
				PopupInSceneManager.inst.SpawnPopup("WinPopup", string.Empty);
			}
			else
			{
				PopupInSceneManager.inst.SpawnPopup(PopupType.FailPopup,endType);
			}
        }
    }
}
