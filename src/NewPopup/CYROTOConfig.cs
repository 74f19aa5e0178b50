namespace NewPopup
{
	/// <summary>
	/// The SDK's settings under the CYROTO name; the same values as PPLSDKConfig.
	/// </summary>
	public class CYROTOConfig
	{
		private static CYROTOConfig instance;

		public static CYROTOConfig inst
		{
			get
			{
				if (instance == null)
				{
					instance = new CYROTOConfig();
				}
				return instance;
			}
		}

		/// <summary>
		/// Seconds to refill one heart.
		/// </summary>
		public int HeartCooldown
		{
			get { return PPLSDKConfig.inst.HeartCooldown; }
		}
	}
}
