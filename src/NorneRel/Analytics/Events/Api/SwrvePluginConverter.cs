/*
 * Adapts the analytics framework to Swrve by forwarding each call to an ISwrveWrapper. The base
 * converter builds its social, tutorial, screen and other events as payload dictionaries and hands
 * them to SendCustomEvent or UpdateUserData. These overrides turn every value into a string with
 * ToString before passing it on. Purchases skip that path: IapEvent is overridden to pick a
 * store-specific wrapper call from the store type.
 */
using System;
using System.Collections.Generic;
using NorneRel.Analytics.Events.Impl;

namespace NorneRel.Analytics.Events.Api {
	// Implementation of the Base Analytics Plugin Event Converter for Swrve
	public class SwrvePluginConverter : BaseAnalyticsPluginConverter {
		private ISwrveWrapper swrveWrapper;
		/// <summary>
		/// User-data keys that are renamed under the Swrve prefix, so referrer_id is sent as
		/// swrve.referrer_id.
		/// </summary>
		string[] specialUserProperty = { "referrer_id", "referrer_cost"};
		string specialPrefix = "swrve";
		
		public SwrvePluginConverter(ISwrveWrapper swrveWrapper) {
			this.swrveWrapper = swrveWrapper;
		}

		// Convert nested messages into underscore names
		private Dictionary<string, string> ConvertToString(Dictionary<string, object> dict, string[] specialKeys=null) {
			// Keys are matched exactly, and with no specialKeys every key is kept as it is. Values
			// are stringified one by one, so an int level of 7 is sent as "7".
			Dictionary<string, string> stringValues = new Dictionary<string, string>();
			foreach (KeyValuePair<string, object> item in dict) {
				if (specialKeys == null) {
					stringValues.Add(item.Key, item.Value.ToString());
				} else {
					bool modified = false;
					foreach (string special in specialKeys) {
						if (special.Equals(item.Key)) {
							modified = true;
							break;
						}
					}
					if (modified) {
						stringValues.Add(string.Format("{0}.{1}", specialPrefix, item.Key), item.Value.ToString());
					} else {
						stringValues.Add(item.Key, item.Value.ToString());
					}
				}
			}
			return stringValues;
		}
		
		#region Initialization
		// Update the userId
		public override void SetId(string userId) {
			swrveWrapper.ChangeUserId(userId);
		}
		#endregion
		
		#region Event Plugin Methods
		// Send a custom event (converting nested messages into underscore names)
		public override void SendCustomEvent(CustomEventData eventData) {
			// A custom event with no payload is sent with an empty string dictionary rather than
			// null.
			swrveWrapper.NamedEvents(eventData.eventName, ConvertToString(eventData.eventPayload ?? new Dictionary<string, object>()));
		}
		
		// Update user data (converting nested messages into underscore names)
		public override void UpdateUserData(UserData userData) {
			// Only user data gets the special-key prefixing. Custom event payload keys pass
			// through unchanged.
			swrveWrapper.UserUpdate(ConvertToString(userData, specialUserProperty));
		}
		#endregion
		
		#region In-app Purchases
		// Send an IAP message to Swrve
		public override void IapEvent(PurchaseEventData purchaseEventData) {
			if(PurchaseEventData.StoreType.APPLE.Equals(purchaseEventData.storeType)) {
				// Apple purchases need receiptBase64 and transactionId in extraData. The reward
				// amount is cast to long.
				swrveWrapper.IapApplePurchase(purchaseEventData.productId, purchaseEventData.localCurrencyPrice, purchaseEventData.localCurrencyType, new IapRewards(purchaseEventData.rewardType, (long)purchaseEventData.rewardAmount), Swrve.IAP.Base64EncodedReceipt.FromString(purchaseEventData.extraData["receiptBase64"].ToString()), purchaseEventData.extraData["transactionId"].ToString());
			} else if(PurchaseEventData.StoreType.GOOLGE.Equals(purchaseEventData.storeType)) {
				// Google purchases need originalJson and signature in extraData instead.
				swrveWrapper.IapGooglePurchase(purchaseEventData.productId, purchaseEventData.localCurrencyPrice, purchaseEventData.localCurrencyType, new IapRewards(purchaseEventData.rewardType, (long)purchaseEventData.rewardAmount), purchaseEventData.extraData["originalJson"].ToString(), purchaseEventData.extraData["signature"].ToString());
			} else {
				// Any other store type sends only the product, price, currency and reward.
				swrveWrapper.IapPurchase(purchaseEventData.productId, purchaseEventData.localCurrencyPrice, purchaseEventData.localCurrencyType, new IapRewards(purchaseEventData.rewardType, (long)purchaseEventData.rewardAmount));
			}
		}
		#endregion
	}
}
