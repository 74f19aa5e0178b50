/*
 * Folding popup that plays the menu sound on Start. Either button takes the touch and returns
 * true, and nothing else happens in this class.
 */
using UnityEngine;
using Soomla.Store;

public class BuyGoldFirstOfferPopup : FoldingPopup {

    public Button2D ButtonBuy;
    public Button2D ButtonClose;

    public override void Init(string param) {
        base.Init(param);
    }

    public override void Start() {
		base.Start();
        toShow = true;
        AudioManager.inst.PlaySound(AudioManager.MENUPOP);
	}

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray) {
        if ((ButtonBuy != null) && ButtonBuy.ProcessInput(pressed, hold, released, ray)) {
            return true;
        }
        if ((ButtonClose != null) && ButtonClose.ProcessInput(pressed, hold, released, ray)) {
            return true;
        }
		return false;
	}

}
