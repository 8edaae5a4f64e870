/*
 * Each run copies the build output into a temporary folder and writes a two-account file and two
 * raw images beside it. It then runs the app with a request id and scripted answers, and checks
 * stdout plus the auth.log and err.log it leaves. The runs cover PIN and fingerprint sign-in, the
 * PIN fallback, cancel at end of input, request id cleanup, prompt language and start errors.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace AlmeRel.AppLogin.Tests
{
	/// <summary>
	/// Each test runs the built AppLogin.exe under Mono as its users do, in a folder of its own
	/// holding the build output, with its answers to the dialogs on stdin.
	/// </summary>
	public class AppLoginTests
	{
		/// <summary>
		/// Four levels up from the test binaries is expected to reach the repository root, beside
		/// the app's src folder.
		/// </summary>
		private static readonly string AppDir =
			Path.Combine(AppContext.BaseDirectory, "../../../../src/bin/Debug/net48");

		/// <summary>
		/// The same bytes serve as 002's enrolled print and as finger.raw, so the fingerprint test
		/// expects them to match.
		/// </summary>
		private static readonly byte[] Finger = Encoding.ASCII.GetBytes("enrolled finger of user 002");

		/// <summary>
		/// Account 001 has an empty fifth field and so no enrolled fingerprint; 002 carries Finger
		/// in base64.
		/// </summary>
		private static readonly string Accounts = "001;Mario Rossi;operatori;12345;\n" +
			"002;Anna Bianchi;supervisori;54321;" + Convert.ToBase64String(Finger) + "\n";

		private const string Fingerprint = "<add key='AuthDirector' value='FingerprintAuthDirector' />";

		private class Run
		{
			public string Stdout, AuthLog, ErrLog;
		}

		/// <summary>
		/// settings, when given, replace the shipped appSettings; language, the LANG of LoginLNG.ini.
		/// </summary>
		private static Run Start(string input, string request = "REQ1", string settings = null,
			string language = "ENG")
		{
			// A fresh folder per run keeps runs from sharing accounts, config or logs.
			string dir = Directory.CreateTempSubdirectory("applogin").FullName;
			// The logs of earlier runs in the build output stay behind.
			foreach (string file in Directory.GetFiles(AppDir))
				if (!file.EndsWith(".log"))
					File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
			// These are written after the copy, so they replace any same-named files from the
			// build output.
			File.WriteAllText(Path.Combine(dir, "accounts.acl"), Accounts);
			File.WriteAllBytes(Path.Combine(dir, "finger.raw"), Finger);
			File.WriteAllBytes(Path.Combine(dir, "blank.raw"), new byte[Finger.Length]);
			string ini = Path.Combine(dir, "LoginLNG.ini");
			// The replacement takes effect only if the copied ini contains LANG=ENG literally.
			File.WriteAllText(ini, File.ReadAllText(ini).Replace("LANG=ENG", "LANG=" + language));
			if (settings != null)
				File.WriteAllText(Path.Combine(dir, "AppLogin.exe.config"),
					"<configuration><appSettings>" + settings + "</appSettings></configuration>");

			ProcessStartInfo start = new ProcessStartInfo("mono") {
				WorkingDirectory = dir, RedirectStandardInput = true, RedirectStandardOutput = true };
			start.ArgumentList.Add("AppLogin.exe");
			// A null request starts the app without its argument, which one error case needs.
			if (request != null)
				start.ArgumentList.Add(request);
			using Process process = Process.Start(start);
			process.StandardInput.Write(input);
			// Once stdin is closed, any read past the scripted answers hits end of input, which
			// the app should treat as a cancel.
			process.StandardInput.Close();
			// Reading stdout to its end before waiting keeps a full pipe from stalling the child.
			Run run = new Run { Stdout = process.StandardOutput.ReadToEnd() };
			process.WaitForExit();
			run.AuthLog = Read(Path.Combine(dir, "auth.log"));
			run.ErrLog = Read(Path.Combine(dir, "err.log"));
			return run;
		}

		private static string Read(string path)
		{
			return File.Exists(path) ? File.ReadAllText(path) : "";
		}

		[Fact]
		public void PinSignInRecordsOkAndSignalsLogin()
		{
			Run run = Start("001\n12345\n");
			// A log line holds the request id, an unchecked field, the result, then the id, name
			// and group.
			Assert.Matches(@"^REQ1\|[^|]+\|OK\|001\|Mario Rossi\|operatori\n$", run.AuthLog);
			// Prompts end without a newline, so both precede the signal on one line.
			Assert.Contains("INSERT USER ID: INSERT USER PIN: signal_login(001, operatori)", run.Stdout);
		}

		[Fact]
		public void WrongPinRecordsNoAndTellsTheUserWithoutSignal()
		{
			Run run = Start("001\n54321\n");
			Assert.EndsWith("|NO|001|Mario Rossi|operatori\n", run.AuthLog);
			Assert.Contains("Accesso negato\nsend_log(AlmeRel, Accesso negato all'utente 001)", run.Stdout);
			Assert.DoesNotContain("signal_login", run.Stdout);
		}

		[Fact]
		public void UnknownUserIdFails()
		{
			Run run = Start("999\n");
			Assert.EndsWith("|FAIL|Utente non riconosciuto\n", run.AuthLog);
			Assert.DoesNotContain("INSERT USER PIN", run.Stdout);
		}

		[Theory]
		[InlineData("")]
		[InlineData("001\n")]
		public void EndOfInputAtADialogCancels(string input)
		{
			// Empty input ends at the id prompt; 001 alone ends at the PIN prompt.
			Assert.EndsWith("|CANC|Operazione annullata dall'utente\n", Start(input).AuthLog);
		}

		[Fact]
		public void SeparatorIsStrippedFromTheRequestId()
		{
			// Every separator is removed, turning R|EQ|1 into REQ1, so the log's fields stay
			// aligned.
			Assert.StartsWith("REQ1|", Start("001\n12345\n", "R|EQ|1").AuthLog);
		}

		[Fact]
		public void FingerprintSignInMatchesTheEnrolledImage()
		{
			Run run = Start("002\nfinger.raw\n", settings: Fingerprint);
			Assert.EndsWith("|OK|002|Anna Bianchi|supervisori\n", run.AuthLog);
			Assert.Contains("signal_login(002, supervisori)", run.Stdout);
		}

		[Theory]
		[InlineData("si\n12345\n", "|OK|001|")]
		[InlineData("no\n", "|NO|001|")]
		public void UnmatchedFingerprintAsksForThePinFallback(string answers, string result)
		{
			// Account 001 has no fingerprint enrolled, so no image matches it.
			Run run = Start("001\nfinger.raw\n" + answers, settings: Fingerprint);
			Assert.Contains("Usare il PIN? (SI/NO)", run.Stdout);
			Assert.Contains(result, run.AuthLog);
		}

		[Theory]
		[InlineData("blank.raw", "Qualità dell'impronta insufficiente")]
		[InlineData("", "Nessuna impronta rilevata")]
		public void UnusableCaptureFails(string image, string message)
		{
			// blank.raw has Finger's length but all zero bytes; the empty answer is expected to
			// produce no image.
			Assert.EndsWith("|FAIL|" + message + "\n", Start("002\n" + image + "\n", settings: Fingerprint).AuthLog);
		}

		[Fact]
		public void PromptsComeFromTheConfiguredLanguage()
		{
			Assert.StartsWith("INSERIRE ID UTENTE: INSERIRE PIN UTENTE: ", Start("001\n12345\n", language: "ITA").Stdout);
		}

		[Theory]
		[InlineData(null, null, "Specificare un identificativo di richiesta come parametro")]
		[InlineData("REQ1", "<add key='AccountsFile' value='none.acl' />", "File degli account non esistente")]
		[InlineData("REQ1", "<add key='AuthDirector' value='Other' />", "[ERROR] - ")]
		public void StartErrorsGoToErrLogBeforeAnyDialog(string request, string settings, string error)
		{
			// Each error must happen before any prompt or auth.log line, so both stay empty.
			Run run = Start("001\n12345\n", request, settings);
			Assert.Contains(error, run.ErrLog);
			Assert.Equal("", run.Stdout + run.AuthLog);
		}
	}
}
