/*
 * Pairs whether a sign-in succeeded with its account; both are fixed at construction.
 */
using AlmeRel.Data;

namespace AlmeRel.Authentication
{
	public class AuthResult
	{
		public AuthResult(bool authenticated, Account account)
		{
			Authenticated = authenticated;
			Account = account;
		}

		public bool Authenticated { get; private set; }

		public Account Account { get; private set; }
	}
}
