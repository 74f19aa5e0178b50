/*
 * Reads and writes user data files, optionally ciphered under a key; each save returns a bool.
 */
namespace NorneRel.Data
{
	public interface ILocalStorage
	{
		string LoadData(string filename, string cipheryKey = "");
		bool SaveUserData(object dataObject, string filename = "");
		bool SaveUserData(object dataObject, string filename, string cipherKey, bool optimizedFileSave, bool optimizedCryptography);
	}
}
