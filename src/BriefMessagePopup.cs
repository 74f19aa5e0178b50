/*
 * Shows a short briefing for the selected level's objective, then closes itself after a fixed
 * delay. Start picks the localised text, upper-cased, and starts a timer coroutine. When the timer
 * ends, it despawns the popup, shows the game GUI again and sends a Closed message to the game
 * scene.
 */
using System.Collections;
using UnityEngine;

public class BriefMessagePopup : BasePopup
{
	public const float SHOWTIME = 3f;

	TextMesh text1;

	public float ShowTime;
	/// <summary>
	/// Becomes true only at the end of Start; the timer clears it so its close-down steps run at
	/// most once.
	/// </summary>
	bool canSkip;

	public void Start()
	{
		destroyAnimName = "BARtop-Out";
		node = transform.FindChild("Anim");
		text1 = node.FindChild("Text").GetComponent<TextMesh>();

		TALRORALevelData ld = (TALRORALevelData)LevelDataManager.GetSelectedLevelData();
		switch (ld.objective)
		{
		case TALRORALevelData.OBJECTIVE.DestroyGel:
			text1.text = Localization.T("InfoSandBriefing").ToUpper();
			break;
		case TALRORALevelData.OBJECTIVE.DropToBottom:
			text1.text = Localization.T("InfoBringDownBriefing").ToUpper();
			break;
		case TALRORALevelData.OBJECTIVE.DestroyCube:
			text1.text = Localization.T("InfoOrderBriefing").ToUpper();
			break;
		case TALRORALevelData.OBJECTIVE.DefeatBoss:
			text1.text = Localization.res.InfoBossBriefing.ToUpper();
			break;
		case TALRORALevelData.OBJECTIVE.ReachScore:
			int score = UserProgressHandler.GetInstance().Controller.GetLevelHighScore(ld.id);
			// Shows the larger of the player's best score and the first target; a best of 12000
			// against a target of 10000 shows "12,000" with group separators.
			string sscore = score > ld.scoreTarget[0] ? score.ToString("N0") : ld.scoreTarget[0].ToString("N0");
			// The MOVES constraint picks the move-based text, and any other constraint picks the
			// time-based one.
			text1.text = ld.constraint == TALRORALevelData.CONSTRAINT.MOVES ? Localization.T("InfoMoveScoreBriefing").Replace("{0}", sscore).ToUpper() :
				Localization.T("InfoTimeScoreBriefing").Replace("{0}", sscore).ToUpper();
			break;
		}
		StartCoroutine(TerminateMeSelf());

		canSkip = true;
	}

	IEnumerator TerminateMeSelf()
	{
		// Waits the constant SHOWTIME, three seconds; the public ShowTime field does not affect
		// this delay.
		yield return new WaitForSeconds(SHOWTIME);
		if (canSkip)
		{
			canSkip = false;
			PopupInSceneManager.inst.DespawnPopup(this, false, false);
			GameScenes.GameSceneManager.inst.SetShowGUI(true);
			MessageData msg = new MessageData();
			msg.To = (int)MessageData.ENUMSCENE.GameScene_Talrora;
			msg.From = (int)MessageData.ENUMSCENE.BriefMessagePopup;
			msg.EventType = (int)MessageData.EVENTTYPE.Closed;
			SceneManager.inst.PushMessageData(msg);
		}
	}

	public override void Init(string param)
	{
		AudioManager.inst.PlaySound(AudioManager.inst.popUpStart, 0);
	}

	public override void DespawnPopup()
	{
		base.DespawnPopup();
		AudioManager.inst.PlaySound(AudioManager.inst.popUpEnd, 0);
	}

	/// <summary>
	/// Reports every input as handled while the popup is shown.
	/// </summary>
	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (released && canSkip)
		{
		}
		return true;
	}
}
