/// <summary>
/// The friends whose furthest node is LevelId.
/// </summary>
public class FriendProgress
{
	public int LevelId;
	public string[] FriendSocialIds;
}
