using System;
using UnityEngine;

namespace Analytics
{
	/// <summary>
	/// Device identifiers for analytics. The advertising id is made once per install and kept in
	/// PlayerPrefs.
	/// </summary>
	public class UniqueIdentifiers
	{
		private const string ADVERTISING_ID_KEY = "AdvertisingID";
		private static UniqueIdentifiers instance;

		public static UniqueIdentifiers Inst
		{
			get
			{
				if (instance == null)
				{
					instance = new UniqueIdentifiers();
				}
				return instance;
			}
		}

		public string GetAdvertisingID()
		{
			string id = PlayerPrefs.GetString(ADVERTISING_ID_KEY, string.Empty);
			if (id == string.Empty)
			{
				id = Guid.NewGuid().ToString();
				PlayerPrefs.SetString(ADVERTISING_ID_KEY, id);
				PlayerPrefs.Save();
			}
			return id;
		}
	}
}
