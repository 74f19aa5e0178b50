/*
 * User data that can fill itself with default values.
 */
namespace NorneRel.Data
{
	public interface IUserData
	{
		void GenerateDefaultData();
	}
}
