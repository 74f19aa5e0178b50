using UnityEngine;

/// <summary>
/// The booster chest opened on the map: shows the booster won; a tap closes it (ClosingPopup),
/// after which the map despawns it once its chest has finished.
/// </summary>
public class BoosterChestPopup : SnapCenterPopup
{
	public SwitchSprite BoosterSprite;

	public bool ClosingPopup { get; private set; }

	public override void Start()
	{
		base.Start();
		toShow = true;
	}

	public void SetupSprite(BoosterTypeDef booster)
	{
		if (BoosterSprite != null)
		{
			BoosterSprite.ChangeSprite(booster.ToString());
		}
	}

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (released)
		{
			ClosingPopup = true;
		}
		return true;
	}

	public void Despawn()
	{
		PopupInSceneManager.inst.DespawnPopup(this);
	}
}
