using System.Xml.Serialization;

namespace JungleCubes
{
	/// <summary>
	/// A node of the map the player has unlocked: a level or a gate.
	/// </summary>
	[XmlInclude(typeof(UserLevel))]
	[XmlInclude(typeof(UserGate))]
	public class UserNode
	{
		public int NodeId;
	}

	/// <summary>
	/// A level's record: best score and stars, and how often it was started.
	/// </summary>
	public class UserLevel : UserNode
	{
		public int HighScore;
		public int Star;
		public int PlayCount;
	}
}
