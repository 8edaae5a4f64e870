/*
 * Command-line entry point that runs one authentication and records its outcome. Main takes a
 * request identifier from the first argument and builds a Program. The constructor reads the
 * settings, picks a PIN or fingerprint AuthDirector, and wires its events to native dialogs in
 * AlmeRelUI.dll, the accounts file and a fingerprint capture wrapper. authResponse then calls
 * Authenticate, appends a separator-delimited record to the auth log, and reports a successful
 * login or a failure to the event notifier.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Configuration;
using System.Runtime.InteropServices;
using System.Text;
using System.Drawing;
using AlmeRel.Authentication;
using AlmeRel.Data;

namespace AlmeRel.AppLogin
{
	internal sealed class Program
	{
		/// <summary>
		/// Every setting is read from appSettings when a Program is constructed, and a missing key
		/// falls back to the literal default. int.Parse throws on a non-numeric value, and Main
		/// catches and logs that exception.
		/// </summary>
		private readonly string ACCOUNTS_FILE =
			ConfigurationManager.AppSettings["AccountsFile"] ?? "accounts.acl";

		private readonly string AUTH_DIRECTOR =
			ConfigurationManager.AppSettings["AuthDirector"] ?? "PinAuthDirector";

		private readonly string UID_TYPE =
			ConfigurationManager.AppSettings["UidType"] ?? "alpha";

		private readonly string PIN_TYPE =
			ConfigurationManager.AppSettings["PinType"] ?? "alpha";

		private readonly int UID_LENGTH =
			int.Parse(ConfigurationManager.AppSettings["UidLength"] ?? "3");

		private readonly int PIN_LENGTH =
			int.Parse(ConfigurationManager.AppSettings["PinLength"] ?? "5");

		private readonly int FINGERPRINT_MIN_IMAGE_QUALITY =
			int.Parse(ConfigurationManager.AppSettings["Fingerprint.MinImageQuality"] ?? "80");

		private readonly int FINGERPRINT_SECURITY_LEVEL_VERIFY =
			int.Parse(ConfigurationManager.AppSettings["Fingerprint.SecurityLevelVerify"] ?? "5");

		private readonly string AUTH_LOG_FILE =
			ConfigurationManager.AppSettings["AuthLogFile"] ?? "auth.log";

		/// <summary>
		/// This separator delimits the auth log fields. logAuth strips it from the request text so
		/// a request cannot inject extra fields.
		/// </summary>
		private readonly string AUTH_LOG_FILE_SEPARATOR =
			ConfigurationManager.AppSettings["AuthLogFile.Separator"] ?? "|";

		private readonly string DIALOGBOX_YES_TEXT =
			ConfigurationManager.AppSettings["DialogBox.YesText"] ?? "SI";

		private readonly string DIALOGBOX_NO_TEXT =
			ConfigurationManager.AppSettings["DialogBox.NoText"] ?? "NO";

		private Point DIALOG_WINDOWS_POSITION = new Point(
			int.Parse(ConfigurationManager.AppSettings["DialogWindows.Location.X"] ?? "50"),
			int.Parse(ConfigurationManager.AppSettings["DialogWindows.Location.Y"] ?? "50"));

		// DllImport declarations start

		[DllImport("AlmeRelUI.dll", CharSet=CharSet.Unicode)]
		private static extern String showDigitInputBoxDialog(
			int x, int y, String message, int digitLenght, bool hideDigit);

		[DllImport("AlmeRelUI.dll", CharSet=CharSet.Unicode)]
		private static extern String showAlphaInputBoxDialog(
			int x, int y, String message, int digitLenght, bool hideDigit);

		[DllImport("AlmeRelUI.dll", CharSet=CharSet.Unicode)]
		private static extern String showMessageBoxDialog(
			int x, int y, String message);

		[DllImport("AlmeRelUI.dll", CharSet=CharSet.Unicode)]
		private static extern bool showYesNoMessageBoxDialog(
			int x, int y, String message, String yesText, String noText);

		// DllImport Declaration end

		private readonly ILogger logger = Logger.getInstance();
		private readonly Language language = Language.getInstance();
		private readonly AuthDirector authDirector;
		private readonly AccountCRUDService accountCRUDService;
		private readonly IEventNotifier eventNotifier;


		/// <summary>
		/// A missing accounts file throws here, before any event wiring, and Main logs the
		/// exception.
		/// </summary>
		private Program()
		{
			if (!File.Exists(ACCOUNTS_FILE))
				throw new FileNotFoundException(
					"File degli account non esistente", ACCOUNTS_FILE);

			// PIN mode asks only for a PIN. Fingerprint mode passes the verify security level,
			// reads fingerprint images as the primary data, and enables a PIN fallback.
			if (AUTH_DIRECTOR.Equals("PinAuthDirector"))
			{
				authDirector = new PinAuthDirector();
				authDirector.OnAuthPlainDataNeeded +=
					new AuthDirector.AuthClearDataNeededHandler(getPin);
			}
			else if (AUTH_DIRECTOR.Equals("FingerprintAuthDirector"))
			{
				authDirector = new FingerprintAuthDirector(FINGERPRINT_SECURITY_LEVEL_VERIFY);
				authDirector.OnAuthPlainDataNeeded +=
					new AuthDirector.AuthClearDataNeededHandler(getFingerprintImage);
				authDirector.OnFallbackAuthPlainDataNeeded +=
					new AuthDirector.AuthClearDataNeededHandler(getPin);
				authDirector.FallbackEnabled = true;
			}

			// These handlers are attached in both modes. The director receives the same notifier
			// that authResponse uses.
			authDirector.OnAccountNeeded +=
				new AuthDirector.AccountNeededHandler(getAccount);
			authDirector.OnUserConfirmNeeded +=
				new AuthDirector.UserConfermNeededHandler(askUserConfirm);
			authDirector.OnInformUser +=
				new AuthDirector.InformUserHandler(informUser);

			eventNotifier = ARTEventNotifier.getInstance();
			authDirector.EventNotifier = eventNotifier;

			accountCRUDService = new AccountCRUDService();
			accountCRUDService.AccountListFileDao = new AccountListFileDao(ACCOUNTS_FILE);
		}

		/// <summary>
		/// Only an authenticated result triggers notifyLogin; a result that is not authenticated is
		/// logged but not notified. Failed and cancelled attempts are logged with the FAIL or CANC
		/// code, and any other exception propagates to Main.
		/// </summary>
		private void authResponse(string request)
		{
			try
			{
				AuthResult result = authDirector.Authenticate();

				logAuth(request, getResultString(result));

				if (result.Authenticated)
					eventNotifier.notifyLogin(result.Account.Id, result.Account.Group);
			}
			catch (FailedAuthenticationException e)
			{
				logAuth(request, "FAIL" + AUTH_LOG_FILE_SEPARATOR + e.Message);
				// e.Source is passed as the event source. The stack trace goes only to the debug
				// log.
				eventNotifier.logEvent(e.Source, e.Message);
				logger.LogDebug(e.StackTrace);
			}
			catch (CanceledAuthenticationException)
			{
				logAuth(request, "CANC" + AUTH_LOG_FILE_SEPARATOR + "Operazione annullata dall'utente");
				eventNotifier.logEvent("AlmeRel", "Operazione annullata dall'utente");
			}
		}

		private void logAuth(string request, string authResponse)
		{
			// Remove every field separator from the request before writing the record.

			StringBuilder sb = new StringBuilder();
			sb.Append(request);
			// Replace runs while the builder holds only the request, so only separators inside the
			// request are removed and the separators appended below survive.
			sb.Replace(AUTH_LOG_FILE_SEPARATOR, "");
			sb.Append(AUTH_LOG_FILE_SEPARATOR);
			// Example with separator "|": request "a|b" with an OK result becomes "ab|<date>
			// <time>|OK|id|name|group".
			DateTime today = DateTime.Now;
			sb.Append(today.ToShortDateString() + " " + today.ToShortTimeString());
			sb.Append(AUTH_LOG_FILE_SEPARATOR);
			sb.Append(authResponse);

			using(StreamWriter w = File.AppendText(AUTH_LOG_FILE))
			{
				w.WriteLine(sb.ToString());
				w.Close();
			}
		}

		// AuthResult: OK|userId|fullName|group
		// OK: authentication success.
		private string getResultString(AuthResult r)
		{
			StringBuilder s = new StringBuilder(80);
			// Both outcomes write the same account fields; only this first field tells OK from NO.
			if (r.Authenticated)
				s.Append("OK");
			else
				s.Append("NO");
			s.Append(AUTH_LOG_FILE_SEPARATOR);
			s.Append(r.Account.Id);
			s.Append(AUTH_LOG_FILE_SEPARATOR);
			s.Append(r.Account.FullName);
			s.Append(AUTH_LOG_FILE_SEPARATOR);
			s.Append(r.Account.Group);

			return s.ToString();
		}

		private bool askUserConfirm(string message)
		{
			return showYesNoMessageBoxDialog(
				DIALOG_WINDOWS_POSITION.X, DIALOG_WINDOWS_POSITION.Y,
				message, DIALOGBOX_YES_TEXT, DIALOGBOX_NO_TEXT);
		}

		private void informUser(string message)
		{
			showMessageBoxDialog(
				DIALOG_WINDOWS_POSITION.X, DIALOG_WINDOWS_POSITION.Y, message);
		}

		/// <summary>
		/// Returns null when the dialog returns null. Returns an empty Account when
		/// accountCRUDService.get finds nothing for the ID, so the director receives an object
		/// rather than null for an unknown ID.
		/// </summary>
		private Account getAccount()
		{
			String uid;
			// Only "digit" selects the digit dialog, ignoring case and surrounding spaces. Any
			// other UidType, including the default "alpha", uses the alphanumeric dialog.
			if (UID_TYPE.Trim().ToLower().Equals("digit"))
				uid = showDigitInputBoxDialog(
					DIALOG_WINDOWS_POSITION.X, DIALOG_WINDOWS_POSITION.Y,
					language.GetInsertUID(), UID_LENGTH, true);
			else
				uid = showAlphaInputBoxDialog(
					DIALOG_WINDOWS_POSITION.X, DIALOG_WINDOWS_POSITION.Y,
					language.GetInsertUID(), UID_LENGTH, true);

			if (uid == null) return null;
			return accountCRUDService.get(uid) ?? new Account();
		}

		private byte[] getFingerprintImage()
		{
			// A new wrapper is created for every capture, and the minimum image quality setting
			// (default 80) is passed through to it.
			SecuGenWrapper sw = new SecuGenWrapper();
			return sw.capture(FINGERPRINT_MIN_IMAGE_QUALITY);
		}

		private string getPin()
		{
			String pin;

			// Same selection rule as for the user ID, driven by PinType and PinLength.
			if (PIN_TYPE.Trim().ToLower().Equals("digit"))
				pin = showDigitInputBoxDialog(DIALOG_WINDOWS_POSITION.X,
					DIALOG_WINDOWS_POSITION.Y, language.GetInsertPIN(), PIN_LENGTH, true);
			else
				pin = showAlphaInputBoxDialog(
					DIALOG_WINDOWS_POSITION.X, DIALOG_WINDOWS_POSITION.Y,
					language.GetInsertPIN(), PIN_LENGTH, true);
			return pin;
		}

		[STAThread]
		static void Main(string[] args)
		{
			Logger logger = Logger.getInstance();
			try
			{
				// Without a request identifier, the error is logged and Main returns before a
				// Program is built.
				if (args.Length < 1)
				{
					logger.LogError("Specificare un identificativo di richiesta come parametro");
					return;
				}

				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);
				Program program = new Program();
				program.authResponse(args[0]);
			}
			catch (Exception e)
			{
				logger.LogError(e.Message);
				logger.LogError(e.StackTrace);
			}
		}
	}
}
