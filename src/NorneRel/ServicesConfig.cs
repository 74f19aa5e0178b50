using JsonFx.Json;
using UnityEngine;

namespace NorneRel
{
	/// <summary>
	/// The framework's settings, read once from the Resources text file ServicesConfig.
	/// </summary>
	public class ServicesConfig
	{
		private static ServicesConfig instance;
		private ServicesConfigData data;

		private ServicesConfig(ServicesConfigData data)
		{
			this.data = data;
		}

		public static ServicesConfig inst
		{
			get
			{
				if (instance == null)
				{
					instance = new ServicesConfig(Load());
				}
				return instance;
			}
		}

		public string Host
		{
			get { return data.Host; }
		}

		/// <summary>
		/// The servers' port; settable so a host can move the servers to a free one.
		/// </summary>
		public int Port
		{
			get { return data.Port; }
			set { data.Port = value; }
		}

		public string GameName
		{
			get { return data.GameName; }
		}

		public ServicesConfigData.Environment TargetDataServer
		{
			get { return data.TargetDataServer; }
		}

		public int AutoPushInterval
		{
			get { return data.AutoPushInterval; }
		}

		/// <summary>
		/// The base URL of a server, e.g. http://127.0.0.1:8080/datacubes.
		/// </summary>
		public string GetURL(ServicesConfigData.Server server)
		{
			return "http://" + data.Host + ":" + data.Port + "/" + server.ToString().ToLower();
		}

		private static ServicesConfigData Load()
		{
			TextAsset file = Resources.Load<TextAsset>("ServicesConfig");
			if (file == null || string.IsNullOrEmpty(file.text))
			{
				Debug.LogError("[Services] Resources/ServicesConfig is missing; using defaults.");
				return new ServicesConfigData();
			}
			return JsonReader.Deserialize<ServicesConfigData>(file.text);
		}
	}
}
