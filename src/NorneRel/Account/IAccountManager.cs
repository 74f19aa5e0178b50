/*
 * An account's id and how it is logged in: offline or through a social account.
 */
namespace NorneRel.Account
{
	public interface IAccountManager
	{
		string AccountId { get; }
		LoginType LogStatus { get; }
	}
}
