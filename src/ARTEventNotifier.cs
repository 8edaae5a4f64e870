/*
 * Singleton that forwards login notifications and log messages to native functions in
 * LoginEvents.dll through P/Invoke. Any exception from a native call is caught and written through
 * the shared Logger instead of reaching the caller.
 */
using System;
using System.Runtime.InteropServices;
using AlmeRel.Authentication;

namespace AlmeRel.AppLogin
{
	internal class ARTEventNotifier : IEventNotifier
	{
		[DllImport("LoginEvents.dll")]
		private static extern void signal_login(string user, string group);

		[DllImport("LoginEvents.dll")]
		private static extern void wait_login();

		[DllImport("LoginEvents.dll")]
		private static extern void signal_logout();

		[DllImport("LoginEvents.dll")]
		private static extern void wait_logout();

		[DllImport("LoginEvents.dll")]
		private static extern void send_log(string source, string message);

		/// <summary>
		/// This instance is created when the type is initialised. The constructor is private, so
		/// getInstance always returns this same object.
		/// </summary>
		private static readonly ARTEventNotifier instance = new ARTEventNotifier();
		private ILogger logger = Logger.getInstance();

		private ARTEventNotifier()
		{ }

		public static ARTEventNotifier getInstance()
		{
			return instance;
		}

		public void notifyLogin(string userId, string group)
		{
			try
			{
				signal_login(userId, group);
			}
			catch (Exception e)
			{
				logger.LogError("Error on notifyLogin: " +
					userId + "\n" + e.Message);
			}
		}

		public void logEvent(string source, string message)
		{
			// The message is written to the local log first, so it is kept even if send_log
			// throws.
			logger.LogInfo(source + " - " + message);
			try
			{
				send_log(source, message);
			}
			catch (Exception e)
			{
				logger.LogError("Error on logEvent: " +
					message + "\n" + e.Message);
			}
		}
	}
}
