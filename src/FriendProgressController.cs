using System.Collections.Generic;

/// <summary>
/// Where the player's friends are on the map: each friend's furthest node, 0 for one who has not
/// played.
/// </summary>
public class FriendProgressController
{
	private Dictionary<string, int> friendNodes;

	public FriendProgressController(Dictionary<string, int> friendNodes)
	{
		this.friendNodes = friendNodes;
	}

	/// <summary>
	/// The friends on levels minLevelId..maxLevelId or on one of the gates, grouped by node in
	/// node order.
	/// </summary>
	public List<FriendProgress> GetFriendProgress(int minLevelId, int maxLevelId, int[] gateIds)
	{
		SortedDictionary<int, List<string>> byNode = new SortedDictionary<int, List<string>>();
		foreach (KeyValuePair<string, int> friend in friendNodes)
		{
			int nodeId = friend.Value;
			bool onLevel = nodeId >= minLevelId && nodeId <= maxLevelId;
			if (nodeId <= 0 || (!onLevel && System.Array.IndexOf(gateIds, nodeId) < 0))
			{
				continue;
			}
			if (!byNode.ContainsKey(nodeId))
			{
				byNode.Add(nodeId, new List<string>());
			}
			byNode[nodeId].Add(friend.Key);
		}

		List<FriendProgress> result = new List<FriendProgress>();
		foreach (KeyValuePair<int, List<string>> node in byNode)
		{
			FriendProgress progress = new FriendProgress();
			progress.LevelId = node.Key;
			progress.FriendSocialIds = node.Value.ToArray();
			result.Add(progress);
		}
		return result;
	}

	public List<IdleFriend> GetIdleFriendList()
	{
		List<IdleFriend> idle = new List<IdleFriend>();
		foreach (KeyValuePair<string, int> friend in friendNodes)
		{
			if (friend.Value <= 0)
			{
				idle.Add(new IdleFriend());
			}
		}
		return idle;
	}
}
