namespace JungleCubes
{
	/// <summary>
	/// The marketing side of the game: which ad companies it reports ads of.
	/// </summary>
	public class TeldeTor
	{
		public class MarketingAdsManager
		{
			public enum AdsCompany
			{
				fyber
			}
		}
	}
}
