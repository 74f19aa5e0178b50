/*
 * Shows the gold amount passed as the Init param, plays a sound on start, and on OK despawns
 * itself and opens PopupType.FakeShopPopup.
 */
using UnityEngine;

public class FreeGoldPrizePopup : FoldingPopup
{
	public tk2dTextMesh AmountText;

	public Button2D ButtonOK;

	public override void Init(string param)
	{
		AmountText.text = param;
		base.Init(param);
	}

	public override void Start()
	{
		base.Start();
		toShow = true;
		AudioManager.inst.PlaySound(1005);
	}

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (ButtonOK != null && ButtonOK.ProcessInput(pressed, hold, released, ray))
		{
			PopupInSceneManager.inst.DespawnPopup(this);
			PopupInSceneManager.inst.SpawnPopup(PopupType.FakeShopPopup);
			return true;
		}
		return false;
	}
}
