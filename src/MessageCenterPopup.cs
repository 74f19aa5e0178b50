/*
 * Shows the player's pending social messages in a side popup, lets them tick some or all of them,
 * and accepts the ticked ones. Start shows the name, the picture and an hour glass, then asks
 * PPLSDK.RequestCenter for messages. setupMessage later builds one bar per request under the
 * Slider. On Okay, ticked Send requests are accepted first and their items granted. Ask requests
 * are accepted only after that succeeds. acceptRequestCallback then either closes the popup, if
 * the last gate can now be passed, or destroys every bar and runs Start again to reload. Update
 * re-lays out on screen changes and closes the popup when the scene state manager queues messages
 * for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorneRel.Request;
using UnityEngine;

public class MessageCenterPopup : SnapSidePopup
{
    public Button2DCheckbox SelectAll;
    public Button2D Okay;

    public Slider Slider;
    public TextCtrl UserNameText;
    public Transform SoftMask;
    public Element HourGlass;
    public Transform UserPicHolder;
    public Transform MessageBarPerfab;
    public Transform NoMessageText;

    private Animator hourGlassAnimator;
    private List<Button2DMessageBar> messageList = new List<Button2DMessageBar>();
    /// <summary>
    /// Set only when the last unlocked node is a gate level; -1 means there is no gate to check
    /// after accepting.
    /// </summary>
    private int lastGateId = -1;
    private Vector2 oldScreenSize;
    /// <summary>
    /// Bar count at the last slider setup, updated only in setupMessage, so a changed list forces
    /// the slider to be rebuilt.
    /// </summary>
    private int oldTotalFriendMsg;

    public override void Start()
    {
        base.Start();

        UserNameText.Text = PPLSDK.SocialName + " !";
        PPLSDK.SocialHelper.LoadProfilePicture(PPLSDK.SocialUserId, UserPicHolder);
        HourGlass.gameObject.SetActive(true);
        // Asynchronous; the hour glass stays visible until setupMessage hides it.
        PPLSDK.RequestCenter.GetMessage(setupMessage);
        var lastPassedLevelId = UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false);
        if (UserProgress.IsGateLevel(lastPassedLevelId))
        {
            lastGateId = lastPassedLevelId;
        }
        // Runs before any bars exist, so the slider is first sized for an empty list.
        UpdateLayout();
        toShow = true;

        SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.MessageCenterPopup);
    }

    private void UpdateLayout()
    {
        //Update soft mask
        SoftMask.localPosition = new Vector3(mainGrp.localPosition.x, SoftMask.localPosition.y, SoftMask.localPosition.z);

        //Update text and hour glass position
        HourGlass.transform.localPosition = new Vector3((540 + transform.FindChild("Anim/Paper").localPosition.x) * .5f, Screen.height * .5f / Main.APP_SCALE,
                                                        HourGlass.transform.localPosition.z);
        NoMessageText.localPosition = new Vector3(HourGlass.transform.localPosition.x, Screen.height * .65f / Main.APP_SCALE, NoMessageText.localPosition.z);

        //No message text is default hidden
        NoMessageText.gameObject.SetActive(false);

        //Lower Paper's position to fit the screen
        var paper = transform.FindChild("Anim/Paper/PaperGrp/Paper");
        paper.position = new Vector3(paper.position.x, buttonClose.transform.position.y, paper.position.z);

        // Slider setup is skipped unless the screen size or the bar count changed since the last
        // run, so the per-frame layout calls stay cheap.
        if (oldScreenSize.x != Screen.width || oldScreenSize.y != Screen.height || oldTotalFriendMsg != messageList.Count)
        {
            oldScreenSize = new Vector2(Screen.width, Screen.height);

            //setup slider
            var totalMessageHeight = messageList.Count * 135;
            // Each bar is 135 units tall. Example: 3 bars give 405; with Screen.height 960 and
            // scale 2 the limit is 180 - 480 = -300, so 405 > -300 and scrolling is enabled.
            var heightLimit = 180 - Screen.height / contentGrp.transform.lossyScale.x;
            if (totalMessageHeight > heightLimit)
            {
                Slider.enabled = true;
                Slider.Init(-115, heightLimit, new Vector2(500, totalMessageHeight), new Vector2(250, -totalMessageHeight / 2));
            }
            else
            {
                Slider.enabled = false;
                Slider.transform.localPosition = new Vector3(0, -155, 0);
            }
        }
    }

    public override void Update()
    {
        base.Update();
        if (Main.doUpdateLayout)
        {
            UpdateLayout();
        }
        CheckSceneStateMessage();
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
        {
            closePopup();
            return true;
        }

        // The slider gets the input first so it can track drags; its result does not end
        // processing, and Slider.IsValidClick later decides whether bars accept a tap.
        if (Slider.ProcessInput(pressed, hold, released, ray))
        {
        }

        if (SelectAll != null && SelectAll.ProcessInput(pressed, hold, released, ray, true))
        {
            // Copies the SelectAll state onto every bar, so ticking it selects all messages and
            // unticking clears all of them.
            messageList.ForEach(m => m.IsChecked = SelectAll.IsChecked);
            updateOkayAndCheckAllButtonStatus();
            return true;
        }

        if (Okay != null && Okay.ProcessInput(pressed, hold, released, ray))
        {
            // Disabled at once so a second press cannot submit the same requests again while the
            // server call is pending.
            Okay.EnableButton(false);
            AnalyticsHelper.getInstance().AcceptMessage(SelectAll.IsChecked);

            var selectedSendRequests = messageList.Where(m => m.IsChecked && (m.Request.actionType == RequestData.RequestActionType.Send))
                                                  .Select(n => n.Request).ToList();

            var selectedAskRequests = messageList.Where(m => m.IsChecked && (m.Request.actionType == RequestData.RequestActionType.Ask))
                                                  .Select(n => n.Request).ToList();

            if (selectedSendRequests != null && selectedSendRequests.Count > 0)
            {
                // Send requests go first; the callback captures both selected lists, so they
                // reflect the ticks at press time.
                PPLSDK.RequestCenter.AcceptSendRequest(selectedSendRequests, (result, messageIdList) =>
                    {
                        if (result)
                        {
                            //count heart -> track send
                            var totalHeart = selectedSendRequests.Count(x => x.itemType == RequestData.ItemType.Heart);
                            if (totalHeart > 0)
                            {
                                // Once per heart request, e.g. 3 hearts give 3 analytics events, 3
                                // tracker calls and 3 achievement events, but only one feed post
                                // and one achievement save after the loop.
                                for (; totalHeart > 0; totalHeart--)
                                {
                                    AnalyticsHelper.getInstance().ViralAction(Analytics.ViralActionType.Action_306_SendHeart);

                                    AppsFlyerAdsEventTracker eventTracker = AdsEventCenter.GetInstance().GetTracker<AppsFlyerAdsEventTracker>();

                                    if(eventTracker!=null)
                                        eventTracker.TrackSendHeart();
                                    else
                                        Debug.LogError("AppsFlyerAdsEventTracker is null!!! It must be something wrong with it");

                                    AchievementManager.SendEventMessage(AchievementEventDefinition.EventDataType.SendHeart, string.Empty);
                                }

                                //post send heart
                                FacebookFeedHelper.PostShareHeart();
                                AchievementManager.SaveAchievementStatus();
                            }

                            if (selectedSendRequests.Any(x => x.itemType == RequestData.ItemType.MapPiece))
                            {
                                FacebookFeedHelper.PostJoinParty();
                            }

                            giveItemsToUser(selectedSendRequests);
                        }

                        // When the send succeeded but there are no Ask requests, false is still
                        // passed on, so acceptRequestCallback skips the accept event and goes
                        // straight to the gate check and reload.
                        if (result && selectedAskRequests != null && selectedAskRequests.Count > 0)
                        {
                            //accept A if S was sucess
                            PPLSDK.RequestCenter.AcceptAskRequest(selectedAskRequests, acceptRequestCallback);
                        }
                        else
                        {
                            //end
                            acceptRequestCallback(false, messageIdList);
                        }
                    });
            }
            else if (selectedAskRequests != null && selectedAskRequests.Count > 0)
            {
                PPLSDK.RequestCenter.AcceptAskRequest(selectedAskRequests, acceptRequestCallback);
            }
            // do not return true here!!!
        }

        // Reached even after Okay, so the same input is also offered to each bar. The first bar
        // that handles it ends processing.
        foreach (var messageBar in messageList)
        {
            if (messageBar.ProcessInput(pressed, hold, released, ray, Slider.IsValidClick))
            {
                // Keeps SelectAll in step with the bars, e.g. 2 of 3 ticked sets it false and 3 of
                // 3 sets it true.
                var checkedAll = messageList.All(m => m.IsChecked);
                if (SelectAll.IsChecked != checkedAll)
                {
                    SelectAll.IsChecked = checkedAll;
                }
                updateOkayAndCheckAllButtonStatus();
                return true;
            }
        }
        return false;
    }

    private void setupMessage(List<RequestData> requestList)
    {
        AnalyticsHelper.getInstance().ViewMessage();

        HourGlass.gameObject.SetActive(false);
        foreach (var request in requestList)
        {
            // Each request gets its own bar from the prefab. Bars are parented to the slider so
            // they scroll with it.
            var bar = ((Transform)Instantiate(MessageBarPerfab, Vector3.zero, Quaternion.identity)).GetComponent<Button2DMessageBar>();
            //setUp request
            bar.SetupMessage(request, request.levelId);
            //put bar to scroll
            bar.transform.parent = Slider.transform;
            // Placed before the add, so the first bar sits at y 0, the second at -135 and the
            // third at -270.
            bar.transform.localPosition = new Vector3(0, -messageList.Count * 135, -1);
            bar.transform.localScale = Vector3.one;
            //add to list
            messageList.Add(bar);
        }
        if (callback != null)
        {
            // Reports the number of messages received as a string.
            callback(requestList.Count.ToString());
        }
        updateOkayAndCheckAllButtonStatus();
        // Runs while oldTotalFriendMsg still holds the old count, so a new count passes the change
        // check and the slider is sized for the new bars.
        UpdateLayout();
        oldTotalFriendMsg = messageList.Count;
    }

    private void acceptRequestCallback(bool result, string[] messageIdList)
    {
        if (result)
        {
            StandardEventWrapper.GetInstance().AcceptMessages(messageIdList, string.Empty);
        }

        // Closing takes priority over reloading once accepted items let the player through the
        // stored gate.
        if (lastGateId > 0 && UserProgressHandler.GetInstance().Controller.CanPassGate(lastGateId))
        {
            closePopup();
        }
        else
        {
            // No increment is needed: DestroyImmediate removes child 0 at once, which lowers
            // childCount until it reaches zero.
            for (int i = 0; i < Slider.transform.childCount; )
            {
                DestroyImmediate(Slider.transform.GetChild(0).gameObject);
            }
            messageList.Clear();

            // Reruns the whole setup, including a fresh message request, so the list shows what is
            // still pending.
            Start();
        }
    }

    private void updateOkayAndCheckAllButtonStatus()
    {
        // With no bars there is nothing to accept or select, so both buttons are disabled and
        // SelectAll is unticked.
        var isMessageListEmpty = (messageList == null) || (messageList.Count == 0);
        if (isMessageListEmpty)
        {
            //update visibile
            NoMessageText.gameObject.SetActive(true);
            //disable process
            Okay.EnableButton(false);
            SelectAll.IsChecked = false;
            SelectAll.EnableButton(false);
        }
        else
        {
            NoMessageText.gameObject.SetActive(false);
            // Okay is usable only while at least one bar is ticked.
            Okay.EnableButton(messageList.Any(m => m.IsChecked));
            SelectAll.EnableButton(true);
        }
    }

    private void giveItemsToUser(List<RequestData> sendRequestList)
    {
        //heart
        var heartAmount = sendRequestList.Count(m => (m.actionType == RequestData.RequestActionType.Send) && (m.itemType == RequestData.ItemType.Heart));
        if (heartAmount > 0)
        {
            UserItemHandler.GetInstance().Controller.AddHeart((uint)heartAmount);
        }

        //map piece
        var mapPieceRequestList = sendRequestList.Where(m => (m.actionType == RequestData.RequestActionType.Send) && (m.itemType == RequestData.ItemType.MapPiece));
        foreach (var request in mapPieceRequestList)
        {
            // One map piece per request, keyed by its level and the sender's social id.
            UserProgressHandler.GetInstance().Controller.AddFriendMapPiece(request.levelId, request.fromSocialId);
        }

        //add more moves
		bool moreMove = false;
        foreach (var request in sendRequestList.Where(m => m.itemType == RequestData.ItemType.MoreMove))
        {
			// One gift per more-move request for that request's level. The map is told once
			// afterwards, however many were added.
			PPLSDK.GiftManager.AddGift ("five_more_move", request.levelId, 1);
			moreMove = true;
        }

		if (moreMove)
		{
			MessageData md = new MessageData();

			md.To = (int)SceneType.MAP;
			md.From = (int)SceneType.MESSAGECENTERPOPUP;
			md.EventType = (int)SceneEvent.RecevieGift;
			SceneManager.inst.PushMessageData(md);
		}
    }

    private void closePopup() {
		// Steps back out of the scene state set in Start, then tells the map the popup closed
		// before despawning it.
		SceneStateManager.SwitchToPreviousScene();

		MessageData md = new MessageData();

		md.To = (int)SceneType.MAP;
		md.From = (int)SceneType.MESSAGECENTERPOPUP;
		md.EventType = (int)SceneEvent.Close;
		SceneManager.inst.PushMessageData(md);

        PopupInSceneManager.inst.DespawnPopup(this, false, false);
	}

	private void CheckSceneStateMessage(){
        List<MessageData> msgList = SceneStateManager.GetMessageDataListFromDestination(SceneStateManager.SceneStateType.MessageCenterPopup);

        // Any message queued for this popup closes it; the queue is cleared afterwards so the
        // messages are not handled again on the next frame.
        if(msgList != null && msgList.Count>0){

            Utils.LogWarning("MessageCenterPopup.CheckSceneStateMessage() MSG.Count: "+msgList.Count);

            for(int i=0;i< msgList.Count;i++){
                closePopup();
            }

            SceneStateManager.ClearMessageDataFromDestination(SceneStateManager.SceneStateType.MessageCenterPopup);
        }
    }
}
