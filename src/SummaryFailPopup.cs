/*
 * Shows the level-failed popup and routes its buttons. Start tells the level-select scene about
 * the game over, hides the heart panel, and picks a localized reason from the Init flags, the
 * board's reset count and the level objective, copying the objective icon once per target. The
 * first time a level fails, a tutorial overlay points at the booster shop button. Retry and Quit
 * stay blocked until its animator reaches FinishState. ProcessInput checks Retry, Quit, the friend
 * panel and then the shop, and returns false while the popup is closing, a login runs or an ad is
 * showing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameScenes;
using GameScenes.Utils.Board;

public class SummaryFailPopup : SnapCenterPopup {
    public Button2D buttonRetry;
    public Button2D buttonQuit;
    public Button2D PermanantBoosterShop;
    public Transform FailTutorial;

    public TextCtrl titleText;
    public TextCtrl objectiveText;
    public TextCtrl failText;
    public Transform objectiveSprite;

    bool isQuit;
    bool isBoom;
    Transform tutorial;
    bool isShowTutorial;
    bool isTutorialFinish = true;   // Set in true in beginning as default value in case tutorial is not show

    public override void Start() {
        base.Start();
        // A GameOver message to the level-select scene is queued before anything is displayed.
        friendPanel.ParentPopup = "SummaryFailPopup";

        MessageData msg = new MessageData { To = (int)SceneManager.Scene.LevelSelectScene, From = (int)SceneManager.Scene.GameScene, EventType = (int)SceneManager.SceneEvent.GameOver };
        SceneManager.inst.PushMessageData(msg);
        GameSceneManager.inst.HeartPanel.ShowPanel(false);

        TALRORALevelData levelData = (TALRORALevelData)LevelDataManager.GetSelectedLevelData();

        titleText.Text = Localization.T("Level").ToUpper() + " " + levelData.id;
        failText.Text = Localization.T("YouFailed").ToUpper();
        string message = string.Empty;

        // The board is found by the object name "GameScreenElements"; its resetBoardCount decides
        // whether the shuffle message applies.
        BoardManager board = GameObject.Find("GameScreenElements").GetComponent<BoardManager>();

        // Quitting takes priority, then three or more board resets, and only after that the
        // objective-specific message.
        if (isQuit)
        {
            message = Localization.T("FailQuit");
        }
        else if (board.resetBoardCount > 2)
        {
            message = Localization.T("FailShuffle");
        }
        else
        {
            switch (levelData.objective)
            {
                case TALRORALevelData.OBJECTIVE.DestroyGel:
                    objectiveSprite.GetComponent<SwitchSprite>().ChangeSprite("ObjSmall_mud");
                    message = Localization.T("FailSand");
                    break;
                case TALRORALevelData.OBJECTIVE.DropToBottom:
                    objectiveSprite.gameObject.SetActive(false);
                    // Only one or two targets get icons here; any other count leaves the hidden
                    // original as the only icon, so none is shown.
                    int num = levelData.targetNumber.Count;
                    if (num == 1)
                    {
                        // One target is centered at 1.1 times the original scale. Two targets sit
                        // at x = -23 and x = 23 at 0.8 times.
                        CloneObjectiveSprite(0f, 0f, 1.1f, "ObjSmall_" + levelData.targetType[0]);
                    }
                    else if (num == 2)
                    {
                        CloneObjectiveSprite(-23f, 0f, 0.8f, "ObjSmall_" + levelData.targetType[0]);
                        CloneObjectiveSprite(23f, 0f, 0.8f, "ObjSmall_" + levelData.targetType[1]);
                    }

                    message = Localization.T("FailBringDown");
                    break;
                case TALRORALevelData.OBJECTIVE.DestroyCube:
                case TALRORALevelData.OBJECTIVE.DefeatBoss:
                    objectiveSprite.gameObject.SetActive(false);
                    int number = levelData.targetNumber.Count;
                    if (number == 1)
                    {
                        CloneObjectiveSprite(0f, 0f, 1.1f, "ObjSmall_" + levelData.targetType[0]);
                    }
                    else if (number == 2)
                    {
                        CloneObjectiveSprite(-23f, 0f, 0.8f, "ObjSmall_" + levelData.targetType[0]);
                        CloneObjectiveSprite(23f, 0f, 0.8f, "ObjSmall_" + levelData.targetType[1]);
                    }
                    else if (number == 3)
                    {
                        // Three icons form a triangle, one on top at y = 23 and two below at y =
                        // -16. Four icons form a two-by-two grid.
                        CloneObjectiveSprite(0f, 23f, 0.8f, "ObjSmall_" + levelData.targetType[0]);
                        CloneObjectiveSprite(-23f, -16f, 0.8f, "ObjSmall_" + levelData.targetType[1]);
                        CloneObjectiveSprite(23f, -16f, 0.8f, "ObjSmall_" + levelData.targetType[2]);
                    }
                    else if (number == 4)
                    {
                        CloneObjectiveSprite(-23f, 23f, 0.8f, "ObjSmall_" + levelData.targetType[0]);
                        CloneObjectiveSprite(23f, 23f, 0.8f, "ObjSmall_" + levelData.targetType[1]);
                        CloneObjectiveSprite(-23f, -16f, 0.8f, "ObjSmall_" + levelData.targetType[2]);
                        CloneObjectiveSprite(23f, -16f, 0.8f, "ObjSmall_" + levelData.targetType[3]);
                    }

                    // Reaching the first score target means the objective itself was missed.
                    // DestroyCube then gets "FailOrder" and DefeatBoss gets "FailBoss"; otherwise
                    // the message follows the moves or time constraint.
                    if (GameSceneManager.Score >= levelData.scoreTarget[0])
                    {
                        message = Localization.T(levelData.objective == TALRORALevelData.OBJECTIVE.DestroyCube ? "FailOrder" : "FailBoss");
                    }
                    else
                    {
                        if (levelData.constraint == TALRORALevelData.CONSTRAINT.MOVES)
                        {
                            message = Localization.T("FailMoveScore");
                        }
                        else
                        {
                            message = Localization.T("FailTimeScore");
                        }
                    }
                    break;
                case TALRORALevelData.OBJECTIVE.ReachScore:
                    objectiveSprite.GetComponent<SwitchSprite>().ChangeSprite("ObjSmall_score");
                    if (levelData.constraint == TALRORALevelData.CONSTRAINT.MOVES)
                    {
                        // In score levels a "Boom" fail shows the bomb message under either
                        // constraint.
                        if (isBoom)
                        {
                            message = Localization.T("FailBombDetail");
                        }
                        else
                        {
                            message = Localization.T("FailMoveScore");
                        }
                    }
                    else
                    {
                        if (isBoom)
                        {
                            message = Localization.T("FailBombDetail");
                        }
                        else
                        {
                            message = Localization.T("FailTimeScore");
                        }
                    }
                    break;
            }
        }

        objectiveText.Text = message;
        ToShowList.Add(buttonRetry);
        if (friendPanel != null)
        {
            friendPanel.SetLevelId(levelData.id);
        }
        toShow = true;

        // IsLoading stays true while this popup is up; the Retry and Quit handlers set it back to
        // false.
        SceneStateManager.IsLoading = true;

        AudioManager.inst.PlaySound((int)AudioTable.LoseLevel);

        showCloseButton();

        // The tutorial is shown once per level id. The record is updated and saved at once, so it
        // is not shown again for that level.
        if(!PopupDisplayRecordManager.IsPopupIsAlreadyShow("SummaryFailPopup", levelData.id)) {
            isShowTutorial = true;
            isTutorialFinish = false;
            PopupDisplayRecordManager.UpdateShowStatus("SummaryFailPopup", levelData.id);
            showTutorial();
            PopupDisplayRecordManager.SaveData();
        }

        PermanantBoosterShop.Start();

        // The shop button's idle animation stops once every available permanent booster is owned.
        StopShopButtonAnimation(isAllBoosterPurchase());
    }

    private bool isAllBoosterPurchase() {
        bool isAllBoosterIsPurchase = true;
        List<string> purchasedItems = UserProgressHandler.GetInstance().Controller.GetPermanentBoosters().ToList();
        List<BoosterTypeDef> permanantBoosterAvaliablelist = BoosterManager.inst.GetAvaliableBoosterByType(BoosterUsageTypeDef.PermanantBooster);

        // If no permanent boosters are available, the loop never runs and the result is true.
        foreach (BoosterTypeDef boosterType in permanantBoosterAvaliablelist) {
            bool isBoosterIsAlreadyPurchase = purchasedItems.Contains(BoosterData.PermanentBoosterDict[boosterType]);
            if (!isBoosterIsAlreadyPurchase) {
                isAllBoosterIsPurchase = false;
            }
        }

        return isAllBoosterIsPurchase;
    }

    public void StopShopButtonAnimation(bool shouldStop) {
        ((Button2DMultiIdle)PermanantBoosterShop).SetPlayStopIdle(shouldStop);
    }

    public override void Init(string param) {
        base.Init(param);
        // The comparison is exact and case-sensitive. Any text other than "Quit" or "Boom" leaves
        // both flags false, which selects the board or objective messages.
        if (param.Equals("Quit"))
        {
            isQuit = true;
        }
        else if (param.Equals("Boom"))
        {
            isBoom = true;
        }
    }

    public void ShowChartBoostAds() {
        showChartBoostAd();
    }

    void showChartBoostAd() {
        // An ad is requested only when the player has no hearts left.
        if (UserItemHandler.GetInstance().Controller.Hearts <= 0)
        {
            Debug.LogWarning("SummaryFailPopup:showChartBoostAd");
            TALRORAChartBoostController.GetInstance().ShowAds(JNCCBLocation.FailConclusion);
        }
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray) {
        if (toDestroy)
        {
            return false;
        }

        if (LoginHelper.GetInstance().IsLoggingIn())
        {
            return false;
        }

        // Disable if Chartboost is showing ad
        if (TALRORAChartBoostController.GetInstance().IsShowingImpression) {
            return false;
        }

        // Retry and Quit respond only after isTutorialFinish is true, which is either from the
        // start or once the tutorial animation ends.
        if (buttonRetry != null && isTutorialFinish && buttonRetry.ProcessInput(pressed, hold, released, ray))
        {
            SceneStateManager.IsLoading = false;

            PopupInSceneManager.inst.DespawnPopup(this);
            // The retry goes through a BriefPopup with the "RetryInstant" parameter after this
            // popup is despawned.
            PopupInSceneManager.inst.SpawnPopup(PopupType.BriefPopup, "RetryInstant");
            AudioManager.inst.FadeOutBGM();

            return true;
        }
        else if (buttonQuit != null && isTutorialFinish && buttonQuit.ProcessInput(pressed, hold, released, ray))
        {
            SceneStateManager.IsLoading = false;

            // A Close message is queued for the level-select scene before it is loaded, so that
            // scene can read it once it is running.
            MessageData msg = new MessageData { To = (int)SceneManager.Scene.LevelSelectScene, From = (int)SceneManager.Scene.GameScene, EventType = (int)SceneManager.SceneEvent.Close };
            SceneManager.inst.PushMessageData(msg);
            SceneManager.inst.LoadScene("LevelSelect", true, true);
            Main.ShouldShowAds = true;
            AudioManager.inst.PlaySound((int)AudioTable.ButtonPress);

            return true;
        }
        else if (friendPanel != null && friendPanel.ProcessInput(pressed, hold, released, ray))
        {
            return true;
        } else if(PermanantBoosterShop != null && PermanantBoosterShop.ProcessInput(pressed, hold, released, ray)) {
            AnalyticsHelper.getInstance().ViewScreen(Analytics.ScreenType.PermaShopScreen, Analytics.ScreenType.GameScreen);
            PopupInSceneManager.inst.SpawnPopup(PopupType.ShopPopup, PopupType.FailPopup);
            return true;
        }
        return false;
    }

    public void LoginSuccess(string param) {
        // The whole Start sequence runs again, including the GameOver message and the objective
        // icon copies.
        Start();
    }

    public void LoginFail(string message) {
        PopupInSceneManager.inst.SpawnPopup("ErrorPopup", message);
    }

    public void ChangeLayersRecursively(Transform trans, string name) {
        // The layer is set on this transform and, through recursion, on every descendant.
        trans.gameObject.layer = LayerMask.NameToLayer(name);
        foreach (Transform child in trans)
        {
            ChangeLayersRecursively(child, name);
        }
    }

    public void Update() {
        base.Update();
        checkIfTutorialIsDone();
    }

    void CloneObjectiveSprite(float posX, float posY, float scale, string spriteName)
    {
        // The copy shares the original's parent and z depth, and its scale is the original's times
        // the factor. For example, a factor of 0.8 on a scale of 1 gives 0.8. It is activated
        // because the original may already be hidden when copies are made.
        Transform trans = Instantiate(objectiveSprite);
        trans.parent = objectiveSprite.parent;
        trans.localScale = objectiveSprite.localScale * scale;
        trans.localPosition = new Vector3(posX, posY, objectiveSprite.localPosition.z);
        trans.gameObject.SetActive(true);
        trans.GetComponentInChildren<SwitchSprite>().ChangeSprite(spriteName);
    }

    void showCloseButton() {
        // Quit starts disabled and is enabled only when no sequence event takes over how it is
        // shown.
        buttonQuit.EnableButton(false);
        if (SequenceManager.IsAssetShouldPlayFromSequenceEvent(buttonQuit.transform, "SummaryFailPopup", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false))) {
            SequenceManager.SetDisplayForAsset(buttonQuit.transform, "SummaryFailPopup", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false));
        } else {
            buttonQuit.EnableButton(true);
            buttonQuit.Initialize();
        }       
    }

    private void showTutorial() {
        // position in side world space
        Vector3 tutorialPosition = new Vector3(Screen.width / (2f * Main.APP_SCALE), Screen.height / (2f * Main.APP_SCALE), 0);
        tutorial = Instantiate(FailTutorial, tutorialPosition, Quaternion.identity) as Transform;
        tutorial.parent = transform.parent;
        tutorial.transform.localScale = Vector3.one;
        // The local position is set again after reparenting, now using this popup's z.
        tutorial.transform.localPosition = new Vector3(Screen.width / (2f * Main.APP_SCALE), Screen.height / (2f * Main.APP_SCALE), transform.localPosition.z);

        Transform mask = tutorial.FindChild("Mask");
        if (mask != null) {
            // The mask is placed in world space over the shop button's x and y, keeping its own
            // depth.
            Vector3 newPosition = new Vector3(PermanantBoosterShop.transform.position.x, PermanantBoosterShop.transform.position.y, mask.position.z);
            mask.position = newPosition;
        }
    }

    private void checkIfTutorialIsDone() {
        if (isShowTutorial && tutorial != null) {
            Animator anim = tutorial.GetComponent<Animator>();
            if (anim != null) {
                // The tutorial animator's base layer is polled each frame; when it reaches
                // FinishState the buttons are unlocked and polling stops.
                if (anim.GetCurrentAnimatorStateInfo(0).IsName("FinishState")) {
                    isTutorialFinish = true;
                    isShowTutorial = false;
                }
            }
        }
    }
}
