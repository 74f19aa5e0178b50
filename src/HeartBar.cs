/*
 * Shows the player's hearts as a row of animated children plus a countdown to the next heart, and
 * opens the refill popup from its add button. Start sets the row up without animation and decides
 * whether the timer starts hidden. Update then polls the user item controller each frame while
 * IsActive is set. Each poll formats the timer, caps the count at the slot limit and hands it to
 * HighlightHearts, which compares it with previousHeart to choose hide, spent or count-up
 * animations.
 */
using System;
using System.Collections;
using UnityEngine;

public class HeartBar : MonoBehaviour {

	public Transform HeartGroup;
	public TextCtrl TimeText;
	public TextCtrl HeartText;
	public Button2D AddHeartsButton;
	public bool IsActive = true;

	private UserItemController userItemController;
	
	private Animator timerAnimator;
	private AnimationHelper helper;
	private bool isTimerShowing;

	private int currentHeart = -1;
	/// <summary>
	/// Starts at 5, so the first HighlightHearts call compares against a full row; with 3 hearts,
	/// children 3 and 4 play heart_hide.
	/// </summary>
	private int previousHeart = 5;
	private bool isUseExtraMaxHeart = false;

	protected bool isRunningHeart;

	public void Init () {

	}

	void Start () {
		if(HeartGroup == null) {
			Debug.LogWarning("No Heart Group assigned to Heart Bar");
			return;
		}

		//need for update extra Max Heart her since there is no gamecontroller
		UpdateMaxHeartNumber();

		timerAnimator = base.transform.FindChild("TimeGrp").FindChild("Anim").GetComponent<Animator>();
		userItemController = UserItemHandler.GetInstance().Controller;

		currentHeart = userItemController.Hearts;
		HighlightHearts(currentHeart, true);
		helper = timerAnimator.gameObject.GetComponent<AnimationHelper>();
		// When hearts are full the timer fades out at once and is marked hidden. Otherwise it is
		// marked shown, so the first UpdateHeart only writes the text and fires no show animation.
		if(userItemController.IsHeartFull()) {
			helper.FadeOut(0);
			this.isTimerShowing = false;
		} else {
			/* force update heart for loading heart bar first time */
			this.isTimerShowing = true;
			this.UpdateHeart();
		}
		
	}

	void Update () {
		if(this.IsActive){
			UpdateHeart();
		}
	}

	/* do updateMaxHeart because game controller is not exist so need to update extra heart max here if did we set it */
	public void UpdateMaxHeartNumber()
	{
		if(UserItemHandler.GetInstance().Controller.GetHeartSlotCount() == PPLSDKConfig.inst.ExtraHeartSlot)
		{
			isUseExtraMaxHeart = true;
		}
	}

	private void UpdateHeart() {
		if(TimeText == null && HeartGroup == null) return;

		TimeSpan timeSpanNextHeart = userItemController.GetTimeToNextHeartFulfilment();

		// The countdown is shown only for a positive time while hearts are not full; every other
		// case takes the hidden branch.
		if(!(timeSpanNextHeart == TimeSpan.Zero) && (!userItemController.IsHeartFull() && timeSpanNextHeart.TotalSeconds >= 0.0)) {
			// The show or hide animation fires only when visibility changes, as tracked by
			// isTimerShowing, so it is not retriggered every frame.
			if(!this.isTimerShowing) {
				timerAnimator.SetTrigger("play");
				timerAnimator.SetBool("show", true);
				this.isTimerShowing = true;
			}
			// The seconds part is bumped by one, so 4 min 30.2 s reads as "+1 in 04:31".
			this.TimeText.Text = "+1 in " + timeSpanNextHeart.Minutes.ToString("00") + ":" + ((int)((double)timeSpanNextHeart.Seconds + 1.0)).ToString("00");
		} else {
			if(this.isTimerShowing) {
				timerAnimator.SetTrigger("play");
				timerAnimator.SetBool("show", false);
				this.isTimerShowing = false;
			}
			this.TimeText.Text = "+1 in 00:00";
		}

		if(isUseExtraMaxHeart)
		{
			updateTimeAndShowHeartData(GameConfig.inst.ExtraTicketSlot);
		}else
		{
			updateTimeAndShowHeartData(GameConfig.inst.HeartSlot);
		}
	}

	public bool ProcessInput(bool pressed, bool hold, bool released, Ray ray) {

		if(TALRORAChartBoostController.GetInstance().IsShowingImpression) {
			return false;
		}

		if(AddHeartsButton != null && AddHeartsButton.ProcessInput(pressed, hold, released, ray)) {
			BriefPopup briefPopupInstacnce = null;
			// The brief popup is looked up before the refill popup is spawned, and only when it is
			// the latest popup. Its reset method then becomes the refill popup's callback.
			if (PopupInSceneManager.inst.GetLatestPopupName() == PopupType.BriefPopup)
			{
				briefPopupInstacnce = (BriefPopup)PopupInSceneManager.inst.GetPopupByType(PopupType.BriefPopup);
			}
			HeartRefillPopup heartRefillPopup = (HeartRefillPopup)PopupInSceneManager.inst.SpawnPopup (PopupType.HeartRefillPopup, "HeartBar");
			if (heartRefillPopup != null) {
				heartRefillPopup.setMode (HeartRefillPopup.HeartRefillPopupMode.FillUpHeartsMode);
			}
			if (briefPopupInstacnce != null) {
				heartRefillPopup.SetupBriefPopupCallBack(briefPopupInstacnce.ResetAllSelectedBoosterAndGold);
			}

			return true;
		}
		return false;
	}

	private void updateTimeAndShowHeartData(int maxHeart)
	{
		currentHeart = userItemController.Hearts;

		int heart = currentHeart;
		// Counts above maxHeart are clamped for display: 7 hearts with a cap of 5 show 5.
		if(userItemController.Hearts <= maxHeart)
		{
			if(userItemController.IsHeartFull())
			{

				this.TimeText.Text = "+1 in 00:00";
			}
		}else if(userItemController.Hearts > maxHeart)
		{
			heart = maxHeart;
		}

		//update heart UI
		HighlightHearts(heart);
	}

	/// <summary>
	/// A lower count hides (first setup) or spends the hearts from count up to previousHeart, and a
	/// higher count starts CountingUpHearts. In extra mode, counts above HeartSlot skip animation,
	/// yet previousHeart is still updated.
	/// </summary>
	protected virtual void HighlightHearts(int count, bool isFirstSetup = false) {

		if(previousHeart == count) {
			return;
		}

		if(!isUseExtraMaxHeart || (isUseExtraMaxHeart && count <= GameConfig.inst.HeartSlot))
		{
			if(previousHeart > count) {

				if(isFirstSetup) {
					for(int i = count; i < previousHeart; i++) {
						HeartGroup.GetChild(i).GetComponent<Animation>().Play("heart_hide");
					}
				} else {
					for(int i = count; i < previousHeart; i++) {
						Debug.Log("HighlightHearts :I = " + i);
						if(!isUseExtraMaxHeart && i < UserItemHandler.GetInstance().Controller.GetHeartSlotCount())
						{
							// The clip is named by position, so going from 5 to 3 plays
							// heart_spent4 and heart_spent5 on children 3 and 4; this runs only
							// outside extra mode and below the slot count.
							HeartGroup.GetChild(i).GetComponent<Animation>().Play("heart_spent"+ (i+1));
						}
					}
				}
			} else if(previousHeart < count) {
				StartCoroutine(CountingUpHearts(previousHeart, count));
			}
		}

		previousHeart = count;
	}

	/// <summary>
	/// Plays heart_get on each child from previousHeart up to count, 0.1 s apart, with
	/// isRunningHeart set meanwhile. Going from 2 to 5 animates three hearts over about 0.3 s.
	/// </summary>
	protected virtual IEnumerator CountingUpHearts(int previousHeart, int count) {
		
		isRunningHeart = true;
		for(int i = previousHeart; i < count; i++) {
			Debug.Log("CountingUpHearts :I = " + i);
			if(!isUseExtraMaxHeart && i < UserItemHandler.GetInstance().Controller.GetHeartSlotCount())
			{
				HeartGroup.GetChild(i).GetComponent<Animation>().Play("heart_get");
			}else if(isUseExtraMaxHeart)
			{
				HeartGroup.GetChild(i).GetComponent<Animation>().Play("heart_get");
			}

			yield return new WaitForSeconds(0.1f);
		}
		isRunningHeart = false;
		yield return null;
	}
}
