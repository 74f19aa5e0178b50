namespace NorneRel
{
	/// <summary>
	/// The settings in Resources/ServicesConfig.json.
	/// </summary>
	public class ServicesConfigData
	{
		public enum Server
		{
			Datacubes,
			Artifact,
			AssetBundles,
			Probe		//!<The connection check's address
		}

		public enum Environment
		{
			Development,
			Production
		}

		/// <summary>
		/// The host is the loopback address unless set.
		/// </summary>
		public string Host = "127.0.0.1";
		public int Port;
		public string GameName;
		/// <summary>
		/// Unless set, this stays Development, the enum's zero value.
		/// </summary>
		public Environment TargetDataServer;
		public int AutoPushInterval;		//!<Seconds between automatic pushes; 0 turns them off
	}
}
