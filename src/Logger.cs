/*
 * Singleton that appends one timestamped, level-tagged line per call to the file named by the
 * ErrLogFile setting, or err.log when that setting is absent.
 */
using System;
using System.Configuration;
using System.IO;

namespace AlmeRel.AppLogin
{
	public class Logger : ILogger
	{
		private static Logger instance = new Logger();

		private string logFile =
			ConfigurationManager.AppSettings["ErrLogFile"] ?? "err.log";

		private Logger()
		{}

		public static Logger getInstance()
		{
			return instance;
		}

		public void LogError(string message)
		{
			this.WriteLog("ERROR", message);
		}

		public void LogDebug(string message)
		{
			this.WriteLog("DEBUG", message);
		}

		public void LogInfo(string message)
		{
			WriteLog("INFO", message);
		}

		private void WriteLog(string level, string message)
		{
			DateTime today = DateTime.Now;

			// Example: the date, the time, then "[ERROR] - disk full". The date and time formats
			// follow the current culture.
			String logMessage = today.ToShortDateString() + " " + today.ToShortTimeString() +
								" [" + level + "] - " + message;

			// The file is opened and closed on every call, and AppendText creates it if it does
			// not exist.
			using(StreamWriter w = File.AppendText(logFile))
			{
				w.WriteLine(logMessage);
				w.Close();
			}
		}
	}
}
