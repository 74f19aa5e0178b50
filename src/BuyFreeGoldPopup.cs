/*
 * Shows the player's gold and a free-gold button. Pressing it marks the tutorial animation as
 * destroyed, despawns the popup and redeems the first-gate reward if it is still available. It
 * then opens the gold reward popup, whose callback starts the gold tutorial on the level select
 * screen.
 */
using UnityEngine;

public class BuyFreeGoldPopup : SnapCenterPopup{

    const string GATENOTE_REWARD_ID = "firstGate";
    public TextCtrl GoldText;
    public Button2D BuyFree;

    public Animator TutorialContent;

    public override void Start () {
		base.Start();

        GoldText.Text = CYROTO.GoldStore.GetGoldLeft().ToString();
        toShow = true;
    }

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray) {
        if ((BuyFree != null) && BuyFree.ProcessInput(pressed, hold, released, ray)) {

            TutorialContent.SetBool("Destroyed", true);

            PopupInSceneManager.inst.DespawnPopup(this);

            //Give Gold From Gold Gate
            bool rewardAvailable = CYROTO.GoldStore.RewardManager.IsRewardAvailable(GATENOTE_REWARD_ID, 0);
            if (rewardAvailable) {
                CYROTO.GoldStore.RewardManager.RedeemReward(GATENOTE_REWARD_ID, 0);
            }
            PopupInSceneManager.inst.SpawnPopup(PopupType.BuyGoldRewardPopup, "8", delegate (string item) {
                LevelSelectGUI.GetInstance().StartShowGoldTutorial();
            });

            return true;
        }
		return false;
	}
}
