using AlmeRel.Data;

namespace AlmeRel.Authentication
{
	/// <summary>
	/// Verifies a captured fingerprint image against the account's enrolled one; an account with
	/// none enrolled does not match.
	/// </summary>
	public class FingerprintAuthDirector : AuthDirector
	{
		private readonly SecuGenWrapper reader = new SecuGenWrapper();
		private readonly int securityLevel;

		public FingerprintAuthDirector(int securityLevel)
		{
			this.securityLevel = securityLevel;
		}

		protected override bool verify(Account account, object plainData)
		{
			return account.Fingerprint != null &&
				reader.match(account.Fingerprint, (byte[])plainData, securityLevel);
		}
	}
}
