using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using NorneRel.Analytics.Events.Api;

namespace NorneRel.Analytics.Events.Impl {
	// Base implementation of the Analytics Plugin Framework Event Converter
	public abstract class BaseAnalyticsPluginConverter: IAnalyticsInteractionEvent, IAnalyticsMarketingEvents, IAnalyticsPaymentEvent, IAnalyticsPlugin, IAnalyticsSocialEvents, IAnalyticsTutorialEvent, IAnalyticsUserData, IAnalyticsVirtualEconomyEvents {

		#region Payment Events
		// Send and In-app Purchase Event
		public virtual void IapEvent(PurchaseEventData purchaseEventData) {
			// Store type is lowercased from the enum name, so renaming an enum member changes the
			// reported "store" value.
			this.SendCustomEvent(new CustomEventData{
				eventName = "pl.iap.currency.purchase",
				eventPayload = new Dictionary<string, object> {
					{ "store", purchaseEventData.storeType.ToString().ToLower() },
					{ "product_id", purchaseEventData.productId },
					{ "local_currency", purchaseEventData.localCurrencyType },
					{ "local_price", purchaseEventData.localCurrencyPrice },
					{ "game_currency", purchaseEventData.rewardType },
					{ "game_currency_amount", purchaseEventData.rewardAmount }
				}
			});
		}
		#endregion

		#region Social Events
		// Set some social data for subsequent social events
		protected String socialNetworkName, socialId;
		/// <summary>
		/// Must be called before any social event; until both values are non-empty, login and
		/// logout are dropped and share, invite and message events need at least the network name.
		/// </summary>
		public void SetSocialInfo(IAnalyticsSocialIdentifierData socialNetworkInfo) {
			this.socialNetworkName = socialNetworkInfo.GetSocialNetworkName();
			this.socialId = socialNetworkInfo.GetSocialNetworkId();
		}

		// Send a Social Login Event
		public virtual void SendSocialLoginEvent(string screenId) {
			// Login requires both name and id because the payload carries social_id; a missing id
			// would send an event with no identity.
			if (string.IsNullOrEmpty(this.socialNetworkName) || string.IsNullOrEmpty(this.socialId)) {
				return;
			}

			// The network name becomes part of the event name, e.g. "Facebook" gives
			// "pl.social.facebook.login".
			this.SendCustomEvent(new CustomEventData {
				eventName = string.Format("pl.social.{0}.login", this.socialNetworkName.ToLower()),
				eventPayload = new Dictionary<string, object> {
					{ "social_id", this.socialId },
					{ "screen_id", screenId }
				}
			});
		}
		
		// Send a Social Logout Event
		public virtual void SendSocialLogoutEvent(string screenId) {
			if (string.IsNullOrEmpty(this.socialNetworkName) || string.IsNullOrEmpty(this.socialId)) {
				return;
			}

			this.SendCustomEvent(new CustomEventData {
				eventName = string.Format("pl.social.{0}.logout", this.socialNetworkName.ToLower()),
				eventPayload = new Dictionary<string, object> {
					{ "social_id", this.socialId },
					{ "screen_id", screenId }
				}
			});
		}

		// Send a Social Share Event
		public virtual void SendSocialShareEvent(string screenId, string storyId) {
			// Share only needs the network name, since no social_id goes in the payload.
			if (string.IsNullOrEmpty(this.socialNetworkName)) {
				return;
			}

			// storyId is lowercased into the event name, so a null storyId throws here while the
			// payload keeps its original casing.
			this.SendCustomEvent(new CustomEventData {
				eventName = string.Format("pl.social.{0}.{1}.share", this.socialNetworkName.ToLower(), storyId.ToLower()),
				eventPayload = new Dictionary<string, object> {
					{ "screen_id", screenId },
					{ "story_id", storyId }
				}
			});
		}

		// Send a Social Invite Sent Event
		public virtual void SendSocialInviteSentEvent(string screenId, int friendInviteSentCount, string levelId = null) {
			if (string.IsNullOrEmpty(this.socialNetworkName)) {
				return;
			}
			
			Dictionary<string,object> eventPayload = new Dictionary<string, object> {
				{ "screen_id", screenId }, 
				{ "friend_count", friendInviteSentCount }
			};
			
			// level_id is added only when given, so the key is absent rather than null or empty.
			if (!string.IsNullOrEmpty(levelId)) {
				eventPayload.Add("level_id", levelId);
			}
			
			this.SendCustomEvent(new CustomEventData {
				eventName = string.Format("pl.social.{0}.invite.sent", this.socialNetworkName.ToLower()),
				eventPayload = eventPayload
			});
		}
			
		// Send a Social Message Sent Event
		public virtual void SendSocialMessageSentEvent(string screenId, string messageId, int messageSentCount, string messageType, string levelId = null) {
			if (string.IsNullOrEmpty(this.socialNetworkName)) {
				return;
			}
				
			Dictionary<string,object> eventPayload = new Dictionary<string, object> {
				{ "screen_id", screenId }, 
				{ "message_id", messageId },
				{ "message_count", messageSentCount },
				{ "type", messageType }
			};
			if (!string.IsNullOrEmpty(levelId)) {
				eventPayload.Add("level_id", levelId);
			}
				
			// messageType is lowercased into the event name but sent unchanged as "type", so a
			// null messageType throws.
			this.SendCustomEvent(new CustomEventData {
				eventName = string.Format("pl.social.{0}.message.{1}.sent", this.socialNetworkName.ToLower(), messageType.ToLower()),
				eventPayload = eventPayload
			});
		}
				
		// Send a Social Message Accepted Event
		public virtual void SendSocialMessageAcceptedEvent(string screenId, string messageId, string messageType) {
			if (string.IsNullOrEmpty(this.socialNetworkName)) {
				return;
			}
				
			Dictionary<string,object> eventPayload = new Dictionary<string, object> {
				{ "screen_id", screenId }, 
				{ "message_id", messageId },
				{ "type", messageType }
			};
				
			this.SendCustomEvent(new CustomEventData {
				eventName = string.Format("pl.social.{0}.message.{1}.accepted", this.socialNetworkName.ToLower(), messageType.ToLower()),
				eventPayload = eventPayload
			});
		}
						
		// Send a Social Message Declined Event
		public virtual void SendSocialMessageDeclinedEvent(string screenId, string messageId, string messageType) {
			if (string.IsNullOrEmpty(this.socialNetworkName)) {
				return;
			}
						
			Dictionary<string,object> eventPayload = new Dictionary<string, object> {
				{ "screen_id", screenId }, 
				{ "message_id", messageId },
				{ "type", messageType }
			};
						
			this.SendCustomEvent(new CustomEventData {
				eventName = string.Format("pl.social.{0}.message.{1}.declined", this.socialNetworkName.ToLower(), messageType.ToLower()),
				eventPayload = eventPayload
			});
		}
						
		// Send a Social Rate App Presented Event
		public virtual void SendSocialRateAppPresentedEvent(string screenId, string levelId) {
			// Unlike the other level ids, this one is always sent, even when null.
			this.SendCustomEvent(new CustomEventData {
				eventName = "pl.social.rate_app.presented",
				eventPayload = new Dictionary<string, object> {
					{ "screen_id", screenId }, 
					{ "level_id", levelId }
				}
			});
		}

		// Send a Social Rate App Accepted Event
		public virtual void SendSocialRateAppAcceptedEvent(string screenId) {
			this.SendCustomEvent(new CustomEventData {
				eventName = "pl.social.rate_app.accepted",
				eventPayload = new Dictionary<string, object> {
					{ "screen_id", screenId }
				}
			});
		}
		
		// Send a Social Rate App Declined Event
		public virtual void SendSocialRateAppDeclinedEvent(string screenId) {
			this.SendCustomEvent(new CustomEventData {
				eventName = "pl.social.rate_app.declined",
				eventPayload = new Dictionary<string, object> {
					{ "screen_id", screenId }
				}
			});
		}
		#endregion

		#region Virtual Events
		// Send a Virutal Item Special Offer Presented Event
		public virtual void SendVirtualItemSpecialOfferPresentedEvent(string offerId, string screenId, string levelId = null) {
			Dictionary<string,object> eventPayload = new Dictionary<string, object> {
				{ "offer_id", offerId }, 
				{ "screen_id", screenId }
			};
			
			if (!string.IsNullOrEmpty(levelId)) {
				eventPayload.Add("level_id", levelId);
			}
			
			// offerId is lowercased into the event name, so a null offerId throws; the payload
			// keeps the original casing.
			this.SendCustomEvent(new CustomEventData {
				eventName = string.Format("pl.virtual.special_offer.{0}.presented", offerId.ToLower()),
				eventPayload = eventPayload
			});
		}

		// Send a Virutal Item Special Offer Accepted Event
		public virtual void SendVirtualItemSpecialOfferAcceptedEvent(string offerId, string screenId, string levelId = null) {
			Dictionary<string,object> eventPayload = new Dictionary<string, object> {
				{ "offer_id", offerId }, 
				{ "screen_id", screenId }
			};
			
			if (!string.IsNullOrEmpty(levelId)) {
				eventPayload.Add("level_id", levelId);
			}
			
			this.SendCustomEvent(new CustomEventData {
				eventName = string.Format("pl.virtual.special_offer.{0}.accepted", offerId.ToLower()),
				eventPayload = eventPayload
			});
		} 

		// Send a Virutal Item Special Offer Declined Event
		public virtual void SendVirtualItemSpecialOfferDeclinedEvent(string offerId, string screenId, string levelId = null) {
			Dictionary<string,object> eventPayload = new Dictionary<string, object> {
				{ "offer_id", offerId }, 
				{ "screen_id", screenId }
			};
			
			if (!string.IsNullOrEmpty(levelId)) {
				eventPayload.Add("level_id", levelId);
			}
			
			this.SendCustomEvent(new CustomEventData {
				eventName = string.Format("pl.virtual.special_offer.{0}.declined", offerId.ToLower()),
				eventPayload = eventPayload
			});
		}
		#endregion
		
		#region IAP Events
		// Send a IAP Special Offer Presented Event
		public virtual void SendIapSpecialOfferPresentedEvent(string offerId, string screenId, string levelId = null) {
			Dictionary<string, object> eventPayload = new Dictionary<string, object> {
				{ "offer_id", offerId },
				{ "screen_id", screenId }
			};
			
			if(!string.IsNullOrEmpty(levelId)) {
				eventPayload.Add("level_id", levelId);
			}
			
			this.SendCustomEvent(new CustomEventData {
				eventName = string.Format("pl.iap.special_offer.{0}.presented", offerId.ToLower()),
				eventPayload = eventPayload
			});
		}

		// Send a IAP Special Offer Accepted Event
		public virtual void SendIapSpecialOfferAcceptedEvent(string offerId, int timeRemainingInSeconds = -1) {
			Dictionary<string, object> eventPayload = new Dictionary<string, object> {
				{ "offer_id", offerId }
			};
			
			// The default -1 and zero both mean "not known", so time_remaining is only sent for a
			// positive count.
			if (timeRemainingInSeconds > 0) {
				eventPayload.Add("time_remaining", timeRemainingInSeconds);
			}
			
			this.SendCustomEvent(new CustomEventData {
				eventName = string.Format("pl.iap.special_offer.{0}.accepted", offerId.ToLower()),
				eventPayload = eventPayload
			});
		}

		// Send a IAP Special Offer Declined Event
		public virtual void SendIapSpecialOfferDeclinedEvent(string offerId, int timeRemainingInSeconds = -1) {
			Dictionary<string, object> eventPayload = new Dictionary<string, object> {
				{ "offer_id", offerId }
			};
			
			if (timeRemainingInSeconds > 0) {
				eventPayload.Add("time_remaining", timeRemainingInSeconds);
			}
			
			this.SendCustomEvent(new CustomEventData {
				eventName = string.Format("pl.iap.special_offer.{0}.declined", offerId.ToLower()),
				eventPayload = eventPayload
			});
		}
		#endregion

		#region Marketing Events
		// Track the starting time and mkting network for ad viewings
		protected DateTime startViewAdTime;
		/// <summary>
		/// State for a single ad at a time: starting a new ad overwrites the previous one without
		/// sending it.
		/// </summary>
		protected String networkId, adType, publisherId;
		// Start an ad event
		public virtual void StartMarketingAdEvent(string networkId, string adType, string publisherId = null) {
			// DateTime.Now is local time, so a clock or daylight-saving change during the ad skews
			// total_sec.
			this.startViewAdTime = DateTime.Now;
			this.networkId = networkId;
			this.adType = adType;
			this.publisherId = publisherId;
		}

		// Send a Marketing Ad Presented Event
		public virtual void CompleteMarketingAdEvent(string networkId) {
			// If no ad was started or the last one was already completed, networkId is null and
			// nothing is sent; a mismatched network sends nothing either.
			if (this.networkId != null && this.networkId.Equals(networkId)) {
				Dictionary<string,object> eventPayload = new Dictionary<string, object> {
					{ "network_id", this.networkId },
					{ "total_sec", Math.Ceiling(DateTime.Now.Subtract(this.startViewAdTime).TotalSeconds) },
					{ "type", this.adType }
				};
				
				if (!string.IsNullOrEmpty(this.publisherId)) {
					eventPayload.Add("publisher_id", this.publisherId);
				}
				
				this.SendCustomEvent(new CustomEventData {
					eventName = "pl.marketing.ad.presented",
					eventPayload = eventPayload
				});
			}
			
			// Cleared even on a mismatch, so a completion for the wrong network also discards the
			// pending ad.
			this.networkId = null;
			this.adType = null;
			this.publisherId = null;
		} 
		
		// Send Marketing Push Notification Accepted Event
		public virtual void SendMarketingPushNotificationAcceptedEvent(string pushId, string pushText = null) {
			Dictionary<string, object> eventPayload = new Dictionary<string, object> {
				{ "push_id", pushId }
			};
			
			if (!string.IsNullOrEmpty(pushText)) {
				eventPayload.Add("push_text", pushText);
			}
			
			this.SendCustomEvent(new CustomEventData {
				eventName = string.Format("pl.marketing.push_notification.{0}.accepted", pushId.ToLower()),
				eventPayload = eventPayload
			});
		}
		#endregion
		
		#region Tutorial Events
		// Track the starting time and tutorialId for Tutorial events
		protected String tutorialId;
		/// <summary>
		/// Only one tutorial is tracked; starting another replaces the id and restarts the clock.
		/// </summary>
		protected DateTime startTutorialTime;
		// Notify that a tutorial event has started
		public virtual void StartTutorialEvent(string tutorialId) {
			// An empty id neither sends a start event nor changes the tracked tutorial.
			if (!string.IsNullOrEmpty(tutorialId)) {
				this.tutorialId = tutorialId;
				this.startTutorialTime = DateTime.Now;
				
				Dictionary<string,object> eventPayload = new Dictionary<string, object> {
					{ "tutorial_id", tutorialId }
				};
				
				this.SendCustomEvent(new CustomEventData {
					eventName = string.Format("pl.tutorial.{0}.start", tutorialId.ToLower()),
					eventPayload = eventPayload
				});
			}
		}

		// Send a Tutorial Complete Event
		public virtual void CompleteTutorialEvent(string tutorialId, int gestureCount = -1) {
			// Completion only counts for the tutorial that was started; other ids and repeat calls
			// are ignored.
			if (!string.IsNullOrEmpty(this.tutorialId) && this.tutorialId.Equals(tutorialId)) {
				Dictionary<string,object> eventPayload = new Dictionary<string, object> {
					{ "tutorial_id", tutorialId },
					{ "total_sec", Math.Ceiling(DateTime.Now.Subtract(this.startTutorialTime).TotalSeconds) }
				};
				
				// The default -1 and zero both leave total_gestures out.
				if (gestureCount > 0) {
					eventPayload.Add("total_gestures", gestureCount);
				}
				
				this.SendCustomEvent(new CustomEventData {
					eventName = string.Format("pl.tutorial.{0}.complete", tutorialId.ToLower()),
					eventPayload = eventPayload
				});
				
				// Clearing the id makes a second complete or skip for the same tutorial a no-op.
				this.tutorialId = null;
			}
		}

		// Send a Tutorial Skip Event
		public virtual void SkipTutorialEvent(string tutorialId, int gestureCount = -1) {
			// Same matching rule as completion; skip and complete share the one tracked tutorial.
			if (!string.IsNullOrEmpty(this.tutorialId) && this.tutorialId.Equals(tutorialId)) {
				
				Dictionary<string,object> eventPayload = new Dictionary<string, object> {
					{ "tutorial_id", tutorialId },
					{ "total_sec", Math.Ceiling(DateTime.Now.Subtract(this.startTutorialTime).TotalSeconds) }
				};
				
				if (gestureCount > 0) {
					eventPayload.Add("total_gestures", gestureCount);
				}
				
				this.SendCustomEvent(new CustomEventData {
					eventName = string.Format("pl.tutorial.{0}.skip", tutorialId.ToLower()),
					eventPayload = eventPayload
				});
				
				this.tutorialId = null;
			}
		}
		#endregion
		
		#region Interaction Events
		// Track all of the opened/active screens for interactions and find when they were opened
		protected List<KeyValuePair<string,DateTime>> screenViewStack = new List<KeyValuePair<string,DateTime>>();
		// Track each screen that was opened/activated
		public virtual void StartScreenViewEvent(string screenId) {
			// Newest view goes first, so Find returns the most recent open view of a screen opened
			// more than once.
			this.screenViewStack.Insert(0, new KeyValuePair<string,DateTime>(screenId, DateTime.Now));
		}
		
		// Send a Screen Interaction Event when a screen is closed or no longer active
		public virtual void FinishScreenViewEvent(string screenId, int gestureCount = -1) {
			// Find returns default (null key, DateTime.MinValue) when nothing matches, which the
			// next check detects.
			KeyValuePair<string,DateTime> currentScreenView = this.screenViewStack.Find(x => x.Key == screenId);
			// An unmatched finish sends nothing; a stack entry with a null screenId would also
			// look like default and never finish.
			if (!currentScreenView.Equals(default(KeyValuePair<string,DateTime>))) {
				Dictionary<string,object> eventPayload = new Dictionary<string, object> {
					{ "screen_id", currentScreenView.Key },
					{ "total_sec", Math.Ceiling(DateTime.Now.Subtract(currentScreenView.Value).TotalSeconds) }
				};
				
				if (gestureCount > 0) {
					eventPayload.Add("total_gestures", gestureCount);
				}
				
				this.SendCustomEvent(new CustomEventData {
					eventName = string.Format("pl.screen.{0}.viewed", screenId.ToLower()),
					eventPayload = eventPayload
				});
				// Remove deletes the first equal entry, which is the one just found, leaving older
				// views of the same screen open.
				this.screenViewStack.Remove(currentScreenView);
			}
		}
		
		// Send an Item Click Event
		public virtual void SendItemClickedEvent(string itemId, string screenId) {
			this.SendCustomEvent(new CustomEventData {
				eventName = string.Format("pl.item.{0}.clicked", itemId.ToLower()),
				eventPayload = new Dictionary<string, object> {
					{ "item_id", itemId }, 
					{ "screen_id", screenId }
				}
			});
		}
		
		// Track each Pop-up that was opened and it's container screen
		protected List<KeyValuePair<string, DateTime>> popupViewStack = new List<KeyValuePair<string, DateTime>>();
		// Start a popup interaction event
		public virtual void StartPopupViewEvent(string popupId, string screenId) {
			// Popup and screen are joined as "popupId=screenId", so the same popup on two screens
			// is tracked separately.
			this.popupViewStack.Insert(0, new KeyValuePair<string, DateTime>(string.Format("{0}={1}", popupId, screenId), DateTime.Now));
		}
		
		// Send a Popup Interaction Event if the popup is marked as active
		public virtual void FinishPopupViewEvent(string popupId, string screenId) {
			// The finish call must pass the same popupId and screenId as the start to rebuild the
			// key.
			KeyValuePair<string,DateTime> currentPopupView = this.popupViewStack.Find(x => x.Key == string.Format("{0}={1}", popupId, screenId));
			if (!currentPopupView.Equals(default(KeyValuePair<string,DateTime>))) {
				Dictionary<string,object> eventPayload = new Dictionary<string, object> {
					{ "popup_id", popupId }, 
					{ "screen_id", screenId },
					{ "total_sec", Math.Ceiling(DateTime.Now.Subtract(currentPopupView.Value).TotalSeconds) }
				};
				
				this.SendCustomEvent(new CustomEventData {
					eventName = string.Format("pl.popup.{0}.viewed", popupId.ToLower()),
					eventPayload = eventPayload
				});
				this.popupViewStack.Remove(currentPopupView);
			}
		}
		#endregion

		#region User Data
		// Regular expression for sanitizing campaign/publisher ids for userdata update
		Regex validCharacters = new Regex("[^a-zA-Z0-9_]");
		
		// Set User Data Id using the user data identifer plugin interface
		public virtual void SetUserDataIdentity(IAnalyticsIdentifierData identifierData) {
			UserData data = new UserData();
			// Keys are namespaced by identifier name, e.g. "identifiers.device_id".
			data.Add(string.Format("identifiers.{0}", identifierData.GetIdentifierName()), identifierData.GetIdentifierValue());
			this.UpdateUserData(data);
		}

		// Set User Data Id using the user data property plugin interface
		public virtual void SetUserPropertiesData(IAnalyticsUserPropertesData userPropertiesData) {
			UserData data = new UserData();
			Dictionary<string, object> udProperties = userPropertiesData.GetUserPropertiesData();
			foreach (KeyValuePair<string,object> udProperty in udProperties) {
				// Properties are namespaced by provider, e.g. "facebook.first_name".
				data.Add(string.Format("{0}.{1}", userPropertiesData.GetUserDataProvider(), udProperty.Key), udProperty.Value);
			}
			this.UpdateUserData(data);
		}
		
		// Set User Data Referrer Id for campagin attribution
		public virtual void SetUserDataReferrerId(string publisherName, string campaignName) {
			// Both parts are required; with either missing no referrer is written, leaving any
			// earlier one in place.
			if (!string.IsNullOrEmpty(publisherName) && !string.IsNullOrEmpty(campaignName)) {
				UserData data = new UserData();
				// Every character outside letters, digits and underscore becomes "_", e.g. "Ad
				// Net" and "spring-1" give "Ad_Net.spring_1".
				data.Add("referrer_id", string.Format("{0}.{1}", validCharacters.Replace(publisherName, "_"), validCharacters.Replace(campaignName, "_")));
				this.UpdateUserData(data);
			}
		}

		// Set User Data Referrer Id to "Organic" for no campaign attribution
		public virtual void SetUserDataReferrerIdOrganic() {
			UserData data = new UserData();
			// A fixed value, so it cannot collide with a sanitized referrer, which always contains
			// a dot.
			data.Add("referrer_id", "Organic");
			this.UpdateUserData(data);
		}
		
		// Set User Data Referrer Cost for publisher cost attribution
		public virtual void SetUserDataReferrerCost(double cost = 0) {
			UserData data = new UserData();
			data.Add("referrer_cost", cost);
			this.UpdateUserData(data);
		}
		
		// Keep track of progression for users with Levels
		public virtual void SetUserCurrentLevel(int level) {
			this.UpdateUserData(new UserData {
				{ "level", level }
			});
		}
		
		// Set User Data with a list of equivilent games installed
		public virtual void SetUserDataIxrarexGamesInstalled(string[] bundleId) {
			// Bundle ids are joined with commas; an empty array writes an empty string.
			this.UpdateUserData(new UserData {
				{ "ixrarex.games_installed", string.Join(",", bundleId) }
			});
		}

		// Set User Data with the user's age
		public virtual void SetUserAge(int age) {
			this.UpdateUserData(new UserData {
				{ "age", age }
			});
		}

		// Set User Data with the user's location/city
		public virtual void SetUserLocation(string location) {
			this.UpdateUserData(new UserData {
				{ "location", location }
			});
		}

		// Set User Data with the user's gender
		public virtual void SetUserGender(string gender) {
			this.UpdateUserData(new UserData {
				{ "gender", gender }
			});
		}
		#endregion
		
		#region Plugin Initialization
		// Set the UserId for subsequent events if the SDK Plugin requires a distinction between the user data "Id" and unique userId
		public abstract void SetId(string userId);
		
		// Wrapper method for sending a custom event with the SDK Plugin
		public abstract void SendCustomEvent(CustomEventData eventData);
		
		// Wrapper method for updating user data with the SDK Plugin
		public abstract void UpdateUserData(UserData userData);
		#endregion
	}
}
