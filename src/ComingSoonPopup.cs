/*
 * Shows a coming soon notice with a button that leads to the game's Facebook page. Start sets the
 * scene state and logs a cross-promo visit. Update closes the popup when a Close message is
 * addressed to that state, and the close button despawns it directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JungleCubes;
using UnityEngine;

public class ComingSoonPopup : SnapCenterPopup
{
    public Button2D buttonConnect;
    public Button2D buttonClose;
    public TextCtrl DetailText;

    public override void Start()
    {
        base.Start();

        toShow = true;

        // Setting the scene state lets messages addressed to it reach CheckSceneStateMessage.
        SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.ComingSoonPopup);
            AnalyticsHelper.getInstance().VisitCrossPromoScreenAds("");
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
        {
            closePopup();
            return true;
        }

        if (buttonConnect != null && buttonConnect.ProcessInput(pressed, hold, released, ray))
        {
            AnalyticsHelper.getInstance().VisitLink(Analytics.ScreenType.ComingSoonScreen);

                // Real time is used because it ignores time scale. If the first OpenURL call
                // returns within one second, the web URL is opened as well.
                float timer = Time.realtimeSinceStartup;
                ApplicationHelper.OpenURL(GameConfig.inst.FacebookID,true); 
                if (Time.realtimeSinceStartup - timer <= 1){ ApplicationHelper.OpenURL(GameConfig.inst.FacebookUrl, true); }
        }

        // A connect press still returns false, so the input is not reported as consumed.
        return false;
    }

    void closePopup()
    {
        PopupInSceneManager.inst.DespawnPopup(this);
    }

    public override void Update()
    {
        base.Update();

        CheckSceneStateMessage();
    }

    private void CheckSceneStateMessage()
    {
        // Messages are cleared after the loop, so each Close message is acted on only once.
        List<MessageData> msgList = SceneStateManager.GetMessageDataListFromDestination((int)SceneStateManager.SceneStateType.ComingSoonPopup);
        if (msgList != null && msgList.Count > 0)
        {
            Utils.LogWarning("BriefPopup.CheckSceneStateMessage() MSG.Count: " + msgList.Count);

            foreach (MessageData msg in msgList)
            {
                if (msg.EventType == (int)SceneStateManager.SceneEvent.Close)
                {
                    Utils.LogWarning("BriefPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");
                    closePopup();
                }
            }

            SceneStateManager.ClearMessageDataFromDestination((int)SceneStateManager.SceneStateType.ComingSoonPopup);
        }
    }
}
