/*
 * One row of a friend leaderboard, reused for the player's own score, a friend's score with a
 * send-heart button, an invite-all button or a single invitable friend. Each Setup method sets the
 * visible toggles and clickType, and ProcessInput runs the action clickType names. A sent heart is
 * stored with its time under "SendHeart:" plus the social id, which SetupFriendScore reads back to
 * enforce a cooldown. After each successful single invite the slot replaces itself with the next
 * friend from a shared list of indices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NorneRel.Request;
using UnityEngine;

public class FriendSlot : Button2D
{
	private enum FriendSlotClickType
	{
		None,
		InviteAll,
		InviteFriend,
		SendHeart
	}

	public Transform ToggleInvite;

	public Transform ToggleRegular;

	public Transform ToggleMail;

	public Transform ToggleCrown;

	public Transform ToggleFriendText;

	public Transform ToggleFriendGem;

	public Transform ProfilePicHolder;

	public tk2dTextMesh RankText;

	public TextCtrl ScoreText;

	public TextCtrl NameText;

	private FriendSlotClickType clickType;

	private string socialId = string.Empty;

	private List<int> randomFriendToBeInvitedList;

	public void SetupFriendScore(string socialId, int score, int rank)
	{
		setupBasicScore(score, rank);
		FriendData friendDataBySocialId = PPLSDK.FriendStore.GetFriendDataBySocialId(socialId);
		NameText.Text = friendDataBySocialId.Name;
		PPLSDK.SocialHelper.LoadProfilePicture(socialId, ProfilePicHolder);
		bool canSendHeart = true;
		// A stored time less than the cooldown ago disables the heart; with 5 minutes, a send 3
		// minutes ago gives false. Debug builds use 5 minutes, others the configured value.
		string lastSent = PersistentStorage.GetString("SendHeart:" + socialId);
		if (!string.IsNullOrEmpty(lastSent))
		{
			try
			{
				DateTime dateTime = DateTime.Parse(lastSent);
				int cooldownMinutes = (Debug.isDebugBuild ? 5 : GameConfig.inst.SentHeartToFriendCountDown);
				if ((DateTime.Now - dateTime).TotalMinutes < cooldownMinutes)
				{
					canSendHeart = false;
				}
			}
			catch (Exception)
			{
				Debug.LogError("Cannot Parse String [" + lastSent + "] To DateTime");
				// An unreadable stored time also disables sending rather than allowing it.
				canSendHeart = false;
			}
		}
		setSentHeartButton(canSendHeart);
		NameText.SetColor(new Color(0f, 0f, 0f));
		NameText.SetDropShadowColor(new Color(0.77f, 0.8f, 0.97f));
		// Stored last; ProcessInput and sendHeartToFriendCallback use it as the heart target and
		// storage key.
		this.socialId = socialId;
	}

	public void SetupUserScore(int score, int rank)
	{
		setupBasicScore(score, rank);
		if (PPLSDK.IsLoggedIn)
		{
			NameText.Text = PPLSDK.SocialName;
			PPLSDK.SocialHelper.LoadProfilePicture(PPLSDK.SocialUserId, ProfilePicHolder);
		}
		else
		{
			NameText.Text = "You";
		}
		// The own row never sends hearts; clickType is not set here, so it keeps its previous
		// value.
		ToggleMail.gameObject.SetActive(false);
		NameText.SetColor(new Color(0.65f, 0.93f, 0.97f));
		NameText.SetDropShadowColor(new Color(0.13f, 0.47f, 0.51f));
	}

	public void SetupFriendInviteAll()
	{
		ToggleInvite.gameObject.SetActive(true);
		ToggleFriendText.gameObject.SetActive(true);
		ToggleFriendGem.gameObject.SetActive(true);
		clickType = FriendSlotClickType.InviteAll;
	}

	public void SetupFriendInvite(InvitableFriendData friendData, List<int> randomFriendToBeInvitedList)
	{
		ToggleInvite.gameObject.SetActive(true);
		ToggleFriendText.gameObject.SetActive(false);
		ToggleFriendGem.gameObject.SetActive(false);
		NameText.gameObject.SetActive(true);
		StartCoroutine(loadProfilePic(ProfilePicHolder, friendData.ProfilePictureUrl));
		NameText.Text = friendData.Name;
		NameText.SetColor(new Color(0f, 0f, 0f));
		NameText.SetDropShadowColor(new Color(0.77f, 0.8f, 0.97f));
		clickType = FriendSlotClickType.InviteFriend;
		// For invites socialId holds the invitation id, not a social id.
		socialId = friendData.InvitationId;
		// Kept by reference, so the callback's removals change the caller's list too.
		this.randomFriendToBeInvitedList = randomFriendToBeInvitedList;
	}

	private void setupBasicScore(int score, int rank)
	{
		ToggleInvite.gameObject.SetActive(false);
		NameText.gameObject.SetActive(true);
		ToggleRegular.gameObject.SetActive(true);
		// Crown only for rank 1; N0 formats 12345 as 12,345 with the current culture's separator.
		ToggleCrown.gameObject.SetActive(rank == 1);
		RankText.text = rank.ToString();
		RankText.Commit();
		ScoreText.Text = score.ToString("N0");
	}

	public bool ProcessInput(bool pressed, bool hold, bool released, Ray ray, bool isValid = true)
	{
		// Returning before base.ProcessInput means a None slot passes no input to the base button.
		if (clickType == FriendSlotClickType.None)
		{
			return false;
		}
		// With isValid false the base button still sees the input, but no action runs and false is
		// returned.
		if (base.ProcessInput(pressed, hold, released, ray) && isValid)
		{
			if (clickType == FriendSlotClickType.InviteAll)
			{
				PPLSDK.SocialHelper.Invite("Let's play Jungle Cubes", null, null, "Invite");
				StandardEventWrapper.GetInstance().SendInvite(0);
			}
			else if (clickType == FriendSlotClickType.InviteFriend)
			{
				StandardEventWrapper.GetInstance().SendInvite(1);
				PPLSDK.SocialHelper.Invite("Let's play Jungle Cubes", new string[1] { socialId }, onInviteFriendCallback, "Invite");
			}
			else if (clickType == FriendSlotClickType.SendHeart)
			{
				PPLSDK.RequestCenter.SendToFriend(RequestData.ItemType.Heart, sendHeartToFriendCallback, 0, new string[1] { socialId });
				AchievementManager.SendEventMessage(AchievementEventDefinition.EventDataType.SendHeart, string.Empty);
				FacebookFeedHelper.PostShareHeart();
			}
			return true;
		}
		return false;
	}

	private void onInviteFriendCallback(bool success, string requestId, string[] friendIds)
	{
		// Each success consumes the first index, e.g. [4, 9] shows invitable friend 4 and leaves
		// [9]; a failure or an empty list keeps the current friend.
		if (!success || randomFriendToBeInvitedList.Count == 0)
		{
			return;
		}
		int friendIndex = randomFriendToBeInvitedList.First();
		randomFriendToBeInvitedList.Remove(friendIndex);
		InvitableFriendData socialData = PPLSDK.FriendStore.GetInvitableFriendList().ElementAt(friendIndex);
		SetupFriendInvite(socialData, randomFriendToBeInvitedList);
	}

	private void setSentHeartButton(bool enabled)
	{
		if (enabled)
		{
			clickType = FriendSlotClickType.SendHeart;
		}
		else
		{
			clickType = FriendSlotClickType.None;
		}
		ToggleMail.gameObject.SetActive(enabled);
	}

	private void sendHeartToFriendCallback(bool success, string[] messageIdList)
	{
		if (success)
		{
			setSentHeartButton(false);
			// Same format that DateTime.Parse reads back in SetupFriendScore to start the
			// cooldown.
			PersistentStorage.SetString("SendHeart:" + socialId, DateTime.Now.ToString());
			AnalyticsHelper.getInstance().ViralAction(Analytics.ViralActionType.Action_306_SendHeart);
			StandardEventWrapper.GetInstance().SendMessage(messageIdList, RequestData.ItemType.Heart.ToString());
			AppsFlyerAdsEventTracker tracker = AdsEventCenter.GetInstance().GetTracker<AppsFlyerAdsEventTracker>();
			if (tracker != null)
			{
				tracker.TrackSendHeart();
			}
			else
			{
				Debug.LogError("AppsFlyerAdsEventTracker is null!!! It must be something wrong with it");
			}
		}
	}

	private IEnumerator loadProfilePic(Transform target, string url)
	{
		WWW www = new WWW(url);
		yield return www;
		Texture2D texture = www.texture;
		if (texture != null)
		{
			GameObject image = new GameObject("image");
			SpriteRenderer sp = image.AddComponent<SpriteRenderer>();
			sp.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			sp.sprite.name = "image";
			image.transform.parent = target;
			// Sprite.Create uses 100 pixels per unit, so 100/height makes every picture one unit
			// tall: a 50 px texture is 0.5 units, scaled by 2.
			image.transform.localScale = Vector3.one * 100f / texture.height;
			image.transform.localPosition = Vector3.zero;
			image.transform.localRotation = Quaternion.identity;
			// Same layer as the holder so the same cameras draw it.
			image.layer = target.gameObject.layer;
		}
	}
}
