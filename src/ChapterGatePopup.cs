/*
 * Runs the popup for one chapter gate, whose id is the Init string, and shows how many map pieces
 * the gate still needs and the ways to get them. The player can buy pieces with gold, ask friends,
 * start a timed search whose result is a lotto stored in the user progress controller, or watch a
 * video ad. initialize rebuilds every button, slot and label from the controller and runs again
 * after each change. When a stored search has finished, initialize plays the result animation and
 * sets isOnSequence, which blocks input until the animation helper calls back. Update runs the
 * search countdown and closes the popup on a Close message addressed to this popup state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using JungleCubes;
    
public class ChapterGatePopup : SnapCenterPopup
{
    public static bool HasFreeGold = false;
    public Button2D ButtonAskFriends;
    public Button2D ButtonBuy;
    public Button2D ButtonSearch;
    public Button2D ButtonWatchVideo;
    public Button2D buttonClose;
    public Transform[] Slots;
    public Transform Stamp;
    public TextCtrl TitleText;
    public TextCtrl SearchingText;
    public Element TutorialContent;
    public Element Searching;
    public AnimationHelperChapterGateParticle animHelper;
    public Transform LockIcon;

    /// <summary>
    /// The gate being shown; it is parsed in Init and used for every controller query.
    /// </summary>
    int gateId;
    int price;
    /// <summary>
    /// Pieces still missing, refreshed by initialize; both the gold price and the unlock animation
    /// count use it.
    /// </summary>
    int moreMapPieceNeeded;
    UserProgressController userProgressCtrl;

    bool isOnTutorial = false;
    /// <summary>
    /// True while a result or unlock animation plays; ProcessInput ignores input until it is
    /// cleared.
    /// </summary>
    bool isOnSequence = false;

    LottoResult lottoResult;
    bool isAlreadyClosed = false;

    public override void Start()
    {
        base.Start();
        SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.ChapterGatePopup);
    }

    public override void Update()
    {
        base.Update();

        // The countdown shows hours, two-digit minutes and two-digit seconds: 1 h 5 min 7 s reads
        // "1:05:07".
        if (lottoResult.Status == LottoResult.LottoStatus.Pending)
        {
            TimeSpan remainTime = lottoResult.EndTime - DateTime.UtcNow;
            if (remainTime.TotalSeconds > 0)
            {
                SearchingText.Text = remainTime.Hours.ToString("0") + ":" + remainTime.Minutes.ToString("00") + ":" + remainTime.Seconds.ToString("00");
            }
            else
            {
                // Once the end time has passed, the whole view is rebuilt from the controller's
                // lotto state.
                initialize();
            }
        }

        CheckSceneStateMessage();
    }

    public override void Init(string param)
    {
        base.Init(param);
        // int.Parse throws if the string is not a whole number.
        gateId = int.Parse(param);
        initialize();
        toShow = true;
    }

    /// <summary>
    /// With giveFreeMapPiece, the fetched lotto is turned into a finished success that ends now.
    /// The finished branch below then adds one piece and plays the success animation as if a search
    /// had found it.
    /// </summary>
    void initialize(bool giveFreeMapPiece = false)
    {
        userProgressCtrl = UserProgressHandler.GetInstance().Controller;

        lottoResult = userProgressCtrl.GetLottoResult();

        if (giveFreeMapPiece)
        {
            lottoResult.EndTime = DateTime.UtcNow;
            lottoResult.Status = LottoResult.LottoStatus.Finished;
            lottoResult.Result = true;
        }

        // A passable gate disables every action and shows the stamp instead of the title.
        if (userProgressCtrl.CanPassGate(gateId))
        {
            ButtonSearch.gameObject.SetActive(true);

            ButtonAskFriends.EnableButton(false);
            ButtonSearch.EnableButton(false);
            ButtonBuy.EnableButton(false);

            Searching.gameObject.SetActive(false);
            LockIcon.gameObject.SetActive(false);

            if (Stamp != null)
            {
                Stamp.gameObject.SetActive(true);
            }

            TitleText.gameObject.SetActive(false);
            ButtonWatchVideo.gameObject.SetActive(false);
        }
        else
        {
            // Asking friends needs a logged-in player; the other buttons depend on the search
            // state below.
            ButtonAskFriends.EnableButton(CYROTO.IsLoggedIn);

            if (lottoResult.Status == LottoResult.LottoStatus.None)
            {
                // When an ad is ready for this gate, the watch video button takes the place of the
                // search button.
                bool videoReadyForViewing = VideoAdsController.GetInstance().IsVideoAdReady(nameof(Analytics.ScreenType.NewChapterGatePopup), gateId.ToString());
                
                checkAndActivateTutorial(gateId);
                ButtonSearch.gameObject.SetActive(!videoReadyForViewing);
                Searching.gameObject.SetActive(false);
                LockIcon.gameObject.SetActive(false);
                
                ButtonWatchVideo.gameObject.SetActive(videoReadyForViewing);
            }
            else if (lottoResult.Status == LottoResult.LottoStatus.Pending || lottoResult.Status == LottoResult.LottoStatus.Finished)
            {
                // A running or finished search shows the searching view and the lock instead of
                // any start button.
                ButtonSearch.gameObject.SetActive(false);
                SearchingText.Text = "0:00:00";
                Searching.gameObject.SetActive(true);
                LockIcon.gameObject.SetActive(true);
                Searching.Initialize();

                ButtonWatchVideo.gameObject.SetActive(false);
            }

            if (Stamp != null)
            {
                Stamp.gameObject.SetActive(false);
            }

            TitleText.gameObject.SetActive(true);
        }

        // check and display friend pic
        UserGate userGateData = userProgressCtrl.GetUserNode(gateId) as UserGate;
        int i = 0;
        int slotCount = Slots.Length;
        int FriendPicCount = userGateData.FriendMapPieceList.Count;
        // Friend pictures fill slots from the start, one per slot, up to the slot count.
        FriendPicCount = FriendPicCount < slotCount ? FriendPicCount : slotCount;
        for (; i < FriendPicCount; ++i)
        {
            CYROTO.SocialHelper.LoadProfilePicture(userGateData.FriendMapPieceList[i], Slots[i].FindChild("holder"));
        }

        // check and display cubes
        int cubeSlotIndex = 0; // index to be sent to animation
        // The slots after the friend pictures hold bought pieces.
        if (i < slotCount)
        {
            int availableCount = userGateData.BoughtMapPieces;  // we use this to check whether we show the cube in the slot
            for (; i < slotCount; ++i)
            {
                // availableCount drops by one per slot, and a cube shows while it stays at 0 or
                // above, so exactly BoughtMapPieces slots show cubes. cubeSlotIndex becomes the
                // 1-based number of the first empty slot. With 5 slots, 1 friend and 2 bought,
                // indices 1 and 2 show cubes and index 3 sets it to 4. It stays 0 when every slot
                // is filled.
                if (availableCount == 0)
                {
                    cubeSlotIndex = i + 1;
                }
                --availableCount;
                Transform cubeContainer = Slots[i].FindChild("Someprefab");
                SwitchSprite cube = cubeContainer.FindChild("Cube").GetComponent<SwitchSprite>();
                // Picks one of five cube sprites by gate and slot: gate 10001 at slot 2 gives
                // (10001 + 6) % 5 + 1 = 3.
                int spriteIndex = (gateId + i * 3) % 5 + 1;
                cube.ChangeSprite("paper_sheet_cube_random" + spriteIndex);
                cubeContainer.gameObject.SetActive(availableCount >= 0);
            }
        }

        moreMapPieceNeeded = userProgressCtrl.GetMapPieceNeededToPass(gateId);
        // The price comes from the config for the number of pieces still needed and is shown on
        // the buy button.
        price = GameConfig.inst.GetMapPiecePrice(moreMapPieceNeeded);
        TextCtrl priceText = ButtonBuy.transform.FindChild("Anim/Sprite/Price").GetComponent<TextCtrl>();
        priceText.Text = price.ToString();

        // A finished search, whether real or granted by a video reward, plays its result once. The
        // stored lotto is cleared below so that the next initialize does not replay it.
        if (lottoResult.Status == LottoResult.LottoStatus.Finished)
        {
            ButtonSearch.gameObject.SetActive(false);
            Searching.gameObject.SetActive(true);
            LockIcon.gameObject.SetActive(true);
            ButtonWatchVideo.gameObject.SetActive(false);
            // if we find map piece here
            if (lottoResult.Result)
            {
                // The found piece is added now, and the animation opens the first empty slot
                // worked out above.
                animHelper.SetUnlockingSlotNo(cubeSlotIndex);
                userProgressCtrl.BuyMapPiece(gateId, 1, true);
            }

            animHelper.SetSeqFinishCallback(searchingResultSeqFinish);
            Animator animator = animHelper.GetComponent<Animator>();
            SwitchSprite keyRenderer = transform.FindChild("Anim/Key/key1").GetComponent<SwitchSprite>();
            if (lottoResult.Result)
            {
                keyRenderer.ChangeSprite(0);
            }
            else
            {
                // A failed search shows one of key sprites 1 to 4, because the upper bound of
                // Range is excluded.
                int randomIndex = UnityEngine.Random.Range(1, 5);
                keyRenderer.ChangeSprite(randomIndex);
            }
            animator.SetBool("IsSuccess", lottoResult.Result);
            animator.SetTrigger("RollResult");
            userProgressCtrl.ClearLotto();
            lottoResult = userProgressCtrl.GetLottoResult();
            // Input stays blocked until searchingResultSeqFinish runs.
            isOnSequence = true;
        }
    }

    void searchingResultSeqFinish()
    {
        // If the gate still lacks pieces, a new search starts at once and input opens again;
        // otherwise the popup closes one second after the rebuild.
        if (!userProgressCtrl.CanPassGate(gateId))
        {
            rollLotto();
            initialize();
            isOnSequence = false;
        }
        else
        {
            initialize();
            StartCoroutine(delayClosePopup(1.0f));
        }
    }

    IEnumerator delayClosePopup(float dalayTime)
    {
        yield return new WaitForSeconds(dalayTime);
        closePopup();
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        if (isOnSequence)
        {
            return false;
        }

        if (ButtonBuy != null && ButtonBuy.ProcessInput(pressed, hold, released, ray))
        {
            AnalyticsHelper.getInstance().SelectItem(AnalyticsHelper.ItemType.MapPieces);
            GoldBuyHelper.BuyUnlockGate(gateId, moreMapPieceNeeded, useGoldCallback, Analytics.ScreenType.GateUnlockScreen);
            return true;
        }

        // The ask friends, search and video presses do not return here, so the close button is
        // still checked in the same call.
        if (ButtonAskFriends != null && ButtonAskFriends.ProcessInput(pressed, hold, released, ray))
        {
            CYROTO.RequestCenter.AskFromFriend(NorneRel.Request.RequestData.ItemType.MapPiece, (success, messageidList) =>
            {
                if (messageidList != null)
                {
                    StandardEventWrapper.GetInstance().SendMessage(messageidList, NorneRel.Request.RequestData.ItemType.MapPiece.ToString());
                }
                AnalyticsHelper.getInstance().ViralAction(Analytics.ViralActionType.Action_310_RequestPassport);
            }
            , gateId
            );

            AppsFlyerAdsEventTracker appsflyerTracker = AdsEventCenter.GetInstance().GetTracker<AppsFlyerAdsEventTracker>();
            if (appsflyerTracker != null)
            {
                appsflyerTracker.TrackRequestGate();
            }
            else
            {
                Debug.LogError("AppsFlyerAdsEventTracker is null!!! It must be something wrong with it");
            }
        }

        if (ButtonSearch != null && ButtonSearch.ProcessInput(pressed, hold, released, ray))
        {
            rollLotto();
        }

        // Only an active button counts, so a press on a hidden button is ignored.
        if (ButtonWatchVideo != null && ButtonWatchVideo.gameObject.activeInHierarchy && ButtonWatchVideo.ProcessInput(pressed, hold, released, ray))
        {
            // The listener is removed again in OnReceivedVideoReward or when the popup closes;
            // pressing again before a reward keeps a single registration.
            VideoAdsController.GetInstance().OnRecieveReward.RemoveListener(OnReceivedVideoReward);
            VideoAdsController.GetInstance().OnRecieveReward.AddListener(OnReceivedVideoReward);
            var result = VideoAdsController.GetInstance().TriggerVideoAds(nameof(Analytics.ScreenType.NewChapterGatePopup), gateId.ToString());
        }

        if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
        {
            closePopup();
            return true;
        }

        return false;
    }

    void OnReceivedVideoReward(string reward)
    {
        // Only a map piece reward grants a piece, but the listener is removed for any reward.
        if(reward == NorneRel.Reward.RewardData.RewardType.MapPiece.ToString())
        {
            GiveFreeMapPiece();
        }

        StandardEventWrapper.GetInstance().MarketingAdsPresentComplete(nameof(TeldeTor.MarketingAdsManager.AdsCompany.fyber));
        VideoAdsController.GetInstance().OnRecieveReward.RemoveListener(OnReceivedVideoReward);
        AnalyticsHelper.getInstance().ViewAdvertisement(nameof(Analytics.ScreenType.ChapterGatePopup));
    }

    void GiveFreeMapPiece()
    {
        Debug.Log("Give Free Map Piece");
        initialize(true);
    }

    void rollLotto()
    {
        // A new generator for this gate sets up the search, and the returned result holds its end
        // time.
        TALRORALottoGenerator lottoGenerator = new TALRORALottoGenerator(gateId);
        lottoResult = userProgressCtrl.SetupLotto(lottoGenerator);

        ButtonSearch.gameObject.SetActive(false);
        Searching.gameObject.SetActive(true);
        LockIcon.gameObject.SetActive(true);
        Searching.Initialize();

        // The notification is scheduled for the seconds left until the search ends, cast to a
        // whole number.
        EtceteraAndroid.scheduleNotification((long)((lottoResult.EndTime - DateTime.UtcNow).TotalSeconds), "Jungle Cubes", Localization.T("NotificationMessageForLottoResult"), Localization.T("NotificationActionForLottoResult"));
    }

    void useGoldCallback(bool success)
    {
        // On success the pieces are not granted yet; buyingSeqFinish adds them once the unlock
        // animation, sized by the missing count, ends. A failure changes nothing.
        if (success)
        {
            isOnSequence = true;
            animHelper.SetSeqFinishCallback(buyingSeqFinish);
            Animator animator = animHelper.GetComponent<Animator>();
            animator.SetInteger("UnlockCount", moreMapPieceNeeded);
            animator.SetTrigger("PlayGoldUnlock");
        }
    }

    void buyingSeqFinish()
    {
        AnalyticsHelper.getInstance().GetItem(AnalyticsHelper.ItemType.MapPieces);
        // Pieces are added before initialize so that the rebuilt view reflects them.
        userProgressCtrl.BuyMapPiece(gateId, moreMapPieceNeeded, false);
        initialize();
        StartCoroutine(delayClosePopup(1.0f));
    }
    
    void closePopup()
    {
        // Restores the previous scene state and then asks the level select scene to load a level.
        SceneStateManager.SwitchToPreviousScene();

        MessageData msg = new MessageData();
        msg.To = (int)SceneManager.Scene.LevelSelectScene;
        msg.From = 6;
        msg.EventType = SceneEvent.LoadLevel;

        SceneManager.inst.PushMessageData(msg);

        if (TutorialContent && TutorialContent.gameObject.activeSelf)
        {
            TutorialContent.transform.FindChild("Anim").GetComponent<Animator>().SetTrigger("ToHiding");
        }

        // Dropped on close as well, because OnReceivedVideoReward removes it only when a reward
        // arrives.
        VideoAdsController.GetInstance().OnRecieveReward.RemoveListener(OnReceivedVideoReward);
        PopupInSceneManager.inst.DespawnPopup(this);
    }

    bool checkAndActivateTutorial(int gateId)
    {
        // The tutorial shows only for gate 10001 and only when tutorial content is assigned; the
        // content is then added to the popup's show list.
        if ( 10001 != gateId)
        {
            return false;
        }
        if (TutorialContent)
        {
            TutorialContent.gameObject.SetActive(true);
            ToShowList.Add(TutorialContent);
            return true;
        }
        return false;
    }

    IEnumerator closeAndOpenFakeShop()
    {
        if (isAlreadyClosed)
        {
            yield break;
        }
        else
        {
            isAlreadyClosed = true;
        }

        TutorialContent.Destroy();
        yield return new WaitForSeconds(1.0f);
        VideoAdsController.GetInstance().OnRecieveReward.RemoveListener(OnReceivedVideoReward);
        PopupInSceneManager.inst.DespawnPopup(this);
        PopupInSceneManager.inst.SpawnPopup(PopupType.FakeShopPopup);
    }



    IEnumerator waitToCloseAndOpenFakeShop()
    {
        yield return new WaitForSeconds(4);

        StartCoroutine(closeAndOpenFakeShop());
    }

    private void CheckSceneStateMessage()
    {
        // Messages for this popup state are read every frame, and a Close event closes the popup.
        // All of them are then cleared so each is handled once.
        List<MessageData> msgList = SceneStateManager.GetMessageDataListFromDestination((int)SceneStateManager.SceneStateType.ChapterGatePopup);
        if (msgList != null && msgList.Count > 0)
        {
            Utils.LogWarning("ChapterGatePopup.CheckSceneStateMessage() MSG.Count: " + msgList.Count);

            foreach (MessageData msg in msgList)
            {
                if (msg.EventType == (int)SceneStateManager.SceneEvent.Close)
                {
                    Utils.LogWarning("ChapterGatePopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");
                    closePopup();
                }
            }

            SceneStateManager.ClearMessageDataFromDestination((int)SceneStateManager.SceneStateType.ChapterGatePopup);
        }
    }
}
