using UnityEngine;

/// <summary>
/// A button whose idle animation can be stopped ("StopIdle" on its Animator).
/// </summary>
public class Button2DMultiIdle : Button2D
{
	public void SetPlayStopIdle(bool stop)
	{
		Animator animator = AnimAnimator();
		if (animator != null)
		{
			animator.SetBool("StopIdle", stop);
		}
	}
}

/// <summary>
/// An on/off button whose owner sets IsOn (the Facebook button shows whether one is logged
/// in); it shows in its Animator's "IsOn".
/// </summary>
public class Button2DSwitch : Button2D
{
	private bool isOn;

	public bool IsOn
	{
		get { return isOn; }
		set
		{
			isOn = value;
			Animator animator = AnimAnimator();
			if (animator != null)
			{
				animator.SetBool("IsOn", value);
			}
		}
	}
}

/// <summary>
/// A check box: a click ticks or unticks it unless the caller says the tap was not a click
/// (a scroll of the list it lies in). Its tick is the "Check" child.
/// </summary>
public class Button2DCheckbox : Button2D
{
	private bool isChecked;

	public bool IsChecked
	{
		get { return isChecked; }
		set
		{
			isChecked = value;
			Transform tick = transform.FindChild("Check");
			if (tick != null)
			{
				tick.gameObject.SetActive(value);
			}
		}
	}

	public bool ProcessInput(bool pressed, bool hold, bool released, Ray ray, bool isValid)
	{
		if (base.ProcessInput(pressed, hold, released, ray) && isValid)
		{
			IsChecked = !IsChecked;
			return true;
		}
		return false;
	}
}

/// <summary>
/// One request in the message centre: a check box that carries the request.
/// </summary>
public class Button2DMessageBar : Button2DCheckbox
{
	public NorneRel.Request.RequestData Request { get; private set; }

	public void SetupMessage(NorneRel.Request.RequestData request, int levelId)
	{
		Request = request;
		IsChecked = false;
	}
}

/// <summary>
/// The music or sound switch (the map's, the title's and the in-game options'): a click flips the
/// setting, saves it and switches the audio.
/// </summary>
public class Button2DSettingSwitch : Button2DSwitch
{
	public GameSettingSwtichType SwitchType;

	public override void Start()
	{
		base.Start();
		IsOn = GameSetting.GetSwtich(SwitchType);
	}

	protected override void OnClicked()
	{
		bool isOn = !GameSetting.GetSwtich(SwitchType);
		GameSetting.SetSwitch(SwitchType, isOn);
		if (SwitchType == GameSettingSwtichType.Music)
		{
			AudioManager.inst.SwicthBGM(isOn);
		}
		else
		{
			AudioManager.inst.SwitchSFX(isOn);
		}
		IsOn = isOn;
	}
}
