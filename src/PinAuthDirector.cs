using AlmeRel.Data;

namespace AlmeRel.Authentication
{
	/// <summary>
	/// Verifies the plain data as the account's PIN.
	/// </summary>
	public class PinAuthDirector : AuthDirector
	{
		protected override bool verify(Account account, object plainData)
		{
			return isPin(account, plainData);
		}
	}
}
