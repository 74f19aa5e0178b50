/*
 * How the account is played: offline, or online through a social account.
 */
namespace NorneRel.Account
{
	public enum LoginType
	{
		Offline,
		OnlineSocial
	}
}
