namespace NorneRel.Reward
{
	/// <summary>
	/// What a rewarded video gives, by the name the ad settings use.
	/// </summary>
	public class RewardData
	{
		public enum RewardType
		{
			MapPiece
		}
	}
}
