using UnityEngine;

public class ErrorCenterPopup : SnapCenterPopup
{
	public Button2D buttonConnect;

	public Button2D buttonClose;

	public TextCtrl DetailText;

	public TextCtrl TitleText;

	public override void Start()
	{
		base.Start();
		toShow = true;
	}

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
		{
			PopupInSceneManager.inst.DespawnPopup(this);
			return true;
		}
		if (buttonConnect != null && buttonConnect.ProcessInput(pressed, hold, released, ray))
		{
			// Opening the app link either leaves the game (the real-time clock jumps) or does nothing;
			// if under a second passed, nothing opened, so the web page is tried instead.
			float timer = Time.realtimeSinceStartup;
			ApplicationHelper.OpenURL(GameConfig.inst.FacebookID);
			if (Time.realtimeSinceStartup - timer <= 1f)
			{
				ApplicationHelper.OpenURL(GameConfig.inst.FacebookUrl);
			}
			AnalyticsHelper.getInstance().VisitLink(Analytics.ScreenType.ComingSoonScreen);
		}
		// Returns false even after the connect button handles the press, so input keeps going to
		// later handlers.
		return false;
	}
}
