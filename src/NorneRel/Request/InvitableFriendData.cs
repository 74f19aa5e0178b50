namespace NorneRel.Request
{
	/// <summary>
	/// A friend who does not play yet; InvitationId is what an invite is sent to.
	/// </summary>
	public class InvitableFriendData
	{
		public string InvitationId;
		public string Name;
		public string ProfilePictureUrl;
	}
}
