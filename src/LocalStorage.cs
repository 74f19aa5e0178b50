using NorneRel;
using NorneRel.Account;
using NorneRel.Data;

/// <summary>
/// The framework's local file store of one account (files under "[account]/"), which also saves
/// objects, as the XML that LoadUserData reads back.
/// </summary>
public class LocalStorage : DataStorage
{
	// The account of a player who has not signed in.
	public const string NO_ACCOUNT = "NoId";

	public LocalStorage(string accountID) : base(accountID)
	{
	}

	/// <summary>
	/// The store of the signed-in account, else of the local player.
	/// </summary>
	public static LocalStorage ForCurrentAccount()
	{
		IAccountManager accountManager = Services.GetService<IAccountManager>();
		if (accountManager == null || string.IsNullOrEmpty(accountManager.AccountId))
		{
			return new LocalStorage(NO_ACCOUNT);
		}
		return new LocalStorage(accountManager.AccountId);
	}

	/// <summary>
	/// Text is saved as it is under filename; an object as its XML under filename + ".xml", where
	/// LoadUserData reads it back.
	/// </summary>
	public new bool SaveUserData(object dataObject, string filename = "")
	{
		string text = dataObject as string;
		if (text != null)
		{
			return base.SaveUserData(text, filename);
		}
		string name = string.IsNullOrEmpty(filename) ? dataObject.GetType().Name : filename;
		return base.SaveUserData(XML.SerializeObject(dataObject), name + ".xml");
	}
}
