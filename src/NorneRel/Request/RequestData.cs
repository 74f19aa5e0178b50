namespace NorneRel.Request
{
	/// <summary>
	/// One request between two players, as the server keeps it: a friend sends an item, or asks
	/// for one.
	/// </summary>
	public class RequestData
	{
		public enum ItemType
		{
			Heart,
			MapPiece,
			MoreMove
		}

		public enum RequestActionType
		{
			Send,
			Ask
		}

		public string id;
		public string fromSocialId;
		public RequestActionType actionType;
		public ItemType itemType;
		public int levelId;				//!<The level or gate the item is for; 0 when it is for none
	}
}
