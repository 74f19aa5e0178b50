/*
 * Fans analytics calls from the game out to any number of plugins through one lazily created
 * instance. Init builds seven category handlers, exposes them through the properties and records
 * them in a list. AddPlugin then subscribes a plugin to the three primitive events on the outer
 * class and offers it to each handler, which subscribes it only if the plugin implements that
 * handler's category interface. A call on a property or on SetId, SendCustomEvent or
 * UpdateUserData raises the matching private event, so every subscribed plugin receives it in the
 * order plugins were added. Init has to run before AddPlugin, because plugins added earlier are
 * never offered to any category handler.
 */
using System;
using System.Collections.Generic;

using NorneRel.Analytics.Events.Api;

namespace NorneRel.Analytics.Events.Impl
{
	/// <summary>
	/// Keeps one plugin registry for the whole process; the constructor is private, so GetInstance
	/// is the only way to obtain it.
	/// </summary>
	public class AnalyticsGenericEventHelper
	{
		////////////////////////////////////
		/// Fields
		////////////////////////////////////
		private List<IAnalyticsPlugin> analyticsPluginList;
		/// <summary>
		/// Filled only by Init, in the order payment, virtual economy, marketing, social, tutorial,
		/// interaction, user data, and AddPlugin walks it in that order. While it is empty,
		/// AddPlugin registers the plugin with no category at all.
		/// </summary>
		private List<IAnalyticsPluginEventHandler> analyticsPluginHandlerList;
		/// <summary>
		/// Set by Init and placed before every custom event name; stays null if Init was never
		/// called.
		/// </summary>
		private string gamePrefix;
		/// <summary>
		/// Last value passed to SetId; AddPlugin replays it to each new plugin unless it is null.
		/// </summary>
		private string userId;

		////////////////////////////////////
		/// Properties
		////////////////////////////////////
		public IAnalyticsPaymentEvent Payment { get; private set; }
		/// <summary>
		/// Like Payment and the other category properties, this is null until Init runs, so calling
		/// through it before then throws NullReferenceException. Each property holds a handler that
		/// also implements IAnalyticsPluginEventHandler, which Init relies on when it fills the
		/// handler list.
		/// </summary>
		public IAnalyticsVirtualEconomyEvents VirtualEconomy { get; private set; }
		public IAnalyticsSocialEvents Social { get; private set; }
		public IAnalyticsMarketingEvents Marketing { get; private set; }
		public IAnalyticsTutorialEvent Tutorial { get; private set; }
		public IAnalyticsInteractionEvent Interaction { get; private set; }
		public IAnalyticsUserData UserData { get; private set; }

		////////////////////////////////////
		/// Constructors
		////////////////////////////////////
		private AnalyticsGenericEventHelper()
		{
			analyticsPluginList = new List<IAnalyticsPlugin>();
			// The handler list stays empty until Init adds to it.
			analyticsPluginHandlerList = new List<IAnalyticsPluginEventHandler>();
		}

		////////////////////////////////////
		/// Public API
		////////////////////////////////////
		private static AnalyticsGenericEventHelper inst = null;
		/// <summary>
		/// Creates the instance on the first call and returns that same object on every later call;
		/// nothing resets inst, so plugins, prefix and user id last for the rest of the process.
		/// </summary>
		public static AnalyticsGenericEventHelper
			GetInstance()
		{
			if (inst == null)
			{
				inst = new AnalyticsGenericEventHelper();
			}

			return inst;
		}

		/// <summary>
		/// Calling Init a second time replaces the properties with new handlers but leaves the old
		/// ones in the list. Plugins added afterwards are subscribed to both sets while callers
		/// reach only the new set, and plugins added before the second call stay on the old
		/// handlers only.
		/// </summary>
		public void Init(string gamePrefix)
		{
			this.gamePrefix = gamePrefix;

			// New handlers start with no subscribers, so plugins added before this call are not
			// carried over to them.
			Payment = new PaymentEventHandler();
			VirtualEconomy = new VirtualEconomyEventHandler();
			Social = new SocialEventHandler();
			Marketing = new MarketingEventHandler();
			Tutorial = new TutorialEventHandler();
			Interaction = new InteractionEventHandler();
			UserData = new UserDataHandler();

			// These as-casts do not yield null, because every handler class below implements
			// IAnalyticsPluginEventHandler; a handler class without it would add null here, and
			// AddPlugin would throw when it reached that entry.
			analyticsPluginHandlerList.Add(Payment as IAnalyticsPluginEventHandler);
			analyticsPluginHandlerList.Add(VirtualEconomy as IAnalyticsPluginEventHandler);
			analyticsPluginHandlerList.Add(Marketing as IAnalyticsPluginEventHandler);
			analyticsPluginHandlerList.Add(Social as IAnalyticsPluginEventHandler);
			analyticsPluginHandlerList.Add(Tutorial as IAnalyticsPluginEventHandler);
			analyticsPluginHandlerList.Add(Interaction as IAnalyticsPluginEventHandler);
			analyticsPluginHandlerList.Add(UserData as IAnalyticsPluginEventHandler);
		}

		/// <summary>
		/// Registers the plugin in three steps: primitive events, replay of a known user id, then
		/// each category handler. Duplicates are not checked, so adding the same plugin twice
		/// subscribes it twice and every event reaches it twice.
		/// </summary>
		public void AddPlugin(IAnalyticsPlugin analyticsPlugin)
		{
			this.analyticsPluginList.Add(analyticsPlugin);

			// Subscribing before the replay below means the plugin is already in OnSetIdEvent when
			// SetId is next called, so it sees every later change of id.
			this.RegisterPrimitiveAnalyticEvents(analyticsPlugin);

			// Example: after SetId("u42") and then AddPlugin(p), p gets SetId("u42") here
			// directly, while plugins added before SetId received it through OnSetIdEvent. If
			// SetId was last called with null, nothing is replayed.
			if (userId != null)
			{
				analyticsPlugin.SetId(userId);
			}

			// Each handler decides for itself whether the plugin implements its category
			// interface; a plugin that implements none of them still receives the three primitive
			// events.
			for (int i = 0; i < analyticsPluginHandlerList.Count; ++i)
			{
				analyticsPluginHandlerList[i].RegisterPlugin(analyticsPlugin);
			}
		}

		////////////////////////////////////
		/// Public API for Analytics Events
		////////////////////////////////////
		private void RegisterPrimitiveAnalyticEvents(IAnalyticsPlugin analyticsPlugin)
		{
			// No cast is needed, since SetId, SendCustomEvent and UpdateUserData are called on
			// IAnalyticsPlugin itself, so every plugin gets these three events. The delegates bind
			// to this plugin instance, and nothing in this class removes them again.
			this.OnSetIdEvent += analyticsPlugin.SetId;
			this.OnSendCustomEvent += analyticsPlugin.SendCustomEvent;
			this.OnUpdateUserDataEvent += analyticsPlugin.UpdateUserData;
		}

		/// <summary>
		/// Each subscriber is one plugin's SetId, called in the order the plugins were added.
		/// </summary>
		private event Action<string> OnSetIdEvent;
		public void SetId(string userId)
		{
			// Stored before raising so the value is available for replay even when no plugin is
			// subscribed yet.
			this.userId = userId;

			// An event with no subscribers is null, and invoking it would throw
			// NullReferenceException; the same guard precedes every raise in this file. If one
			// subscriber throws, the ones after it are not called.
			if (this.OnSetIdEvent != null)
			{
				this.OnSetIdEvent(userId);
			}
		}

		private event Action<CustomEventData> OnSendCustomEvent;
		public void SendCustomEvent(CustomEventData eventData)
		{
			// Builds a new object instead of editing the caller's, so the caller's name stays
			// unprefixed and can be sent again without gaining a second prefix.
			CustomEventData prefixedEventData = new CustomEventData();

			// Example: with gamePrefix "runner" and eventName "level_end", the plugins see
			// "runner.level_end". Before Init, gamePrefix is null, which string.Format renders as
			// empty, giving ".level_end".
			prefixedEventData.eventName = string.Format("{0}.{1}", gamePrefix, eventData.eventName);
			// The dictionary is copied at top level only, so plugins that add or remove keys do
			// not change the caller's payload, though they share the value objects. A null
			// eventPayload makes this constructor throw ArgumentNullException before any plugin is
			// called.
			prefixedEventData.eventPayload = new Dictionary<string, object>(eventData.eventPayload);

			if (this.OnSendCustomEvent != null)
			{
				// All plugins receive the same prefixedEventData instance, so a change one plugin
				// makes to it is seen by the plugins after it.
				this.OnSendCustomEvent(prefixedEventData);
			}
		}

		private event Action<UserData> OnUpdateUserDataEvent;
		/// <summary>
		/// Passed through unchanged and not stored, so plugins added later do not receive earlier
		/// user data, unlike the user id.
		/// </summary>
		public void UpdateUserData(UserData userData)
		{
			if (this.OnUpdateUserDataEvent != null)
			{
				this.OnUpdateUserDataEvent(userData);
			}
		}

		////////////////////////////////////
		/// Event Handler internal classes
		////////////////////////////////////
		private class MarketingEventHandler : IAnalyticsMarketingEvents, IAnalyticsPluginEventHandler
		{
			/// <summary>
			/// Plugins that do not implement IAnalyticsMarketingEvents are skipped without error;
			/// every handler's RegisterPlugin follows this same pattern.
			/// </summary>
			public void RegisterPlugin(IAnalyticsPlugin analyticsPlugin)
			{
				IAnalyticsMarketingEvents marketingPlugin = analyticsPlugin as IAnalyticsMarketingEvents;
				if (marketingPlugin == null)
				{
					return;
				}

				this.OnStartMarketingAdEvent += marketingPlugin.StartMarketingAdEvent;
				this.OnCompleteMarketingAdEvent += marketingPlugin.CompleteMarketingAdEvent;
				this.OnSendMarketingPushNotificationAcceptedEvent += marketingPlugin.SendMarketingPushNotificationAcceptedEvent;
			}

			/// <summary>
			/// Removes exactly the delegates RegisterPlugin added: a fresh method-group delegate
			/// compares equal to the subscribed one because it has the same target and method.
			/// Removing a plugin that was never registered leaves the events unchanged, and a
			/// plugin registered twice needs two calls to be fully removed.
			/// </summary>
			public void UnregisterPlugin(IAnalyticsPlugin analyticsPlugin)
			{
				IAnalyticsMarketingEvents marketingPlugin = analyticsPlugin as IAnalyticsMarketingEvents;
				if (marketingPlugin == null)
				{
					return;
				}

				this.OnStartMarketingAdEvent -= marketingPlugin.StartMarketingAdEvent;
				this.OnCompleteMarketingAdEvent -= marketingPlugin.CompleteMarketingAdEvent;
				this.OnSendMarketingPushNotificationAcceptedEvent -= marketingPlugin.SendMarketingPushNotificationAcceptedEvent;
			}

			private event Action<string, string, string> OnStartMarketingAdEvent;
			/// <summary>
			/// publisherId defaults to null and is forwarded as is; this handler neither checks nor
			/// changes any argument.
			/// </summary>
			public void StartMarketingAdEvent(string networkId, string adType, string publisherId = null)
			{
				if (OnStartMarketingAdEvent != null)
				{
					OnStartMarketingAdEvent(networkId, adType, publisherId);
				}
			}

			private event Action<string> OnCompleteMarketingAdEvent;
			public void CompleteMarketingAdEvent(string networkId)
			{
				if (OnCompleteMarketingAdEvent != null)
				{
					OnCompleteMarketingAdEvent(networkId);
				}
			}

			private event Action<string, string> OnSendMarketingPushNotificationAcceptedEvent;
			public void SendMarketingPushNotificationAcceptedEvent(string pushId, string pushText = null)
			{
				if (OnSendMarketingPushNotificationAcceptedEvent != null)
				{
					OnSendMarketingPushNotificationAcceptedEvent(pushId, pushText);
				}
			}
		}

		/// <summary>
		/// Unlike the other handlers, this one changes the data before forwarding it.
		/// </summary>
		private class PaymentEventHandler : IAnalyticsPaymentEvent, IAnalyticsPluginEventHandler
		{
			public void RegisterPlugin(IAnalyticsPlugin analyticsPlugin)
			{
				IAnalyticsPaymentEvent paymentEventHandler = analyticsPlugin as IAnalyticsPaymentEvent;
				if (paymentEventHandler == null)
				{
					return;
				}

				this.OnIapEvent += paymentEventHandler.IapEvent;
			}

			public void UnregisterPlugin(IAnalyticsPlugin analyticsPlugin)
			{
				IAnalyticsPaymentEvent paymentEventHandler = analyticsPlugin as IAnalyticsPaymentEvent;
				if (paymentEventHandler == null)
				{
					return;
				}

				this.OnIapEvent -= paymentEventHandler.IapEvent;
			}

			private event Action<PurchaseEventData> OnIapEvent;
			public void IapEvent(PurchaseEventData purchaseEventData)
			{
				// Rounds the local price to two decimals, with halves going away from zero: 0.125
				// becomes 0.13, -0.125 becomes -0.13 and 4.994 becomes 4.99. The rounded value is
				// written back into purchaseEventData before any plugin sees it, and the rounding
				// happens even when no plugin is subscribed.
				purchaseEventData.localCurrencyPrice = System.Math.Round(purchaseEventData.localCurrencyPrice, 2, MidpointRounding.AwayFromZero);

				if (OnIapEvent != null)
				{
					OnIapEvent(purchaseEventData);
				}
			}
		}

		/// <summary>
		/// Forwards eleven social calls to plugins that implement IAnalyticsSocialEvents.
		/// </summary>
		private class SocialEventHandler : IAnalyticsSocialEvents, IAnalyticsPluginEventHandler
		{
			public SocialEventHandler()
			{
			}

			public void RegisterPlugin(IAnalyticsPlugin analyticsPlugin)
			{
				IAnalyticsSocialEvents socialPluginHandler = analyticsPlugin as IAnalyticsSocialEvents;
				if (socialPluginHandler == null)
				{
					return;
				}

				// Each of the eleven events gets the plugin method of the same name.
				// UnregisterPlugin below must list the same pairs, or a removed plugin keeps
				// receiving the calls that were left out.
				this.OnSetSocialInfo += socialPluginHandler.SetSocialInfo;
				this.OnSendSocialLoginEvent += socialPluginHandler.SendSocialLoginEvent;
				this.OnSendSocialLogoutEvent += socialPluginHandler.SendSocialLogoutEvent;
				this.OnSendSocialShareEvent += socialPluginHandler.SendSocialShareEvent;
				this.OnSendSocialInviteSentEvent += socialPluginHandler.SendSocialInviteSentEvent;
				this.OnSendSocialMessageSentEvent += socialPluginHandler.SendSocialMessageSentEvent;
				this.OnSendSocialMessageAcceptedEvent += socialPluginHandler.SendSocialMessageAcceptedEvent;
				this.OnSendSocialMessageDeclinedEvent += socialPluginHandler.SendSocialMessageDeclinedEvent;
				this.OnSendSocialRateAppPresentedEvent += socialPluginHandler.SendSocialRateAppPresentedEvent;
				this.OnSendSocialRateAppAcceptedEvent += socialPluginHandler.SendSocialRateAppAcceptedEvent;
				this.OnSendSocialRateAppDeclinedEvent += socialPluginHandler.SendSocialRateAppDeclinedEvent;
			}

			public void UnregisterPlugin(IAnalyticsPlugin analyticsPlugin)
			{
				IAnalyticsSocialEvents socialPluginHandler = analyticsPlugin as IAnalyticsSocialEvents;
				if (socialPluginHandler == null)
				{
					return;
				}

				this.OnSetSocialInfo -= socialPluginHandler.SetSocialInfo;
				this.OnSendSocialLoginEvent -= socialPluginHandler.SendSocialLoginEvent;
				this.OnSendSocialLogoutEvent -= socialPluginHandler.SendSocialLogoutEvent;
				this.OnSendSocialShareEvent -= socialPluginHandler.SendSocialShareEvent;
				this.OnSendSocialInviteSentEvent -= socialPluginHandler.SendSocialInviteSentEvent;
				this.OnSendSocialMessageSentEvent -= socialPluginHandler.SendSocialMessageSentEvent;
				this.OnSendSocialMessageAcceptedEvent -= socialPluginHandler.SendSocialMessageAcceptedEvent;
				this.OnSendSocialMessageDeclinedEvent -= socialPluginHandler.SendSocialMessageDeclinedEvent;
				this.OnSendSocialRateAppPresentedEvent -= socialPluginHandler.SendSocialRateAppPresentedEvent;
				this.OnSendSocialRateAppAcceptedEvent -= socialPluginHandler.SendSocialRateAppAcceptedEvent;
				this.OnSendSocialRateAppDeclinedEvent -= socialPluginHandler.SendSocialRateAppDeclinedEvent;
			}

			private event Action<IAnalyticsSocialIdentifierData> OnSetSocialInfo;
			public void SetSocialInfo(IAnalyticsSocialIdentifierData socialNetworkInfo)
			{
				if (this.OnSetSocialInfo != null)
				{
					this.OnSetSocialInfo(socialNetworkInfo);
				}
			}

			private event Action<string> OnSendSocialLoginEvent;
			public void SendSocialLoginEvent(string screenId)
			{
				if (this.OnSendSocialLoginEvent != null)
				{
					this.OnSendSocialLoginEvent(screenId);
				}
			}

			private event Action<string> OnSendSocialLogoutEvent;
			public void SendSocialLogoutEvent(string screenId)
			{
				if (this.OnSendSocialLogoutEvent != null)
				{
					this.OnSendSocialLogoutEvent(screenId);
				}
			}

			private event Action<string, string> OnSendSocialShareEvent;
			public void SendSocialShareEvent(string screenId, string storyId)
			{
				if (this.OnSendSocialShareEvent != null)
				{
					this.OnSendSocialShareEvent(screenId, storyId);
				}
			}

			private event Action<string, int, string> OnSendSocialInviteSentEvent;
			/// <summary>
			/// friendInviteSentCount is forwarded without a range check, and levelId arrives as
			/// null when omitted.
			/// </summary>
			public void SendSocialInviteSentEvent(string screenId, int friendInviteSentCount, string levelId = null)
			{
				if (this.OnSendSocialInviteSentEvent != null)
				{
					this.OnSendSocialInviteSentEvent(screenId, friendInviteSentCount, levelId);
				}
			}

			/// <summary>
			/// A named delegate for the five-parameter message event; its parameter list must match
			/// the plugin's SendSocialMessageSentEvent, or the subscription in RegisterPlugin does
			/// not compile.
			/// </summary>
			private delegate void SendSocialMessageSentDelegate(string screenId, string messageId, int messageSentCount, string messageType, string levelId);
			private event SendSocialMessageSentDelegate OnSendSocialMessageSentEvent;
			public void SendSocialMessageSentEvent(string screenId, string messageId, int messageSentCount, string messageType = null, string levelId = null)
			{
				if (OnSendSocialMessageSentEvent != null)
				{
					OnSendSocialMessageSentEvent(screenId, messageId, messageSentCount, messageType, levelId);
				}
			}

			private event Action<string, string, string> OnSendSocialMessageAcceptedEvent;
			public void SendSocialMessageAcceptedEvent(string screenId, string messageId, string messageType = null)
			{
				if (this.OnSendSocialMessageAcceptedEvent != null)
				{
					this.OnSendSocialMessageAcceptedEvent(screenId, messageId, messageType);
				}
			}

			private event Action<string, string, string> OnSendSocialMessageDeclinedEvent;
			public void SendSocialMessageDeclinedEvent(string screenId, string messageId, string messageType = null)
			{
				if (this.OnSendSocialMessageDeclinedEvent != null)
				{
					this.OnSendSocialMessageDeclinedEvent(screenId, messageId, messageType);
				}
			}

			private event Action<string, string> OnSendSocialRateAppPresentedEvent;
			public void SendSocialRateAppPresentedEvent(string screenId, string levelId)
			{
				if (this.OnSendSocialRateAppPresentedEvent != null)
				{
					this.OnSendSocialRateAppPresentedEvent(screenId, levelId);
				}
			}

			private event Action<string> OnSendSocialRateAppAcceptedEvent;
			public void SendSocialRateAppAcceptedEvent(string screenId)
			{
				if (this.OnSendSocialRateAppAcceptedEvent != null)
				{
					this.OnSendSocialRateAppAcceptedEvent(screenId);
				}
			}

			private event Action<string> OnSendSocialRateAppDeclinedEvent;
			public void SendSocialRateAppDeclinedEvent(string screenId)
			{
				if (this.OnSendSocialRateAppDeclinedEvent != null)
				{
					this.OnSendSocialRateAppDeclinedEvent(screenId);
				}
			}
		}

		/// <summary>
		/// Forwards start, complete and skip calls to plugins that implement
		/// IAnalyticsTutorialEvent.
		/// </summary>
		private class TutorialEventHandler : IAnalyticsPluginEventHandler, IAnalyticsTutorialEvent
		{
			public void RegisterPlugin(IAnalyticsPlugin analyticsPlugin)
			{
				IAnalyticsTutorialEvent tutorialEventHandler = analyticsPlugin as IAnalyticsTutorialEvent;
				if (tutorialEventHandler == null)
				{
					return;
				}

				this.OnStartTutorialEvent += tutorialEventHandler.StartTutorialEvent;
				this.OnCompleteTutorialEvent += tutorialEventHandler.CompleteTutorialEvent;
				this.OnSkipTutorialEvent += tutorialEventHandler.SkipTutorialEvent;
			}

			public void UnregisterPlugin(IAnalyticsPlugin analyticsPlugin)
			{
				IAnalyticsTutorialEvent tutorialEventHandler = analyticsPlugin as IAnalyticsTutorialEvent;
				if (tutorialEventHandler == null)
				{
					return;
				}

				this.OnStartTutorialEvent -= tutorialEventHandler.StartTutorialEvent;
				this.OnCompleteTutorialEvent -= tutorialEventHandler.CompleteTutorialEvent;
				this.OnSkipTutorialEvent -= tutorialEventHandler.SkipTutorialEvent;
			}

			private event Action<string> OnStartTutorialEvent;
			public void StartTutorialEvent(string tutorialId)
			{
				if (this.OnStartTutorialEvent != null)
				{
					this.OnStartTutorialEvent(tutorialId);
				}
			}

			private event Action<string, int> OnCompleteTutorialEvent;
			/// <summary>
			/// gestureCount is -1 when the caller omits it, and that -1 reaches the plugins
			/// unchanged. When the call goes through the IAnalyticsTutorialEvent property, C# takes
			/// the default from the interface declaration, not from this one.
			/// </summary>
			public void CompleteTutorialEvent(string tutorialId, int gestureCount = -1)
			{
				if (this.OnCompleteTutorialEvent != null)
				{
					this.OnCompleteTutorialEvent(tutorialId, gestureCount);
				}
			}

			private event Action<string, int> OnSkipTutorialEvent;
			public void SkipTutorialEvent(string tutorialId, int gestureCount = -1)
			{
				if (this.OnSkipTutorialEvent != null)
				{
					this.OnSkipTutorialEvent(tutorialId, gestureCount);
				}
			}
		}

		/// <summary>
		/// Forwards ten user-data setters to plugins that implement IAnalyticsUserData; no value is
		/// kept, so a plugin added later does not see earlier calls.
		/// </summary>
		public class UserDataHandler : IAnalyticsPluginEventHandler, IAnalyticsUserData
		{
			public void RegisterPlugin(IAnalyticsPlugin analyticsPlugin)
			{
				IAnalyticsUserData userDataHandler = analyticsPlugin as IAnalyticsUserData;
				if (userDataHandler == null)
				{
					return;
				}
					
				this.OnSetUserDataIdentity += userDataHandler.SetUserDataIdentity;
				this.OnSetUserPropertiesData += userDataHandler.SetUserPropertiesData;
				this.OnSetUserDataReferrerId += userDataHandler.SetUserDataReferrerId;
				this.OnSetUserDataReferrerIdOrganic += userDataHandler.SetUserDataReferrerIdOrganic;
				this.OnSetUserDataReferrerCost += userDataHandler.SetUserDataReferrerCost;
				// The event is named OnSetUserDataCurrentLevel but is bound to the plugin's
				// SetUserCurrentLevel. The names differ, so keep this exact pairing here and in
				// UnregisterPlugin when editing.
				this.OnSetUserDataCurrentLevel += userDataHandler.SetUserCurrentLevel;
				this.OnSetUserDataIxrarexGamesInstalled += userDataHandler.SetUserDataIxrarexGamesInstalled;
				this.OnSetUserAge += userDataHandler.SetUserAge;
				this.OnSetUserLocation += userDataHandler.SetUserLocation;
				this.OnSetUserGender += userDataHandler.SetUserGender;
			}

			public void UnregisterPlugin(IAnalyticsPlugin analyticsPlugin)
			{
				IAnalyticsUserData userDataHandler = analyticsPlugin as IAnalyticsUserData;
				if (userDataHandler == null)
				{
					return;
				}

				this.OnSetUserDataIdentity -= userDataHandler.SetUserDataIdentity;
				this.OnSetUserPropertiesData -= userDataHandler.SetUserPropertiesData;
				this.OnSetUserDataReferrerId -= userDataHandler.SetUserDataReferrerId;
				this.OnSetUserDataReferrerIdOrganic -= userDataHandler.SetUserDataReferrerIdOrganic;
				this.OnSetUserDataReferrerCost -= userDataHandler.SetUserDataReferrerCost;
				this.OnSetUserDataCurrentLevel -= userDataHandler.SetUserCurrentLevel;
				this.OnSetUserDataIxrarexGamesInstalled -= userDataHandler.SetUserDataIxrarexGamesInstalled;
				this.OnSetUserAge -= userDataHandler.SetUserAge;
				this.OnSetUserLocation -= userDataHandler.SetUserLocation;
				this.OnSetUserGender -= userDataHandler.SetUserGender;
			}

			private event Action<IAnalyticsIdentifierData> OnSetUserDataIdentity;
			public void SetUserDataIdentity(IAnalyticsIdentifierData identifierData)
			{
				if (this.OnSetUserDataIdentity != null)
				{
					this.OnSetUserDataIdentity(identifierData);
				}
			}

			private event Action<IAnalyticsUserPropertesData> OnSetUserPropertiesData;
			public void SetUserPropertiesData(IAnalyticsUserPropertesData userPropertiesData)
			{
				if (this.OnSetUserPropertiesData != null)
				{
					this.OnSetUserPropertiesData(userPropertiesData);
				}	
			}

			private event Action<string, string> OnSetUserDataReferrerId;
			public void SetUserDataReferrerId(string publisherName, string campaignName)
			{
				if (this.OnSetUserDataReferrerId != null)
				{
					this.OnSetUserDataReferrerId(publisherName, campaignName);
				}
			}

			/// <summary>
			/// A parameterless event: the call carries no data, only the fact that it happened.
			/// </summary>
			private event Action OnSetUserDataReferrerIdOrganic;
			public void SetUserDataReferrerIdOrganic()
			{
				if (this.OnSetUserDataReferrerIdOrganic != null)
				{
					this.OnSetUserDataReferrerIdOrganic();
				}
			}

			private event Action<double> OnSetUserDataReferrerCost;
			/// <summary>
			/// cost defaults to 0, so an omitted cost reaches plugins as 0 instead of being left
			/// out.
			/// </summary>
			public void SetUserDataReferrerCost(double cost = 0)
			{
				if (this.OnSetUserDataReferrerCost != null)
				{
					this.OnSetUserDataReferrerCost(cost);
				}
			}

			private event Action<int> OnSetUserDataCurrentLevel;
			public void SetUserCurrentLevel(int level)
			{
				if (this.OnSetUserDataCurrentLevel != null)
				{
					this.OnSetUserDataCurrentLevel(level);
				}
			}

			private event Action<string[]> OnSetUserDataIxrarexGamesInstalled;
			/// <summary>
			/// The array reference is passed as is, so every plugin sees the same array, and a
			/// change one makes to its elements is visible to the rest and to the caller.
			/// </summary>
			public void SetUserDataIxrarexGamesInstalled(string[] bundleId)
			{
				if (this.OnSetUserDataIxrarexGamesInstalled != null)
				{
					this.OnSetUserDataIxrarexGamesInstalled(bundleId);
				}
			}

			private event Action<int> OnSetUserAge;
			public void SetUserAge(int age)
			{
				if (this.OnSetUserAge != null)
				{
					this.OnSetUserAge(age);
				}
			}

			private event Action<string> OnSetUserLocation;
			public void SetUserLocation(string location)
			{
				if (this.OnSetUserLocation != null)
				{
					this.OnSetUserLocation(location);
				}
			}

			private event Action<string> OnSetUserGender;
			public void SetUserGender(string gender)
			{
				if (this.OnSetUserGender != null)
				{
					this.OnSetUserGender(gender);
				}
			}
		}

		/// <summary>
		/// Forwards six special-offer calls, three for virtual items and three for in-app purchase
		/// offers, to plugins that implement IAnalyticsVirtualEconomyEvents.
		/// </summary>
		private class VirtualEconomyEventHandler : IAnalyticsPluginEventHandler, IAnalyticsVirtualEconomyEvents
		{
			public void RegisterPlugin(IAnalyticsPlugin analyticsPlugin)
			{
				IAnalyticsVirtualEconomyEvents virtualEconomyPluginHandler = analyticsPlugin as IAnalyticsVirtualEconomyEvents;
				if (virtualEconomyPluginHandler == null)
				{
					return;
				}

				this.OnSendVirtualItemSpecialOfferPresentedEvent += virtualEconomyPluginHandler.SendVirtualItemSpecialOfferPresentedEvent;
				this.OnSendVirtualItemSpecialOfferAcceptedEvent += virtualEconomyPluginHandler.SendVirtualItemSpecialOfferAcceptedEvent;
				this.OnSendVirtualItemSpecialOfferDeclinedEvent += virtualEconomyPluginHandler.SendVirtualItemSpecialOfferDeclinedEvent;
				this.OnSendIapSpecialOfferPresentedEvent += virtualEconomyPluginHandler.SendIapSpecialOfferPresentedEvent;
				this.OnSendIapSpecialOfferAcceptedEvent += virtualEconomyPluginHandler.SendIapSpecialOfferAcceptedEvent;
				this.OnSendIapSpecialOfferDeclinedEvent += virtualEconomyPluginHandler.SendIapSpecialOfferDeclinedEvent;
			}

			public void UnregisterPlugin(IAnalyticsPlugin analyticsPlugin)
			{
				IAnalyticsVirtualEconomyEvents virtualEconomyPluginHandler = analyticsPlugin as IAnalyticsVirtualEconomyEvents;
				if (virtualEconomyPluginHandler == null)
				{
					return;
				}

				this.OnSendVirtualItemSpecialOfferPresentedEvent -= virtualEconomyPluginHandler.SendVirtualItemSpecialOfferPresentedEvent;
				this.OnSendVirtualItemSpecialOfferAcceptedEvent -= virtualEconomyPluginHandler.SendVirtualItemSpecialOfferAcceptedEvent;
				this.OnSendVirtualItemSpecialOfferDeclinedEvent -= virtualEconomyPluginHandler.SendVirtualItemSpecialOfferDeclinedEvent;
				this.OnSendIapSpecialOfferPresentedEvent -= virtualEconomyPluginHandler.SendIapSpecialOfferPresentedEvent;
				this.OnSendIapSpecialOfferAcceptedEvent -= virtualEconomyPluginHandler.SendIapSpecialOfferAcceptedEvent;
				this.OnSendIapSpecialOfferDeclinedEvent -= virtualEconomyPluginHandler.SendIapSpecialOfferDeclinedEvent;
			}

			private event Action<string, string, string> OnSendVirtualItemSpecialOfferPresentedEvent;
			public void SendVirtualItemSpecialOfferPresentedEvent(string offerId, string screenId, string levelId = null)
			{
				if (this.OnSendVirtualItemSpecialOfferPresentedEvent != null)
				{
					this.OnSendVirtualItemSpecialOfferPresentedEvent(offerId, screenId, levelId);
				}
			}

			private event Action<string, string, string> OnSendVirtualItemSpecialOfferAcceptedEvent;
			public void SendVirtualItemSpecialOfferAcceptedEvent(string offerId, string screenId, string levelId = null)
			{
				if (this.OnSendVirtualItemSpecialOfferAcceptedEvent != null)
				{
					this.OnSendVirtualItemSpecialOfferAcceptedEvent(offerId, screenId, levelId);
				}
			}

			private event Action<string, string, string> OnSendVirtualItemSpecialOfferDeclinedEvent;
			public void SendVirtualItemSpecialOfferDeclinedEvent(string offerId, string screenId, string levelId = null)
			{
				if (this.OnSendVirtualItemSpecialOfferDeclinedEvent != null)
				{
					this.OnSendVirtualItemSpecialOfferDeclinedEvent(offerId, screenId, levelId);
				}
			}

			private event Action<string, string, string> OnSendIapSpecialOfferPresentedEvent;
			public void SendIapSpecialOfferPresentedEvent(string offerId, string screenId, string levelId = null)
			{
				if (this.OnSendIapSpecialOfferPresentedEvent != null)
				{
					this.OnSendIapSpecialOfferPresentedEvent(offerId, screenId, levelId);
				}
			}

			private event Action<string, int> OnSendIapSpecialOfferAcceptedEvent;
			/// <summary>
			/// The in-app accept and decline calls take a time in seconds instead of screen and
			/// level ids; -1 is forwarded when it is omitted.
			/// </summary>
			public void SendIapSpecialOfferAcceptedEvent(string offerId, int timeRemainingInSeconds = -1)
			{
				if (this.OnSendIapSpecialOfferAcceptedEvent != null)
				{
					this.OnSendIapSpecialOfferAcceptedEvent(offerId, timeRemainingInSeconds);
				}
			}

			private event Action<string, int> OnSendIapSpecialOfferDeclinedEvent;
			public void SendIapSpecialOfferDeclinedEvent(string offerId, int timeRemainingInSeconds = -1)
			{
				if (this.OnSendIapSpecialOfferDeclinedEvent != null)
				{
					this.OnSendIapSpecialOfferDeclinedEvent(offerId, timeRemainingInSeconds);
				}
			}
		}

		/// <summary>
		/// Forwards screen, popup and item-click calls to plugins that implement
		/// IAnalyticsInteractionEvent. Start and finish calls are forwarded independently, with no
		/// pairing or timing kept here.
		/// </summary>
		public class InteractionEventHandler : IAnalyticsInteractionEvent, IAnalyticsPluginEventHandler
		{
			public void RegisterPlugin(IAnalyticsPlugin analyticsPlugin)
			{
				IAnalyticsInteractionEvent interactionEventHandler = analyticsPlugin as IAnalyticsInteractionEvent;
				if (interactionEventHandler == null)
				{
					return;
				}

				this.OnStartScreenViewEvent += interactionEventHandler.StartScreenViewEvent;
				this.OnFinishScreenViewEvent += interactionEventHandler.FinishScreenViewEvent;
				this.OnSendItemClickedEvent += interactionEventHandler.SendItemClickedEvent;
				this.OnStartPopupViewEvent += interactionEventHandler.StartPopupViewEvent;
				this.OnFinishPopupViewEvent += interactionEventHandler.FinishPopupViewEvent;
			}

			public void UnregisterPlugin(IAnalyticsPlugin analyticsPlugin)
			{
				IAnalyticsInteractionEvent interactionEventHandler = analyticsPlugin as IAnalyticsInteractionEvent;
				if (interactionEventHandler == null)
				{
					return;
				}

				this.OnStartScreenViewEvent -= interactionEventHandler.StartScreenViewEvent;
				this.OnFinishScreenViewEvent -= interactionEventHandler.FinishScreenViewEvent;
				this.OnSendItemClickedEvent -= interactionEventHandler.SendItemClickedEvent;
				this.OnStartPopupViewEvent -= interactionEventHandler.StartPopupViewEvent;
				this.OnFinishPopupViewEvent -= interactionEventHandler.FinishPopupViewEvent;
			}

			private event Action<string> OnStartScreenViewEvent;
			public void StartScreenViewEvent(string screenId)
			{
				if (OnStartScreenViewEvent != null)
				{
					OnStartScreenViewEvent(screenId);
				}
			}

			private event Action<string, int> OnFinishScreenViewEvent;
			/// <summary>
			/// gestureCount is forwarded as -1 when omitted, the same default the tutorial handler
			/// uses.
			/// </summary>
			public void FinishScreenViewEvent(string screenId, int gestureCount = -1)
			{
				if (OnFinishScreenViewEvent != null)
				{
					OnFinishScreenViewEvent(screenId, gestureCount);
				}
			}

			private event Action<string, string> OnSendItemClickedEvent;
			public void SendItemClickedEvent(string itemId, string screenId)
			{
				if (OnSendItemClickedEvent != null)
				{
					OnSendItemClickedEvent(itemId, screenId);
				}
			}

			private event Action<string, string> OnStartPopupViewEvent;
			public void StartPopupViewEvent(string popupId, string screenId)
			{
				if (OnStartPopupViewEvent != null)
				{
					OnStartPopupViewEvent(popupId, screenId);
				}
			}

			private event Action<string, string> OnFinishPopupViewEvent;
			public void FinishPopupViewEvent(string popupId, string screenId)
			{
				if (OnFinishPopupViewEvent != null)
				{
					OnFinishPopupViewEvent(popupId, screenId);
				}
			}
		}
	}
}
