/*
 * Drives one sign-in through caller-supplied events: Authenticate fetches the account, rejects a
 * missing or unrecognized one, passes the plain data to the subclass's verify, optionally retries
 * with the PIN, and logs a denial through EventNotifier. Cancellation at any prompt surfaces as
 * CanceledAuthenticationException.
 */
using AlmeRel.Data;

namespace AlmeRel.Authentication
{
	/// <summary>
	/// Runs one sign-in through its events: the account, then the plain data that the concrete
	/// director verifies, then, when enabled and confirmed by the user, the PIN as fallback.
	/// </summary>
	public abstract class AuthDirector
	{
		public delegate object AuthClearDataNeededHandler();
		public delegate Account AccountNeededHandler();
		public delegate bool UserConfermNeededHandler(string message);
		public delegate void InformUserHandler(string message);

		public event AuthClearDataNeededHandler OnAuthPlainDataNeeded;
		public event AuthClearDataNeededHandler OnFallbackAuthPlainDataNeeded;
		public event AccountNeededHandler OnAccountNeeded;
		public event UserConfermNeededHandler OnUserConfirmNeeded;
		public event InformUserHandler OnInformUser;

		public bool FallbackEnabled { get; set; }

		public IEventNotifier EventNotifier { get; set; }

		protected abstract bool verify(Account account, object plainData);

		/// <summary>
		/// Every event must have a subscriber before the call, and EventNotifier must be set
		/// whenever verification can fail.
		/// </summary>
		public AuthResult Authenticate()
		{
			Account account = OnAccountNeeded();
			if (account == null)
				throw new CanceledAuthenticationException();

			if (string.IsNullOrEmpty(account.Id))
			{
				OnInformUser("Utente non riconosciuto");
				throw new FailedAuthenticationException("Utente non riconosciuto");
			}

			bool verified = verify(account, getPlainData(OnAuthPlainDataNeeded));

			// Short-circuiting means the user is asked only after a failed check with fallback on;
			// declining leaves verified false.
			if (!verified && FallbackEnabled &&
				OnUserConfirmNeeded("Autenticazione non riuscita. Usare il PIN?"))
				verified = isPin(account, getPlainData(OnFallbackAuthPlainDataNeeded));

			if (!verified)
			{
				OnInformUser("Accesso negato");
				EventNotifier.logEvent("AlmeRel", "Accesso negato all'utente " + account.Id);
			}
			return new AuthResult(verified, account);
		}

		protected static bool isPin(Account account, object plainData)
		{
			// Static object.Equals: a Pin of "1234" matches the string "1234" but not the integer
			// 1234.
			return Equals(account.Pin, plainData);
		}

		// Null from a dialog means the user cancelled.
		private static object getPlainData(AuthClearDataNeededHandler handler)
		{
			object plainData = handler();
			if (plainData == null)
				throw new CanceledAuthenticationException();
			return plainData;
		}
	}
}
