/*
 * Shows the gold amount just bought, which arrives as the Init string, and plays a sound on Start.
 * Either the OK or the close button sends "closed" to the inherited callback before despawning;
 * BuyGoldPopup uses that answer to close itself.
 */
using JungleCubes;
using UnityEngine;

public class BuyGoldRewardPopup : FoldingPopup
{
    public tk2dTextMesh AmountText;
    public Button2D ButtonOK;
    public Button2D ButtonClose;


    public override void Init(string param)
    {
        // The text is set before base.Init and is left alone when no text mesh is assigned.
        if (AmountText != null)
        {
            AmountText.text = param;
        }

        base.Init(param);
    }

    public override void Start()
    {
        base.Start();

        toShow = true;


        AudioManager.inst.PlaySound(1005, 0.0f);
    }

    public override void Update()
    {
        base.Update();
    }

    private void UpdateLayout()
    {
        transform.localPosition = new Vector3(Screen.width / (2.0f * Main.APP_SCALE), Screen.height / (2.0f * Main.APP_SCALE), transform.localPosition.z);
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        if ((ButtonOK != null && ButtonOK.ProcessInput(pressed, hold, released, ray))
            ||
            (ButtonClose != null && ButtonClose.ProcessInput(pressed, hold, released, ray)))
        {
            if (callback != null)
            {
                callback("closed");
            }
            PopupInSceneManager.inst.DespawnPopup(this);
            return true;
        }
        return false;
    }

}
