using System.Collections.Generic;

namespace NorneRel.Analytics.Events.Api
{
	public class PurchaseEventData
	{
		/// <summary>
		/// Member names stand as written; their text and order values 0 to 5 may both be relied on
		/// elsewhere, so renaming or reordering can change what gets recorded.
		/// </summary>
		public enum StoreType
		{
			APPLE,
			GOOLGE,
			AMAZON,
			MICROSOFT,
			FACEBOOK,
			OTHER
		}

		/// <summary>
		/// 	store you made purchase from
		/// </summary>
		public StoreType storeType;
		/// <summary>
		/// 	product id is the id you used when registering the purchase on the store. ex; gameserver.gold1000 (used for apple and google)
		/// </summary>
		public string productId;
		/// <summary>
		/// 	local currency type (USD, CAD, etc.)
		/// </summary>
		public string localCurrencyType;
		/// <summary>
		/// 	amount of local currency paid
		/// </summary>
		public double localCurrencyPrice;
		/// <summary>
		/// 	in game reward type your user got
		/// </summary>
		public string rewardType;
		/// <summary>
		/// 	ammount of reward your user got
		/// </summary>
		public int rewardAmount;
		/// <summary>
		/// 	extra data you might want to track while purchasing
		/// </summary>
		public Dictionary<string, object> extraData;
	}
}
